using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // The start (stubs/UnityPlayer) and the player-loop rules it rests on. The player loop is one per process:
    // tests that drive it share the "PlayerLoop" collection, so they never run at the same time.
    [Collection("PlayerLoop")]
    public class StartTests : IDisposable
    {
        public StartTests() { PlayerLoop.Reset(); }
        public void Dispose() { PlayerLoop.Reset(); }

        class Recorder : MonoBehaviour
        {
            public readonly List<string> Calls = new List<string>();
            void Awake() { Calls.Add("Awake"); }
            void Start() { Calls.Add("Start"); }
            void Update() { Calls.Add("Update"); }
        }

        class Waiter : MonoBehaviour
        {
            public float ResumedAt = -1f;
            IEnumerator Start()
            {
                yield return new WaitForSeconds(0.5f);
                ResumedAt = Time.time;
            }
        }

        class SceneMarker : MonoBehaviour { }

        [Fact]
        public void StartRunsBeforeTheFirstUpdate()
        {
            var recorder = new GameObject("recorder").AddComponent<Recorder>();
            PlayerLoop.RunFrame();
            PlayerLoop.RunFrame();
            Assert.Equal(new[] { "Awake", "Start", "Update", "Update" }, recorder.Calls);
        }

        [Fact]
        public void ACoroutineWaitsItsSeconds()
        {
            var waiter = new GameObject("waiter").AddComponent<Waiter>();
            for (int i = 0; i < 100 && waiter.ResumedAt < 0f; i++)
                PlayerLoop.RunFrame();
            Assert.InRange(waiter.ResumedAt, 0.5f, 0.5f + PlayerLoop.FrameTime + 1e-4f);
        }

        [Fact]
        public void ASceneLoadKeepsDontDestroyOnLoadObjects()
        {
            SceneManager.RegisterScene("StartTestsA", root => { });
            SceneManager.RegisterScene("StartTestsB", root => root.AddComponent<SceneMarker>());
            SceneManager.LoadScene("StartTestsA");
            PlayerLoop.RunFrame();
            var kept = new GameObject("kept");
            UnityEngine.Object.DontDestroyOnLoad(kept);
            var dropped = new GameObject("dropped");

            SceneManager.LoadScene("StartTestsB");
            PlayerLoop.RunFrame();

            Assert.Equal("StartTestsB", SceneManager.GetActiveScene().name);
            Assert.True(kept != null);
            Assert.True(dropped == null);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<SceneMarker>());
        }

        [Fact]
        public void TheStartConnectsLogsInAndOpensTheGarage()
        {
            var log = new List<string>();
            Application.LogCallback onLog = (line, stack, type) => { lock (log) log.Add(line); };
            Application.logMessageReceived += onLog;
            var server = TestGame.StartServer();
            try
            {
                int exceptions = PlayerLoop.ExceptionCount;
                Resources.RootPath = TestPaths.ResourcesFolder();
                UnityPlayer.Player.StartServer(); // finds the one above listening
                UnityPlayer.Player.Boot();
                var game = Assembly.Load("Assembly-CSharp");
                var loading = game.GetType("UnityClient.Managers.LoadingSceneManager");
                Func<bool> connecting = () => { lock (log) return log.Any(l => l.Contains("Connecting: tcp://127.0.0.1:4387")); };
                var clock = Stopwatch.StartNew();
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
                var held = server.FindUser(user.Id);
                Assert.Equal(held.Ships.Ids(), user.Ships.Ids());
                Assert.Equal(held.CurrentShipId, user.CurrentShipId);
                Assert.Equal(held.Wallet.Money, user.Wallet.Money);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                UnityPlayer.Player.Shutdown();
                server.Stop();
            }
        }
    }
}
