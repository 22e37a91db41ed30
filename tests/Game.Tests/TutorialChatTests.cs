using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient;
using UnityClient.Controllers;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Managers;
using UnityClient.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    // The tutorial and the chat from the start: the test's server on 4387, the player's
    // boot, the login of a new user, the garage; then each through the game's own classes and input.
    [Collection("PlayerLoop")]
    public class TutorialChatTests : IDisposable
    {
        private readonly GameServerStandIn.GameServer _server;
        private readonly ITestOutputHelper _out;
        private readonly List<string> _log = new List<string>();
        private readonly Application.LogCallback _onLog;
        private readonly int _vSync;

        public TutorialChatTests(ITestOutputHelper output)
        {
            _out = output;
            PlayerLoop.Reset();
            // This is saved before any test runs, because the chat's /vsync command changes it.
            // Dispose restores it.
            _vSync = QualitySettings.vSyncCount; // the chat's console changes it
            // false: Share may not have started yet in this process, and touching it would run its
            // static constructor.
            ForgetTheLastRun(false);
            // The stack is kept only for exceptions whose stack passes through tutorial code.
            _onLog = (line, stack, type) => { lock (_log) _log.Add(type + ": " + line + (type == LogType.Exception && stack.Contains("Tutorial") ? "\n" + stack : "")); };
            Application.logMessageReceived += _onLog;
            // The server is started last, after the static state is reset and the log is hooked.
            _server = TestGame.StartServer();
        }

        // The game's static state as a new process has it, for the next boot in this one: the loading scene's first
        // run and its scene, the tutorial machine, Share's state and scene (left in the tutorial by a test here), the
        // client's tutorial battle and user.
        static void ForgetTheLastRun(bool shareIsUp)
        {
            const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            // A new process starts with _isFirstRun set to true.
            typeof(LoadingSceneManager).GetField("_isFirstRun", statics).SetValue(null, true);
            LoadingSceneManager.SetSceneToLoad(default(GameScene));
            typeof(TutorialFSM).GetField("_fsm", statics).SetValue(null, null);
            if (!shareIsUp) return; // Share's static constructor starts the client: the boot does that
            Share.SetCurrentState(GameState.Garage);
            Share.CurrentScene = GameScene.Random;
            Share.Client.Battle.StopTutorial(); // the tutorial map's battle: its end (TutorialDoneState) stops it
            // no user until the login replies: else the next loading scene opens the garage with this one
            var mediator = Share.Client.GetType().GetProperty("Mediator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Share.Client);
            mediator.GetType().GetField("User", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mediator, null);
        }

        public void Dispose()
        {
            // The order matters. The second player disconnects and the player shuts down before
            // their server stops, and Share's state is reset last, once Share is known to be up.
            Application.logMessageReceived -= _onLog;
            if (_other != null) _other.Disconnect();
            UnityPlayer.Player.Shutdown();
            QualitySettings.vSyncCount = _vSync;
            _server.Stop();
            ForgetTheLastRun(true);
            // Lines of type Log are skipped. At most 60 tutorial or chat lines reach the test
            // output.
            lock (_log) foreach (var line in _log.Where(l => !l.StartsWith("Log") && (l.Contains("Tutorial") || l.Contains("Chat"))).Take(60)) _out.WriteLine(line);
        }


        // the tutorial states in the order the frames found them in
        private readonly List<StateID> _visited = new List<StateID>();

        // a second player: the game's own client on its own context, polled with the frames
        private Unity.Net.ClientContextBase _otherContext;
        private TorriRex.Client.Net.Client _other;

        private void ConnectOther(string login)
        {
            var type = typeof(Unity.Net.ClientContextBase).Assembly.GetType("UnityClient.ClientContext", true);
            _otherContext = (Unity.Net.ClientContextBase)Activator.CreateInstance(type, QuietLog.Factory, new[] { UnityPlayer.Player.Host }, UnityPlayer.Player.Port);
            _other = new TorriRex.Client.Net.Client(_otherContext);
            _other.AuthData = login == null ? new Common.Net.AuthData() : Common.Net.AuthData.CreateVk(login, string.Empty); // null: the player's own development login
            _other.Enter();
        }

        private void Frame()
        {
            // Typed lines are applied before the frame. The second client is polled after it, so
            // its callbacks arrive within the same frame.
            UnityPlayer.Commands.Apply();
            PlayerLoop.RunFrame();
            if (_otherContext != null) _otherContext.Update();
            var state = TutorialStateId();
            // A state is added only when it differs from the last one, so a state appears again
            // only if it is left and re-entered.
            if (_visited.Count == 0 || _visited[_visited.Count - 1] != state) _visited.Add(state);
        }

        private void RunUntil(Func<bool> done, double seconds = 20, [CallerLineNumber] int line = 0)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(seconds))
                Frame();
            Assert.True(done(), "timed out at line " + line);
        }

        private void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        // the boot of the player, up to the garage of the user the server made for this device
        private void StartToGarage()
        {
            Resources.RootPath = TestPaths.ResourcesFolder();
            UnityPlayer.Player.StartServer(); // finds the test's one listening
            UnityPlayer.Player.Boot();
            RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null);
        }

        // TutorialFSM keeps its machine private: the state it is in
        static StateID TutorialStateId()
        {
            var fsm = typeof(TutorialFSM).GetField("_fsm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The null state stands in for no machine, for example before the login.
            return fsm == null ? StateID.NullStateID : (StateID)fsm.GetType().GetProperty("CurrentStateID").GetValue(fsm);
        }

        // Typed lines, as the player's standard input takes them (Frame applies them, one a frame).
        private void Typed(params string[] lines)
        {
            foreach (var line in lines)
            {
                UnityPlayer.Commands.Enqueue(line);
                // 3 frames per line give each touch, lift or key time to take effect before the
                // next one.
                RunFrames(3);
            }
        }

        // A state of the tutorial reached, and its text read (each text on the map pauses the game until a touch
        // confirms it: TutorialConfirmButton).
        private void Reach(StateID state, Func<bool> done = null)
        {
            // The state is reached first, then 30 frames more let its text show before a touch
            // confirms it.
            RunUntil(() => TutorialStateId() == state && (done == null || done()), 30);
            RunFrames(30);
        }

        /// <summary>
        /// A touch followed by a lift makes one tap on the confirm button.
        /// </summary>
        const string Confirm = "touch _scenarioAvatar/confirmButton 0 0";
        const string Confirmed = "lift _scenarioAvatar/confirmButton";

        // The tutorial as a new account plays it: welcomed in the garage, then on the tutorial map (its scene
        // as the player builds it) every state from the first move to the end: the touches confirm the texts, the
        // move joystick drives the ship through the course's invisible walls and onto the bonuses, the attack
        // joystick shoots the targets and the helicopters, the boost button dodges the rocket; back in the garage the
        // tutorial's reward is paid once.
        [Fact]
        public void ANewUserPlaysTheTutorialMapFromTheWelcomeToItsEndAndIsRewardedInTheGarage()
        {
            StartToGarage();
            // The server's copy and its money are taken before the tutorial starts, so the reward
            // is measured from here.
            var held = _server.FindUser(Share.Client.User.Id);
            var money = held.Wallet[Currency.Money];
            Reach(StateID.Welcome);
            Typed(Confirm, Confirmed);
            RunFrames(30);
            Typed(Confirm, Confirmed);

            Reach(StateID.MovementExplain);
            Assert.Equal("TutorialScene", SceneManager.GetActiveScene().name);
            Typed("touch _moveJoystick 0 0.8r"); // the text confirmed, the ship drives ahead to the first wall
            Reach(StateID.AttackExplain);
            Typed("lift _moveJoystick", "touch _attackJoystick 0 0.8r"); // fire at the targets
            Reach(StateID.AttackEnemy1);
            Typed("lift _attackJoystick", "touch _moveJoystick 0 0.8r"); // on to the second wall, where a helicopter rises
            // AttackEnemy1 is already current, so only the rising helicopter tells this point
            // apart from the first one.
            Reach(StateID.AttackEnemy1, () => Share.TutorialScene.helicopters[0].activeSelf);
            Typed("lift _moveJoystick", Confirm, Confirmed);
            RunFrames(30);
            Typed("touch _attackJoystick 0 0.8r"); // the second text confirmed, fire at the helicopter
            Reach(StateID.HealBonusExplain);
            Typed("lift _attackJoystick", "touch _moveJoystick 0 0.8r"); // to the heal bonus
            // The game slows down once the text for this state pauses it, so the joystick is moved
            // only after that.
            Reach(StateID.DDBonusExplain, () => Time.timeScale < 1f);
            Typed("lift _moveJoystick", "touch _moveJoystick 0 0.8r"); // to the double damage
            Reach(StateID.AttackEnemy2);
            Typed("lift _moveJoystick", "touch _attackJoystick 0 0.8r"); // the second helicopter
            Reach(StateID.TramplinExplain);
            Typed("lift _attackJoystick", "touch _moveJoystick 0 0.8r"); // over the ramp to the third wall
            Reach(StateID.AttackEnemy3BeforeRocket);
            Typed("lift _moveJoystick", Confirm, Confirmed); // the third helicopter fires a rocket
            Reach(StateID.EvadeRocket);
            Typed("touch _leftBoostButton 0 0"); // the boost dodges it
            Reach(StateID.AttackEnemy3AfterRocket);
            Typed("lift _leftBoostButton", "touch _attackJoystick 0 0.8r");
            Reach(StateID.TutorialDone);
            Typed("lift _attackJoystick", Confirm, Confirmed);

            Reach(StateID.GetTutorialReward);
            Assert.True(Share.GarageScene.rewardPanel.gameObject.activeSelf);
            Typed("click _rewardPanel/_button"); // the reward's OK: the garage's part of the tutorial goes on
            Reach(StateID.UpgradeShip);
            // SkipWhile drops the null states seen during the boot and login.
            Assert.Equal(new[]
            {
                StateID.Welcome, StateID.LoadTutorial1Scene, StateID.MovementExplain, StateID.AttackExplain, StateID.AttackEnemy1,
                StateID.HealBonusExplain, StateID.DDBonusExplain, StateID.AttackEnemy2, StateID.TramplinExplain,
                StateID.AttackEnemy3BeforeRocket, StateID.EvadeRocket, StateID.AttackEnemy3AfterRocket, StateID.TutorialDone,
                StateID.LoadUpgradeShipScene, StateID.GetTutorialReward, StateID.UpgradeShip,
            }, _visited.SkipWhile(s => s != StateID.Welcome));
            Assert.Equal(TutorialState.UpgradeShip, held.TutorialStage);
            var reward = RewardConfig.Get(RewardReason.CompleteTutorialScene1).Value;
            // The reward depends on the user's premium. It is paid on the server, so the test
            // waits for the money to arrive.
            RunUntil(() => held.Wallet[Currency.Money] == money + reward.Money(held.Premium), 5);
            // After payment the reward can no longer be received, so it is paid only once.
            Assert.False(held.CanReceiveReward(RewardReason.CompleteTutorialScene1));
        }

        // An earlier visit played the map: the player's account (the development login) stands at UpgradeShip; the
        // server's user once it holds that.
        private User EarlierVisit()
        {
            ConnectOther(null);
            RunUntil(() => _other.User != null, 5);
            var held = _server.FindUser(_other.User.Id);
            // The stages are completed in order, the map first.
            _other.Garage.CompleteTutorialStage(TutorialState.TutorialMap);
            _other.Garage.CompleteTutorialStage(TutorialState.UpgradeShip);
            RunUntil(() => held.TutorialStage == TutorialState.UpgradeShip, 5);
            // Both are cleared, so Frame stops polling this client and Dispose does not disconnect
            // it a second time.
            _other.Disconnect();
            _other = null;
            _otherContext = null;
            return held;
        }

        // A player who left after the map (the account at UpgradeShip) is taken at the login straight to the map's
        // reward (TutorialFSM.SetTutorial's other branch), paid once.
        [Fact]
        public void APlayerBackFromTheTutorialMapIsGivenItsRewardOnceInTheGarage()
        {
            var held = EarlierVisit();
            var money = held.Wallet[Currency.Money];
            Assert.True(held.CanReceiveReward(RewardReason.CompleteTutorialScene1));

            StartToGarage();
            // No tutorial map here: the login goes straight to the reward.
            RunUntil(() => TutorialStateId() == StateID.GetTutorialReward, 5);
            var reward = RewardConfig.Get(RewardReason.CompleteTutorialScene1).Value;
            RunUntil(() => held.Wallet[Currency.Money] == money + reward.Money(held.Premium), 5);
            Assert.False(held.CanReceiveReward(RewardReason.CompleteTutorialScene1));
            Assert.False(Share.Client.User.CanReceiveReward(RewardReason.CompleteTutorialScene1));
            Assert.Equal(held.Wallet[Currency.Money], Share.Client.User.Wallet[Currency.Money]);
            Assert.True(Share.GarageScene.rewardPanel.gameObject.activeSelf);
            // Only the two states that follow the login are expected, with no map states before
            // them.
            Assert.Equal(new[] { StateID.LoadUpgradeShipScene, StateID.GetTutorialReward }, _visited.SkipWhile(s => s != StateID.LoadUpgradeShipScene));
        }

        // The garage's part and the boss fight (the tutorial map's second visit), typed as the README's session types
        // them: a player back from the map takes its reward; the backlit upgrade button, a touch on the wallet, the gun
        // upgraded, the cannonball bought, the premium present; the farewell confirmed takes the ship to the map again
        // (the stage Exam); there it shoots the boss, its cannonball breaks the boss's armour, the boss dies; in the
        // garage the tutorial's reward and the nick that the last farewell asks end the tutorial.
        [Fact]
        public void APlayerBackFromTheTutorialMapPlaysTheGarageAndTheBossFightToTheTutorialsEnd()
        {
            var held = EarlierVisit();
            StartToGarage();
            Reach(StateID.GetTutorialReward);
            Typed("click _rewardPanel/_button");
            Reach(StateID.UpgradeShip);
            Typed("click _shipSummaryPanel/_upgradeButton");
            RunFrames(30);
            Typed("touch _moneysBack 0 0", "lift _moneysBack");
            RunFrames(30);
            Typed("click _shipParamTemplate(Clone)0/_upgradeButton");
            Reach(StateID.BuyAbility);
            Typed("click AbilityTreeElement(Clone)", "click _abilityBuyPanel/buyButton");
            RunFrames(30);
            Typed(Confirm, Confirmed);
            Reach(StateID.PresentPremium);
            Typed(Confirm, Confirmed);
            RunFrames(30);
            Typed("touch _premiumWidget 0 0", "lift _premiumWidget");
            Reach(StateID.UpgradeShipDone);
            // The garage steps have paid for premium and a cannonball of at least level 1 on the
            // Fisher.
            Assert.True(held.Premium && held.Ships[ShipId.Fisher].Abilities.Level(AbilityId.Cannonball) > 0);
            Typed(Confirm, Confirmed); // the farewell confirmed: the stage Exam, the map again
            Reach(StateID.BossFight);
            Assert.Equal("TutorialScene", SceneManager.GetActiveScene().name);
            Assert.Equal(TutorialState.Exam, held.TutorialStage);
            // The boss's id is read so that its damage line in the log can be found.
            var boss = Share.TutorialScene.boss.GetComponent<GamePlayObject>().Id;
            Typed(Confirm, Confirmed);
            RunFrames(30);
            Typed("touch _attackJoystick 0 0.8r"); // the second text confirmed, fire at the boss
            Typed("click _attackJoystick/SceneAbilityIcon0"); // the cannonball breaks its armour
            Reach(StateID.ExamDone);
            // The comma ends the id, so another victim whose id starts with the same digits does
            // not match.
            lock (_log) Assert.Contains(_log, l => l.Contains("Victim: " + boss + ",") && l.Contains("DamageType: Effect"));
            Typed("lift _attackJoystick", Confirm, Confirmed);

            Reach(StateID.TutorialComplete);
            Assert.Equal("MobileGarageScene", SceneManager.GetActiveScene().name);
            Assert.Equal(TutorialState.Complete, held.TutorialStage);
            // The reward is paid on the server once the stage is Complete.
            RunUntil(() => !held.CanReceiveReward(RewardReason.CompleteTutorialScene2), 5);
            Typed("click _rewardPanel/_button");
            RunFrames(30);
            Typed(Confirm, Confirmed); // the farewell asks for a nick
            RunFrames(30);
            Typed("type Captain", "key Return");
            RunUntil(() => held.TutorialStage == TutorialState.Ended && held.NickName == "Captain", 5);
            Assert.Equal(new[]
            {
                StateID.UpgradeShip, StateID.BuyAbility, StateID.PresentPremium, StateID.UpgradeShipDone, StateID.LoadTutorial2Scene,
                StateID.BossFight, StateID.ExamDone, StateID.LoadTutorialCompleteScene, StateID.TutorialComplete, StateID.EndTutorial,
            }, _visited.SkipWhile(s => s != StateID.UpgradeShip));
        }

        // a line typed into the selected input, then Enter
        private void Type(string line) => Typed("type " + line, "key Return");

        // The garage with another player in the chat's room (under a nick, if given): the garage's chat, connected.
        private UnityClient.GUI_Scripts.Chat.ChatPanelBase WithANeighbourInTheChat(string login, string nick)
        {
            ConnectOther(login);
            StartToGarage();
            RunUntil(() => _other.User != null, 5);
            // The nick is changed before the room is entered, so the neighbour's lines carry it.
            if (nick != null) _other.Garage.ChangeNick(nick);
            // Both players use room 1.
            _other.Chat.Enter(1);
            var chat = Share.GarageScene.Chat;
            RunUntil(() => chat.ConnectedChat, 5);
            return chat;
        }

        [Fact]
        public void AChatLineTypedInTheGarageReachesTheRoomAndAnotherPlayersLineIsShown()
        {
            var chat = WithANeighbourInTheChat("chat-neighbour", "Neighbour");

            Share.Client.Garage.ChangeNick("Captain"); // the chat sends under a valid nick only

            // Enter opens the input, the line is typed, Enter sends it
            Input.TapKey(KeyCode.Return);
            RunFrames(2);
            Type("ahoy all");
            var label = chat.LabelChat.GetComponent<UILabel>();
            Assert.Contains("|Captain|[-] ahoy all", label.text);
            Assert.Equal("", chat.InputText.value);
            var me = Share.Client.User.Id;
            // The line reaches both the neighbour's client and the sender's own.
            RunUntil(() => _other.Chat.Messages.Items.Any(m => m.Header.From == me && m.Header.Text == "ahoy all"), 5);
            RunUntil(() => Share.Client.Chat.Messages.Items.Any(m => m.Header.From == me && m.Header.Text == "ahoy all"), 5);

            // the neighbour's answer comes in under the neighbour's nick
            _other.Chat.Message("welcome aboard");
            RunUntil(() => label.text.Contains("|Neighbour|[-] welcome aboard"), 5);
            // The sender's line shows only once, even though the room returns it.
            Assert.Single(label.text.Split('\n'), l => l.Contains("ahoy all"));
        }

        // The chat's own rules, before anything reaches the room: a console command is answered in the chat's text and
        // not sent; the sixth line within seven seconds is held back by the flood guard and stays in the input.
        [Fact]
        public void TheChatKeepsConsoleCommandsAndFloodOutOfTheRoom()
        {
            var chat = WithANeighbourInTheChat("chat-listener", null);
            Share.Client.Garage.ChangeNick("Captain");
            var label = chat.LabelChat.GetComponent<UILabel>();
            var me = Share.Client.User.Id;
            Func<string[]> heard = () => _other.Chat.Messages.Items.Where(m => m.Header.From == me).Select(m => m.Header.Text).ToArray();
            Input.TapKey(KeyCode.Return);
            RunFrames(2);

            Type("/vsync 1");
            Assert.Contains("new vsync count: 1", label.text);
            Assert.Equal(1, QualitySettings.vSyncCount);

            // Six lines are typed quickly. Only the first five may reach the room.
            for (int i = 1; i <= 6; i++) Type("line " + i);
            RunUntil(() => heard().Length == 5, 5);
            // Extra frames give a late sixth line time to appear, if it were going to be sent.
            RunFrames(10);
            Assert.Equal(new[] { "line 1", "line 2", "line 3", "line 4", "line 5" }, heard());
            Assert.Equal("line 6", chat.InputText.value);
            Assert.Equal("Too many messages: wait a little", chat.SpamTitle.text);
            Assert.DoesNotContain("line 6", label.text);
        }

        // The chat's dialogs: a click on another player's line opens the action window; its answer puts the nick into
        // the input, its complaint asks in the dialog window and, confirmed, reaches the server.
        [Fact]
        public void AClickOnAnotherPlayersLineAnswersOrComplainsThroughTheChatsDialogs()
        {
            var chat = WithANeighbourInTheChat("chat-neighbour", "Neighbour");
            _other.Chat.Message("hello");
            var label = chat.LabelChat.GetComponent<UILabel>();
            RunUntil(() => label.text.Contains("|Neighbour|[-] hello"), 5);

            var line = chat.ChatActionWindow.OneLine;
            Func<UIButton[]> buttons = () => line.transform.parent.GetComponentsInChildren<UIButton>().ToArray();
            // a tap on the label's top line, the neighbour's: its offset on the screen from the label's centre
            var camera = UICamera.mainCamera;
            // The top line's middle is half the label's height minus half a line above the centre.
            // For example, a height of 200 and a line height of 20 give 90.
            var top = camera.WorldToScreenPoint(label.transform.TransformPoint(new Vector3(0, label.height * 0.5f - chat.LabelChat.LineHeight * 0.5f, 0)))
                - camera.WorldToScreenPoint(label.transform.position);
            var finger = chat.name + "/" + label.name;
            // Invariant formatting keeps the decimal point a '.' in any culture, as the command
            // reader expects.
            Action clickTheLine = () => Typed(FormattableString.Invariant($"touch {finger} {top.x} {top.y}"), "lift " + finger);

            clickTheLine();
            Assert.True(chat.ChatActionWindow.Visible);
            Assert.Equal("Neighbour", chat.ChatActionWindow.TitleLabel.text);
            Assert.Equal(2, buttons().Length); // answer, complain
            buttons()[0].OnClick();
            Assert.False(chat.ChatActionWindow.Visible);
            Assert.Equal(">Neighbour: ", chat.InputText.value);

            clickTheLine();
            buttons()[1].OnClick();
            Assert.True(chat.ChatDialogWin.gameObject.activeSelf);
            Assert.Contains("Neighbour", chat.ChatDialogWin.TextLabel.text);
            chat.ChatDialogWin.OnClickButtonOk();
            Assert.False(chat.ChatDialogWin.gameObject.activeSelf);
            // The complaint has reached the server only when its reply is logged.
            RunUntil(() => { lock (_log) return _log.Any(l => l.Contains("ComplaintReply(1, Success)")); }, 5);
            var neighbour = _other.User.Id;
            // A second complaint about the same neighbour is refused, which shows that the first
            // one was recorded.
            Assert.Equal(TorriRex.Model.Users.ComplaintReply.AlreadyComplainted,
                _server.FindUser(Share.Client.User.Id).Chat.SendComplaint(2, neighbour, TimeSpan.FromHours(1), 10));
        }
    }
}
