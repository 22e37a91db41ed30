using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Inspector = UnityPlayer.Inspector;

namespace Game.Tests
{
    // The battle (job 4) from the start: the garage's Play button asks the server stand-in for a fight, the room's
    // map loads, the own ship spawns and takes touch input (the client is the Android build: it moves and fires
    // through its on-screen joysticks), the server's events come back to the battle scene.
    [Collection("PlayerLoop")]
    public class BattleTests : IDisposable
    {
        readonly GameServerStandIn.GameServer _server = TestGame.StartServer();
        readonly List<string> _events = new List<string>();


        public BattleTests()
        {
            PlayerLoop.Reset();
            _server.FightWait = TimeSpan.FromSeconds(0.5);
            Resources.RootPath = TestPaths.ResourcesFolder();
        }

        public void Dispose()
        {
            if (Share.CurrentBattle != null) Share.Client.Rooms.Exit(); // the client is one per process: no battle is left over
            UnityPlayer.Player.Shutdown();
            _server.Stop();
        }

        // Passes the battle's events on to the scene's listener and notes each (name and actor or victim).
        public class Recorder : DispatchProxy
        {
            internal IBattleListener Target;
            internal List<string> Events;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                var first = args.Length == 0 ? null : args[0] is ShotInfo shot ? shot.ActorId : args[0] is PlayerInfo player ? player.Id : args[0];
                lock (Events) Events.Add(method.Name + " " + first);
                return method.Invoke(Target, args);
            }
        }

        // Frames in step with the clock (the server's battle runs on it) until done, or for that many seconds.
        static bool RunUntil(Func<bool> done, double seconds)
        {
            var clock = Stopwatch.StartNew();
            for (int frames = 1; !done() && clock.Elapsed < TimeSpan.FromSeconds(seconds); frames++)
            {
                PlayerLoop.RunFrame();
                var wait = frames * PlayerLoop.FrameTime * 1000 - clock.ElapsedMilliseconds;
                if (wait > 0) System.Threading.Thread.Sleep((int)wait);
            }
            return done();
        }

        static Component Find(string typeName)
            => (Component)UnityEngine.Object.FindObjectOfType(typeof(Share).Assembly.GetType(typeName, true));

