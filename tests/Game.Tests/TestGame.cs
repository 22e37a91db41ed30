using System;
using System.Diagnostics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What the tests that run the game from the start share: the server on the client's own port, and frames.
    internal static class TestGame
    {
        // The port is the client's own (4387): a test waits while another program (another test run, a player) holds it.
        public static GameServerStandIn.GameServer StartServer()
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                // The filter retries only within 3 minutes. After that the SocketException reaches
                // the test.
                try { return GameServerStandIn.GameServer.Start(UnityPlayer.Player.Port); }
                catch (System.Net.Sockets.SocketException) when (clock.Elapsed < TimeSpan.FromMinutes(3)) { System.Threading.Thread.Sleep(500); }
            }
        }

        // Typed lines, each applied as the player applies it before a frame, then the frame.
        public static void Type(params string[] lines)
        {
            foreach (var line in lines)
            {
                // Apply runs right after Enqueue, so each line is in effect for exactly one frame.
                UnityPlayer.Commands.Enqueue(line);
                UnityPlayer.Commands.Apply();
                PlayerLoop.RunFrame();
            }
        }

        // Runs frames until `done`, failing after `seconds` of wall time.
        public static void RunUntil(Func<bool> done, double seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                PlayerLoop.RunFrame();
                // The pause gives the server and the network wall time between frames.
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(done(), "timed out");
        }
    }
}
