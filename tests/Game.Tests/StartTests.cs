using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // The start (stubs/UnityPlayer). The player loop is one per process: tests that drive it share the "PlayerLoop"
    // collection, so they never run at the same time.
    [Collection("PlayerLoop")]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// The loop is reset both on entry and on exit, so no test inherits frames or objects from
        /// another.
        /// </summary>
        public StartTests() { PlayerLoop.Reset(); }
        public void Dispose() { PlayerLoop.Reset(); }

        // each ship as the model writes it (the whole user differs by design: the client moves the daily bonus time
        // from the server's clock to its own)
        static byte[] ShipBytes(TorriRex.Model.User user)
        {
            // A single writer holds every ship's bytes, so the two users can be compared as whole
            // arrays.
            var writer = new Common.Nexus.ByteWriter(4096, 16 * 1024 * 1024);
            foreach (var ship in user.Ships) TorriRex.Model.Boat.ShipUtils.WriteShip(writer, ship);
            return writer.MakeData();
        }

        [Fact]
        public void TheStartConnectsLogsInAndOpensTheGarage()
        {
            var log = new List<string>();
            // The list is written and read only under its lock.
            Application.LogCallback onLog = (line, stack, type) => { lock (log) log.Add(line); };
            Application.logMessageReceived += onLog;
            var server = TestGame.StartServer();
            try
            {
                // Exceptions are counted before the boot, so only those raised by this run fail
                // it.
                int exceptions = PlayerLoop.ExceptionCount;
                // RootPath has to be set before Boot loads anything.
                Resources.RootPath = TestPaths.ResourcesFolder();
                UnityPlayer.Player.StartServer(); // finds the one above listening
                UnityPlayer.Player.Boot();
                var game = Assembly.Load("Assembly-CSharp");
                var loading = game.GetType("UnityClient.Managers.LoadingSceneManager");
                // The client's own port: the test server was started on it.
                Func<bool> connecting = () => { lock (log) return log.Any(l => l.Contains("Connecting: tcp://127.0.0.1:4387")); };
                var clock = Stopwatch.StartNew();
                // Both conditions are required: the loading scene's manager exists and its
                // connection attempt has been logged.
                while (clock.Elapsed < TimeSpan.FromSeconds(20) && !(UnityEngine.Object.FindObjectOfType(loading) != null && connecting()))
                    PlayerLoop.RunFrame();

                // the boot reaches the loading scene and its connection attempt without an exception
                Assert.Equal(exceptions, PlayerLoop.ExceptionCount);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType(game.GetType("UnityClient.Managers.GameManager")));
                Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

                // the login reply fills the user and the loading scene moves on to the garage
                while (clock.Elapsed < TimeSpan.FromSeconds(30) && UnityEngine.Object.FindObjectOfType<UnityClient.Managers.GarageSceneManager>() == null)
                    PlayerLoop.RunFrame();
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<UnityClient.Managers.GarageSceneManager>());
                lock (log) Assert.Contains(log, l => l.StartsWith("Enter with user:"));
                var user = UnityClient.Share.Client.User;
                // The server's own copy of the user is what the client's copy is checked against.
                var held = server.FindUser(user.Id);
                Assert.Equal(held.Ships.Ids(), user.Ships.Ids());
                Assert.Equal(held.CurrentShipId, user.CurrentShipId);
                Assert.Equal(held.Wallet.Money, user.Wallet.Money);
                Assert.Equal(held.NickName, user.NickName);
                Assert.Equal(held.Ships.ShipSlotsCount, user.Ships.ShipSlotsCount);
                Assert.Equal(held.TutorialStage, user.TutorialStage);
                Assert.Equal(ShipBytes(held), ShipBytes(user)); // each ship's levels, grades and abilities
            }
            finally
            {
                // The handler is removed first, then the player is stopped before its server,
                // whether the test passed or not.
                Application.logMessageReceived -= onLog;
                UnityPlayer.Player.Shutdown();
                server.Stop();
            }
        }
    }
}
