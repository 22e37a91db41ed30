// The start (stand-in for the Unity player's executable):
// `dotnet run --project stubs/UnityPlayer [-- [--seconds N] [--test-build]]`.
// Starts the game server's stand-in on 127.0.0.1:4387 when nothing listens there, loads the first scene and runs
// frames in step with the clock; the engine stand-in prints the log. With --seconds N it quits after N seconds of game
// time; without, when `quit` is typed, standard input ends or the game calls Application.Quit. --test-build makes the
// build a test build (DevelopManager's inspector setting): the tutorial offers its skip button. Typed lines: Commands.cs.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = float.PositiveInfinity;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--seconds" && i + 1 < args.Length)
                    seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--test-build")
                    Player.TestBuild = true;
                else
                {
                    Console.Error.WriteLine("usage: UnityPlayer [--seconds N] [--test-build]");
                    return 2;
                }

            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) Commands.Enqueue(line);
                if (float.IsPositiveInfinity(seconds)) Commands.End();
            }) { IsBackground = true, Name = "stdin" };
            reader.Start();

            Player.StartServer();
            Player.Boot();
            Player.Run(seconds, true);
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "player: quit after {0:0.##} s of game time, {1} frames, {2} exceptions",
                Time.unscaledTime, Time.frameCount, PlayerLoop.ExceptionCount));
            Player.Shutdown();
            Console.Out.Flush();
            Environment.Exit(0); // the network's threads end with the program
            return 0;
        }
    }
}