        static void OpenTheGarage()
        {
            UnityPlayer.Player.Boot();
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null, 30), "the garage opens");
        }

        // In the garage: a nick (Play asks for one first), then the garage's Play, its button's handler (the garage
        // scene's placeholder panels keep the button hidden and throw after the call to the server went out).
        void Play()
        {
            Share.Client.Garage.ChangeNick("Captain");
            Assert.True(RunUntil(() => _server.FindUser(Share.Client.User.Id).NickName == "Captain", 5));
            var top = Find("UnityClient.GUI_Scripts.Garage.TopGaragePanel");
            try { top.GetType().GetMethod("Play").Invoke(top, null); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); } // logged, as Unity does a click handler's
            Assert.True(Share.Client.Rooms.AwaitingFight, "Play asks for a fight");
        }

        // Waits for the battle scene and its own ship; the battle's events are recorded from the scene's start on.
        CurrentPlayerController WaitForTheOwnShip()
        {
            Assert.True(RunUntil(() => Share.GameScene != null, 10), "the battle scene loads");
            var recorder = DispatchProxy.Create<IBattleListener, Recorder>();
            ((Recorder)(object)recorder).Target = Share.Client.Battle.Listener;
            ((Recorder)(object)recorder).Events = _events;
            Share.Client.Battle.Listener = recorder;
            Assert.True(RunUntil(() => CurrentPlayerController.Instance != null && CurrentPlayerController.Instance.Alive, 10), "the own ship spawns");
            return CurrentPlayerController.Instance;
        }

        // A finger on one of the scene's joysticks: NGUI sends OnPress to the widget under the touch.
        static void Touch(string joystick, int finger, Vector2 direction)
        {
            var controls = Inspector.Get(Inspector.Get(Share.GameScene, "_guiManager"), "_mobileControls");
            var stick = (Component)Inspector.Get(controls, joystick);
            var centre = (Vector3)Inspector.Get(stick, "_joystickPos");
            var radius = (float)stick.GetType().GetProperty("JoystickRadius", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stick);
            var touches = Input.touches.Where(t => t.fingerId != finger).ToList();
            touches.Add(new UnityEngine.Touch { fingerId = finger, position = new Vector2(centre.x, centre.y) + direction * radius * 0.8f, phase = TouchPhase.Began });
            Input.SetTouches(touches.ToArray());
            UICamera.Notify(stick.gameObject, "OnPress", true);
        }

        static Vector2 Flat(Vector3 v) => new Vector2(v.x, v.z);

        [Fact]
        public void PlayLoadsTheBattleWhereTheOwnShipMovesAndFiresThenLeavesToTheGarage()
        {
            OpenTheGarage();
            Play();
            var ship = WaitForTheOwnShip();
            Assert.True(SceneManager.GetActiveScene().name.EndsWith("Scene") && Share.GameScene.Scene.IsGameScene());
            RunUntil(() => false, 1); // the start invulnerability passes
            var start = ship.transform.position;

            Touch("_moveJoystick", 1, Vector2.up);
            RunUntil(() => false, 1);
            Assert.True(Vector2.Distance(Flat(start), Flat(ship.transform.position)) > 1f,
                "the ship moves: " + start + " -> " + ship.transform.position);

            var me = Share.Client.User.Id.ToString();
            Touch("_attackJoystick", 2, Vector2.right);
            Assert.True(RunUntil(() => { lock (_events) return _events.Contains("Shot " + me); }, 5), "the own shot comes back from the server");

            Share.GameScene.MenuExit(); // the game menu's exit
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null, 5), "leaving opens the garage");
            Assert.Null(Share.CurrentBattle);
        }

        // Choosing a level: its button (StartDeathmatchScript, set to the map in the inspector) joins a room on that map,
        // whose scene loads with the own ship on it.
        [Fact]
        public void ALevelButtonLoadsThatMap()
        {
            OpenTheGarage();
            var level = new GameObject("Factory");
            var button = level.AddComponent(typeof(Share).Assembly.GetType("UnityClient.GUI_Scripts.StartDeathmatchScript", true));
            Inspector.Set(button, "gameScene", GameScene.Factory);
            UICamera.Click(level);
            WaitForTheOwnShip();
            Assert.Equal("FactoryScene", SceneManager.GetActiveScene().name);
            Assert.Equal(GameScene.Factory, Share.GameScene.Scene);
            Assert.Equal(GameScene.Factory, Share.CurrentBattle.Scene);
        }

        // Shot down, the own ship is gone until it respawns; paying the force-respawn price (2 gold) from the statistics
        // panel's button respawns it at once at one of the map's spawn points. (The developer's debug fight, an
        // inspector setting of DevelopManager, fills the room with 7 bots, which shoot it down in a few seconds.)
        [Fact]
        public void ForcedRespawnAfterDeathPaysGoldAndPutsTheShipOnASpawnPoint()
        {
            OpenTheGarage();
            Share.Client.Admin.ForceAddMoney(TorriRex.Model.Types.Currency.Gold, 10);
            Assert.True(RunUntil(() => Share.Client.User.Wallet.Money[TorriRex.Model.Types.Currency.Gold] == 10, 5));
            var dev = DevelopManager.Instance;
            Inspector.Set(dev, "_debugFight", true);
            Inspector.Set(dev, "_bots", 7);
            Play();
            WaitForTheOwnShip();
            var me = Share.Client.User.Id;

            Assert.True(RunUntil(() => { lock (_events) return _events.Contains("Died " + me); }, 15), "the bots shoot the ship down");
            Assert.True(RunUntil(() => CurrentPlayerController.Instance == null, 3), "its object goes");
            var button = (Component)Inspector.Get(Inspector.Get(Inspector.Get(Share.GameScene, "_guiManager"), "_statPanel"), "_respButton");
            button.GetType().GetMethod("Execute").Invoke(button, null);
            Assert.True(RunUntil(() => CurrentPlayerController.Instance != null, 2), "it respawns at once");
            Assert.Equal(8, Share.Client.User.Wallet.Money[TorriRex.Model.Types.Currency.Gold]);
            Assert.True(RunUntil(() => _server.FindUser(me).Wallet.Money[TorriRex.Model.Types.Currency.Gold] == 8, 2), "the server takes the price too");
            var position = Flat(CurrentPlayerController.Instance.transform.position);
            var points = (Transform[])Inspector.Get(Inspector.Get(Share.GameScene, "_serviceManager"), "_spawnPoints");
            Assert.Contains(points, point => Vector2.Distance(Flat(point.position), position) < 1f);
        }

        // The room's end: the summary's statistics fill the panel, a row a player; when the room closes the client goes
        // back to its garage.
        [Fact]
        public void TheEndShowsTheStatisticsUntilTheRoomClosesThenTheGarageOpens()
        {
            _server.BattleLength = TimeSpan.FromSeconds(3);
            _server.SummaryLength = TimeSpan.FromSeconds(2);
            OpenTheGarage();
            Play();
            WaitForTheOwnShip();

            Assert.True(RunUntil(() => Share.CurrentState == GameState.EndDeathmatch, 5), "the battle ends");
            var ended = Stopwatch.StartNew();
            var panel = (Component)Inspector.Get(Inspector.Get(Share.GameScene, "_guiManager"), "_statPanel");
            RunUntil(() => false, 0.2);
            Assert.True(panel.gameObject.activeInHierarchy, "the statistics panel opens");
            var nicks = ((System.Collections.IEnumerable)Inspector.Get(panel, "_entries")).Cast<Component>()
                .Where(row => row.gameObject.activeSelf).Select(row => ((TMPro.TextMeshPro)Inspector.Get(row, "_nickLabel")).text).ToArray();
            Assert.Equal(new[] { "Bot 1", "Bot 2", "Bot 3", "Captain" }, nicks.OrderBy(n => n).ToArray());

            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null, 6), "the garage opens");
            Assert.InRange(ended.Elapsed.TotalSeconds, 1.5, 6);
            Assert.Equal(GameState.Garage, Share.CurrentState);
            Assert.Null(Share.CurrentBattle);
        }
    }
}
