using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model;
using TorriRex.Model.Types;
using UnityClient;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Inspector = UnityPlayer.Inspector;

namespace Game.Tests
{
    // The battle from the start: the garage's Play button asks the server stand-in for a fight, the room's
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

        // Passes the battle's events on to the scene's listener and notes each (name and actor or victim, a shot's
        // weapon; the nick of each player it tells of).
        public class Recorder : DispatchProxy
        {
            internal IBattleListener Target;
            internal List<string> Events;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                var first = args.Length == 0 ? null : args[0] is ShotInfo shot ? shot.ActorId + " " + shot.WeaponType : args[0] is PlayerInfo player ? player.Id : args[0];
                lock (Events)
                {
                    Events.Add(method.Name + " " + first);
                    if (args.Length > 0 && args[0] is PlayerInfo info) Events.Add("Nick " + info.Nick);
                }
                return method.Invoke(Target, args);
            }
        }

        bool Recorded(string line) { lock (_events) return _events.Contains(line); }

        static void OpenTheGarage()
        {
            UnityPlayer.Player.Boot();
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null);
        }

        // In the garage: past the tutorial (a new account begins in it), a nick (Play asks for one first), then a click on
        // the garage's Play button.
        void Play()
        {
            Share.Client.Garage.CompleteTutorialStage(TutorialState.Ended);
            Share.Client.Garage.ChangeNick("Captain");
            TestGame.RunUntil(() => Share.Client.User.NickName == "Captain" && Share.Client.User.TutorialStage == TutorialState.Ended); // the server's answers
            UnityClient.Tutorial.TutorialFSM.SetTutorial();
            TestGame.Type("click _playButton");
        }

        // Waits for the battle scene and its own ship; the battle's events are recorded from the scene's start on.
        CurrentPlayerController WaitForTheOwnShip()
        {
            TestGame.RunUntil(() => Share.GameScene != null);
            var recorder = DispatchProxy.Create<IBattleListener, Recorder>();
            ((Recorder)(object)recorder).Target = Share.Client.Battle.Listener;
            ((Recorder)(object)recorder).Events = _events;
            Share.Client.Battle.Listener = recorder;
            TestGame.RunUntil(() => CurrentPlayerController.Instance != null && CurrentPlayerController.Instance.Alive);
            return CurrentPlayerController.Instance;
        }

        static Component GameGui(string part) => (Component)Inspector.Get(Inspector.Get(Share.GameScene, "_guiManager"), part);

        static Vector2 Flat(Vector3 v) => new Vector2(v.x, v.z);

        // The ship is one of two weapons, the Tank IV (cannon and rockets; the admin's), with its active ability.
        [Fact]
        public void PlayLoadsTheBattleWhereTheOwnShipMovesFiresSwitchesItsWeaponAndUsesItsAbilityThenLeavesToTheGarage()
        {
            OpenTheGarage();
            Share.Client.Admin.ForceAddShip(ShipId.TankT4);
            TestGame.RunUntil(() => Share.Client.User.Ships[ShipId.TankT4] != null);
            Share.Client.Garage.ChangeCurrentShip(ShipId.TankT4);
            Play();
            var ship = WaitForTheOwnShip();
            var me = Share.Client.User.Id;
            Assert.True(SceneManager.GetActiveScene().name.EndsWith("Scene") && Share.GameScene.Scene.IsGameScene());
            // the start invulnerability's icon is put in the effects panel's place (the scene's only one)
            var panel = GameGui("_effectsPanel");
            var icon = (Transform)Inspector.Get(Inspector.Get(Inspector.Get(panel, "_effectIcons"), "_startInvul"), "root");
            TestGame.RunUntil(() => icon.parent == ((Transform[])Inspector.Get(panel, "places"))[0], 5);
            TestGame.RunUntil(() => !ship.Model.Effects.IsActive(EffectId.StartInvul)); // the start invulnerability passes
            var start = ship.transform.position;

            TestGame.Type("touch _moveJoystick 0 0.8r");
            TestGame.RunUntil(() => Vector2.Distance(Flat(start), Flat(ship.transform.position)) > 1f);

            TestGame.Type("touch _attackJoystick 0.8r 0");
            TestGame.RunUntil(() => Recorded("Shot " + me + " Cannon")); // the own shot comes back from the server

            // the attack joystick's other weapon icon: the rockets, which the ship fires from then on
            TestGame.Type("click _attackJoystick/MobileWeaponIcon1");
            TestGame.RunUntil(() => Recorded("WeaponTypeChanged " + me) && Recorded("Shot " + me + " Rocket"));
            Assert.Equal(WeaponType.Rocket, Share.Client.User.CurrentShip.WeaponType);

            // the ability's icon: the rocket slower
            TestGame.Type("touch _attackJoystick/SceneAbilityIcon0 0 0", "lift _attackJoystick/SceneAbilityIcon0");
            TestGame.RunUntil(() => Recorded("AbilityUsed " + me));

            // the game menu (Escape) and its leave button
            TestGame.Type("lift _attackJoystick", "lift _moveJoystick", "key Escape");
            TestGame.RunUntil(() => GameGui("_gameSettings").gameObject.activeSelf);
            TestGame.Type("click leaveButtonObj");
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null);
            Assert.Null(Share.CurrentBattle);
        }

        // Burst Out (the Fighter IV's, bought at the ship's level 10): its explosion around the ship hits the bot beside it.
        [Fact]
        public void BurstOutByItsIconHitsTheBotBesideTheShip()
        {
            OpenTheGarage();
            Share.Client.Admin.ForceAddShip(ShipId.FighterT4);
            TestGame.RunUntil(() => Share.Client.User.Ships[ShipId.FighterT4] != null);
            while (Share.Client.User.Ships[ShipId.FighterT4].GetLevel() < 10) Share.Client.Admin.ForceAddExp(ShipId.FighterT4);
            Share.Client.Admin.ForceAddMoney(TorriRex.Model.Types.Currency.Stars, 15);
            TestGame.RunUntil(() => Share.Client.User.Wallet.Money[TorriRex.Model.Types.Currency.Stars] == 15);
            Assert.Equal(OperationResult.Ok, Share.Client.Garage.UpgradeAbility(ShipId.FighterT4, AbilityId.BurstOut, false, true));
            Share.Client.Garage.ChangeCurrentShip(ShipId.FighterT4);
            Play();
            var ship = WaitForTheOwnShip();
            var me = Share.Client.User.Id;
            AnotherPlayerController bot = null;
            TestGame.RunUntil(() => (bot = UnityEngine.Object.FindObjectsOfType<AnotherPlayerController>().FirstOrDefault(b => b.Model.Alive)) != null);
            TestGame.RunUntil(() => !ship.Model.Effects.IsActive(EffectId.StartInvul)); // the start invulnerabilities pass
            ship.transform.position = bot.transform.position + new Vector3(3f, 0f, 0f);
            var health = bot.Health;

            TestGame.Type("touch _attackJoystick/SceneAbilityIcon1 0 0", "lift _attackJoystick/SceneAbilityIcon1");
            TestGame.RunUntil(() => Recorded("AbilityUsed " + me));
            TestGame.RunUntil(() => { lock (_events) return _events.Any(e => e.StartsWith("DamageApplied {Actor: " + me + ", Victim: " + bot.Id + ",")); });
            TestGame.RunUntil(() => bot.Health < health); // the server's hit, on the bot's bar
        }

        // Shot down, the own ship is gone until it respawns; paying the force-respawn price from the statistics panel's
        // button (which this version of the panel keeps hidden) respawns it at once at one of the map's spawn points. (The developer's debug fight, an inspector
        // setting of DevelopManager, fills the room with 7 bots, which shoot it down in a few seconds.)
        [Fact]
        public void ForcedRespawnAfterDeathPaysGoldAndPutsTheShipOnASpawnPoint()
        {
            OpenTheGarage();
            Share.Client.Admin.ForceAddMoney(TorriRex.Model.Types.Currency.Gold, 10);
            TestGame.RunUntil(() => Share.Client.User.Wallet.Money[TorriRex.Model.Types.Currency.Gold] == 10);
            var dev = DevelopManager.Instance;
            Inspector.Set(dev, "_debugFight", true);
            Inspector.Set(dev, "_bots", 7);
            Play();
            WaitForTheOwnShip();
            var me = Share.Client.User.Id;

            TestGame.RunUntil(() => Recorded("Died " + me)); // the bots shoot the ship down
            TestGame.RunUntil(() => CurrentPlayerController.Instance == null); // its object goes
            var price = Share.CurrentBattle.ForceRespawnCost[TorriRex.Model.Types.Currency.Gold];
            ((Component)Inspector.Get(GameGui("_statPanel"), "_respButton")).SendMessage("Execute"); // its button's message
            TestGame.RunUntil(() => CurrentPlayerController.Instance != null);
            TestGame.RunUntil(() => _server.FindUser(me).Wallet.Money[TorriRex.Model.Types.Currency.Gold] == 10 - price); // the server takes the price
            TestGame.RunUntil(() => Share.Client.User.Wallet.Money[TorriRex.Model.Types.Currency.Gold] == 10 - price);
            var position = Flat(CurrentPlayerController.Instance.transform.position);
            var points = (Transform[])Inspector.Get(Inspector.Get(Share.GameScene, "_serviceManager"), "_spawnPoints");
            Assert.Contains(points, point => Vector2.Distance(Flat(point.position), position) < 1f);
        }

        // The room's end: the summary's statistics fill the panel, a row for each player that the battle showed; when
        // the room closes the client goes back to its garage.
        [Fact]
        public void TheEndShowsTheStatisticsUntilTheRoomClosesThenTheGarageOpens()
        {
            _server.BattleLength = TimeSpan.FromSeconds(3);
            _server.SummaryLength = TimeSpan.FromSeconds(2);
            OpenTheGarage();
            Play();
            WaitForTheOwnShip();

            TestGame.RunUntil(() => Share.CurrentState == GameState.EndDeathmatch); // the battle ends
            var panel = GameGui("_statPanel");
            TestGame.RunUntil(() => panel.gameObject.activeInHierarchy); // the statistics panel opens
            var nicks = ((System.Collections.IEnumerable)Inspector.Get(panel, "_entries")).Cast<Component>()
                .Where(row => row.gameObject.activeSelf).Select(row => ((TMPro.TextMeshPro)Inspector.Get(row, "_nickLabel")).text);
            string[] shown;
            lock (_events) shown = _events.Where(e => e.StartsWith("Nick ")).Select(e => e.Substring(5)).Distinct().ToArray();
            Assert.Contains("Captain", shown);
            Assert.Equal(shown.OrderBy(n => n), nicks.OrderBy(n => n));

            TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null); // the room closes
            Assert.Equal(GameState.Garage, Share.CurrentState);
            Assert.Null(Share.CurrentBattle);
        }
    }
}
