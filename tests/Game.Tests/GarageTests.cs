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
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;
using Xunit;

namespace Game.Tests
{
    // The garage and the rewards from the start: the player boots, logs in against the server
    // stand-in and opens the garage scene; the test then clicks the garage's own panels.
    [Collection("PlayerLoop")]
    public class GarageTests : IDisposable
    {
        private GameServerStandIn.GameServer _server;
        private int _updates;

        public GarageTests() { PlayerLoop.Reset(); }

        public void Dispose()
        {
            Player.Shutdown();
            if (_server != null) _server.Stop();
            // The first-run flags and the user are put back, so the next test's boot takes the
            // path of a new process; this runs only after a test that started a server.
            if (_server != null) FirstRun(user: true); // for the tests after this one
        }


        static User User => Share.Client.User;
        /// <summary>
        /// Changes on every reopen, so it is read fresh each time.
        /// </summary>
        static GarageSceneManager Garage => Share.GarageScene;
        User Held => _server.FindUser(User.Id);

        // runs frames until the server has answered the client's last call with the user
        void Answered(Action call, int answers = 1)
        {
            // Waits for at least the given number of answers after the call; a call that brings
            // fewer never satisfies the wait.
            var before = _updates;
            call();
            TestGame.RunUntil(() => _updates >= before + answers);
        }

        // The game as a new process starts it (the game is one per test process): no scene shown yet, no user.
        static void FirstRun(bool user = false)
        {
            foreach (var manager in new[] { typeof(GarageSceneManager), Game.GetType("UnityClient.Managers.LoadingSceneManager") })
                manager.GetField("_isFirstRun", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            if (user) Inspector.Set(Prop(Share.Client, "Mediator"), "User", null);
        }

        void OpenGarage()
        {
            _server = TestGame.StartServer();
            Resources.RootPath = TestPaths.ResourcesFolder();
            Player.StartServer();
            // The first-run flags are set before the boot, but the user is cleared only after the
            // first frame, since Share and its client come up with the start scene.
            FirstRun();
            Player.Boot();
            PlayerLoop.RunFrame(); // the start scene brings Share up
            FirstRun(user: true);
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null, 30); // after the login
            // Subscribed once the garage is open, so the sign-in's own answers are not counted.
            Share.Client.Garage.UserUpdated += () => _updates++;
        }

        static readonly Assembly Game = typeof(GarageSceneManager).Assembly;
        static object Field(object target, string name) => Inspector.Get(target, name);
        static object Prop(object target, string name)
            => target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        static void Click(object button) => UICamera.Click(button as GameObject ?? ((Component)button).gameObject);

        // the ship list's button opens the ships tree; the ship's element there opens its upgrade panel
        static void OpenFromTree(ShipId ship) => TestGame.Type("click _shipsTreeButton", "click _shipsTree/" + ship);

        // A player past the tutorial, whose first ship has the levels to buy the next, with money on the account
        // (the admin's commands) and a nick if given, back in a fresh garage.
        void Prepare(bool money = true, string nick = null)
        {
            Answered(() => Share.Client.Garage.CompleteTutorialStage(TutorialState.Ended));
            // Each exp grant waits for its answer, so the loop sees the server's levels; it stops
            // once some ship can be bought.
            while (!User.Ships.GetAvailableToBuyShips().Any())
                Answered(() => Share.Client.Admin.ForceAddExp(User.CurrentShipId));
            if (money)
            {
                Answered(() => Share.Client.Admin.ForceAddMoney(Currency.Money, 100000));
                Answered(() => Share.Client.Admin.ForceAddMoney(Currency.Gold, 1000));
                Answered(() => Share.Client.Admin.ForceAddMoney(Currency.Stars, 100));
            }
            if (nick != null) Answered(() => Share.Client.Garage.ChangeNick(nick));
            // Set after the tutorial's state and the admin calls; the reopened garage is then
            // built on that state.
            UnityClient.Tutorial.TutorialFSM.SetTutorial();
            Reopen();
        }

        static void Reopen()
        {
            var old = Garage;
            // Reloads the active scene and waits for a new garage object, since until then
            // Share.GarageScene can still be the old one.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            TestGame.RunUntil(() => Garage != old && Garage != null);
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(); // the gui's first update fills the ship list
        }

        // A battle's end breaks the ship on the server (here set there by hand); the next answer brings it, and the
        // garage opens again (as after the battle) with the damaged panel.
        void Break(ShipId ship)
        {
            // The breaking is set on the server's user and marked modified, so the next answer
            // sends the ship.
            Held.Ships[ship].SetBreaking(TimeSpan.FromMinutes(10));
            Held.Ships.Modified(ship);
            // A grant of one unit of money is there only to get an answer.
            Answered(() => Share.Client.Admin.ForceAddMoney(Currency.Money, 1));
            Assert.True(User.CurrentShip.IsBroken());
            Reopen();
        }

        void AssertSameUser()
        {
            // Equal wallets stand for the last answer having arrived; the other fields are
            // compared once after that.
            TestGame.RunUntil(() => Held.Wallet.ToString() == User.Wallet.ToString()); // the server's last answer has arrived
            var held = Held;
            Assert.Equal(held.NickName, User.NickName);
            Assert.Equal(held.Wallet.ToString(), User.Wallet.ToString());
            Assert.Equal(held.Ships.Ids().ToArray(), User.Ships.Ids().ToArray());
            Assert.Equal(held.CurrentShipId, User.CurrentShipId);
            Assert.Equal(held.Ships.ShipSlotsCount, User.Ships.ShipSlotsCount);
            // The client's premium flag matches a premium end still in the future on the server.
            Assert.Equal(held.PremiumEnd > DateTime.UtcNow, User.Premium);
            foreach (var ship in held.Ships)
            {
                var mine = User.Ships[ship.Id];
                Assert.Equal(ship.GetLevel(), mine.GetLevel());
            }
        }

        [Fact]
        public void TheGarageBuysUpgradesAndSellsThroughItsPanels()
        {
            OpenGarage();
            Prepare();
            var gui = Prop(Garage, "Gui");
            var first = User.CurrentShipId;

            // the ship list: one element a ship the player owns
            var list = Prop(gui, "ShipsListPanel");
            var elements = (Array)Field(list, "_ships");
            var shown = elements.Cast<Component>().Where(e => e.gameObject.activeSelf).Select(e => (ShipId)Field(e, "_shipId"));
            // The shown elements, in order, are the owned ship ids in order.
            Assert.Equal(User.Ships.Ids(), shown);

            // the description: a click on the current ship opens the upgrade panel on it
            var panel = (Component)Prop(Garage, "upgradeShipPanel");
            Click(elements.GetValue(0));
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(first, (ShipId)Prop(panel, "shipId"));
            Assert.Equal(UnityClient.Utility.ArenaUtils.DefaultName(ShipConfig.Get(first)), ((TMPro.TextMeshPro)Field(panel, "_shipName")).text);

            // buy the next ship from its panel, opened from the ships tree: it becomes the current one
            var next = User.Ships.GetAvailableToBuyShips().First();
            var money = User.Wallet[Currency.Money];
            OpenFromTree(next);
            Assert.Equal(next, (ShipId)Prop(panel, "shipId"));
            Answered(() => Click(Field(Field(panel, "buyShipComponent"), "buyButton")));
            Assert.NotNull(User.Ships[next]);
            Assert.Equal(next, User.CurrentShipId);
            // The money drops by exactly the ship's money cost.
            Assert.Equal(money - ShipConfig.Get(next).BuyCost[Currency.Money], User.Wallet[Currency.Money]);

            // change the current ship back: a click on the first ship in the list
            Answered(() => Click(elements.Cast<Component>().First(e => (ShipId)Field(e, "_shipId") == first)));
            Assert.Equal(first, User.CurrentShipId);

            // upgrade a parameter: its button on the upgrade panel of the current ship (the ship summary's upgrade button)
            TestGame.Type("click _shipSummaryPanel/_upgradeButton"); // and a frame: the parameters' Start
            var param = new[] { ShipParameterType.Armor, ShipParameterType.Energy, ShipParameterType.Speed }
                .First(t => User.Ships.CheckUpgrade(t, first, User.Wallet, false) == OperationResult.Ok);
            var grade = User.CurrentShip.GetGrade(param);
            // The row is reached through the panel's private method.
            var paramRow = panel.GetType().GetMethod("GetUpgradeShipParameter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { param });
            Answered(() => Click(Prop(paramRow, "UpgradeButton")));
            Assert.Equal(grade + 1, User.CurrentShip.GetGrade(param));
            // An upgrade leaves the shown ships as they were.
            Assert.Equal(User.Ships.Ids(), elements.Cast<Component>().Where(e => e.gameObject.activeSelf).Select(e => (ShipId)Field(e, "_shipId")));

            // at level 5 the ship may have its abilities, two of them active: each bought (in the tree's order, the
            // passive ones lead to the next); each active one gets a hot key of its own; then the ship summary's first
            // icon, dragged onto the second (64 units to the right: 82 pixels), swaps them in the order
            while (User.CurrentShip.GetLevel() < 5)
                Answered(() => Share.Client.Admin.ForceAddExp(first));
            var abilityPanel = Garage.abilityBuyPanel;
            var bought = new List<AbilityId>();
            // Each ability once, in the order of the ship's config.
            foreach (AbilityId ability in ShipConfig.Get(first).Abilities.abilities.Select(a => a.Id).Distinct())
            {
                // An ability not yet open or not affordable is skipped; the passive ones bought
                // first open the next.
                if (User.CurrentShip.Abilities.CheckUpgrade(ability) != OperationResult.Ok
                    || !User.Wallet.CanPay(User.CurrentShip.Abilities.Cost(ability).Value)) continue;
                abilityPanel.SetAndOpen(first, ability, 1);
                // An active ability waits for two answers from the server, and a passive one for
                // one.
                Answered(() => Click(Field(abilityPanel, "buyButton")), ability.IsActive() ? 2 : 1);
                Assert.Equal(1, User.CurrentShip.Abilities.Level(ability));
                if (ability.IsActive()) bought.Add(ability);
            }
            Assert.Equal(2, bought.Count);
            var keys = bought.Select(ability => User.CurrentShip.Abilities.HotKey(ability)).ToArray();
            // No active ability is left with key 0, and no two share a key.
            Assert.DoesNotContain(0, keys);
            Assert.Equal(keys.Length, keys.Distinct().Count());
            // Both touches are on the first icon: down at its centre, then 82 pixels right over
            // the second, then lifted.
            Answered(() => TestGame.Type("touch GarageAbilityIcon0 0 0", "touch GarageAbilityIcon0 82 0", "lift GarageAbilityIcon0"));
            // The drop swaps the two in the ordered list.
            Assert.Equal(new[] { bought[1], bought[0] }, User.CurrentShip.Abilities.MakeOrdered());
            AssertSameUser();

            // a slot for gold: the list's slot opens its panel
            var slots = User.Ships.ShipSlotsCount;
            Click(Field(list, "_slot"));
            Answered(() => Click(Field(Garage.buySlotPanel, "_button")));
            Assert.Equal(slots + 1, User.Ships.ShipSlotsCount);
            // The new slot shows on both sides.
            Assert.Equal(slots + 1, Held.Ships.ShipSlotsCount);

            // sell the bought ship: its upgrade panel's sell button opens the sell panel on it, then its button
            money = User.Wallet[Currency.Money];
            // The sell price is read before the sale, while the ship is still owned.
            var price = User.Ships[next].GetSellCost()[Currency.Money];
            OpenFromTree(next);
            Click(Field(Field(panel, "buyShipComponent"), "sellButton"));
            Assert.True(Garage.sellShipPanel.gameObject.activeSelf);
            Answered(() => TestGame.Type("click _sellShipPanel/sellButton"));
            Assert.Null(User.Ships[next]);
            Assert.Equal(money + price, User.Wallet[Currency.Money]);
            TestGame.Type("click _backButton"); // the top panel's back button closes the ships tree
            Assert.False(Garage.shipsTree.gameObject.activeSelf);

            // the nick: the garage asks for one when the player has none; it is typed, Enter sends it
            var nickPanel = Garage.chooseNickPanel;
            // The panel is open because this player was prepared without a nick.
            Assert.True(nickPanel.gameObject.activeSelf);
            TestGame.Type("type Captain Nemo");
            Answered(() => TestGame.Type("key Return"));
            Assert.Equal("Captain Nemo", User.NickName);
            Assert.Equal("Captain Nemo", Held.NickName);
            Assert.False(nickPanel.gameObject.activeSelf);

            // repair: Play opens the repair panel of the broken ship instead of a fight; the damaged panel's button
            // mends it for gold
            Break(first);
            // Read again because Break reopened the garage, and the earlier panels belong to the
            // old scene.
            gui = Prop(Garage, "Gui");
            Click(Field(Prop(gui, "TopPanel"), "_playButton"));
            // Play with a broken ship does not queue for a fight.
            Assert.False(Share.Client.Rooms.AwaitingFight);
            Assert.True(Garage.repairShipPanel.gameObject.activeSelf);
            Answered(() => TestGame.Type("click _shipDamagedPanel/repairButton"));
            // Repaired now; one second covers the gap between the clocks as the client reckons
            // them.
            Assert.True(User.CurrentShip.RepairTime < DateTime.UtcNow + TimeSpan.FromSeconds(1)); // now, on the server's clock as the client sees it

            // premium: the top panel's premium button opens the premium panel; an offer's button buys it
            var premiumPanel = (Component)Prop(Garage, "buyPremiumPanel");
            Click(Field(Field(Prop(gui, "TopPanel"), "_premium"), "buyButton"));
            Assert.True(premiumPanel.gameObject.activeSelf);
            // The one-day offer, found by the entry's private _offer field.
            var offer = ((Array)Field(premiumPanel, "_entries")).Cast<Component>().First(entry => (PremiumOffer)Field(entry, "_offer") == PremiumOffer._1_Day);
            Answered(() => Click(offer));
            Assert.True(User.Premium);
            Assert.True(Held.PremiumEnd > DateTime.UtcNow);


            // the weapon type, as the battle's weapon icons set it (BattleTests): a ship of one weapon keeps it
            Assert.False(Share.Client.Garage.ChangeWeaponType(WeaponType.Laser));
            AssertSameUser();
        }

        [Fact]
        public void NotEnoughMoneyOpensThePanelsToPayInGoldAndChangesNothing()
        {
            OpenGarage();
            // No money is granted, so the next ship is out of reach.
            Prepare(money: false);
            var next = User.Ships.GetAvailableToBuyShips().First();
            var cost = ShipConfig.Get(next).BuyCost;
            var wallet = User.Wallet.ToString();
            Assert.False(User.Wallet.CanPay(cost));

            // the ship's panel offers the not-enough-money button; it opens the buy-for-gold panel, nothing is bought
            var panel = (Component)Prop(Garage, "upgradeShipPanel");
            OpenFromTree(next);
            var buying = Field(panel, "buyShipComponent");
            // The plain buy button is hidden when the wallet cannot pay.
            Assert.False(((Component)Field(buying, "buyButton")).gameObject.activeSelf);
            var goldPanel = Garage.buyForGoldPanel;
            Click(Field(buying, "cantBuyButton"));
            Assert.True(goldPanel.gameObject.activeSelf);
            Assert.Equal(Unity.Localization.LangUtils.Lang("Common.NotEnoughMoney"), ((TMPro.TextMeshPro)Field(goldPanel, "_lackLabel")).text);
            Assert.True(((GameObject)Field(goldPanel, "notEnoughMoneyButtonObj")).activeSelf); // no gold either

            // a slot without gold: the slot's panel opens the shop instead; nothing changes on the server's user
            var shop = (Component)Prop(Garage, "ShopPanel");
            // The server's wallet and slots before the clicks, to show that they do not change.
            var held = (Held.Wallet.ToString(), Held.Ships.ShipSlotsCount);
            Click(Field(Prop(Prop(Garage, "Gui"), "ShipsListPanel"), "_slot"));
            Click(Field(Garage.buySlotPanel, "_button"));
            Assert.True(shop.gameObject.activeSelf);
            PlayerLoop.RunFrame();
            Assert.Equal(wallet, User.Wallet.ToString());
            Assert.Null(User.Ships[next]);
            Assert.Equal(User.StartSlotsCount, User.Ships.ShipSlotsCount);
            Assert.Equal(held, (Held.Wallet.ToString(), Held.Ships.ShipSlotsCount));
            AssertSameUser();

            // with the gold, the panel's buy-for-gold changes the missing money and buys the ship
            var gold = User.Wallet.GoldToChangeForPrice(cost);
            Answered(() => Share.Client.Admin.ForceAddMoney(Currency.Gold, gold));
            OpenFromTree(next);
            Click(Field(buying, "cantBuyButton"));
            Assert.True(((GameObject)Field(goldPanel, "enoughMoneyButtonObj")).activeSelf);
            Answered(() => Click(Field(goldPanel, "enoughMoneyButtonObj")));
            Assert.NotNull(User.Ships[next]);
            Assert.Equal(0, User.Wallet[Currency.Gold]);
            Assert.False(goldPanel.gameObject.activeSelf);
            AssertSameUser();

            // the damaged panel's repair without gold opens the shop; the ship stays broken
            Break(User.CurrentShipId);
            // No gold is left after the purchase above, so repair opens the shop; Break reopened
            // the garage, so this is the new garage's damaged panel.
            TestGame.Type("click _shipDamagedPanel/repairButton");
            Assert.True(((Component)Prop(Garage, "ShopPanel")).gameObject.activeSelf);
            PlayerLoop.RunFrame();
            Assert.True(User.CurrentShip.IsBroken());
            Assert.True(Held.CurrentShip.IsBroken());
        }

        [Fact]
        public void TheGarageGivesTheDailyBonusAchievementPrizesAndTheBattleReward()
        {
            OpenGarage();
            Prepare(money: false, nick: "Captain Nemo");
            var rewardPanel = Garage.rewardPanel;

            // the daily bonus: the garage opens its panel; its button gives it and shows the reward
            var daily = (Component)Field(Garage, "_dailyBonusPanel");
            Assert.True(daily.gameObject.activeSelf);
            var money = User.Wallet[Currency.Money];
            Answered(() => Click(Field(daily, "_takeButton")));
            Assert.False(daily.gameObject.activeSelf);
            Assert.True(rewardPanel.gameObject.activeSelf);
            // One day is received, and no second bonus can be given now.
            Assert.Equal(1, User.DailyBonus.DaysReceived());
            Assert.True(User.Wallet[Currency.Money] > money);
            Assert.False(User.DailyBonus.CanGiveNow(false));
            AssertSameUser();
            Click(Field(rewardPanel, "_button"));
            Assert.False(rewardPanel.gameObject.activeSelf);

            // the achievements: finishing the tutorial has a prize; the top panel's button opens the achievements
            // window, where the prize's entry shows the button that takes it
            Assert.True(User.Achieves.IsPrizeAvailable(AchieveId.FinishTutorial));
            var before = User.Wallet.ToString();
            var achievements = (Component)Prop(Prop(Garage, "Gui"), "AchievesPanel");
            Click(Field(Prop(Prop(Garage, "Gui"), "TopPanel"), "_achievesButton"));
            Assert.True(achievements.gameObject.activeSelf);
            var take = ((System.Collections.IEnumerable)Field(achievements, "_entries")).Cast<Component>()
                .Select(e => (UIButton)Field(e, "_getRewardButton")).Where(b => b.gameObject.activeInHierarchy).ToArray();
            // Only the tutorial's prize is ready, so only one entry shows its take button.
            Assert.Single(take);
            Answered(() => Click(take[0]));
            Assert.False(User.Achieves.IsPrizeAvailable(AchieveId.FinishTutorial));
            Assert.NotEqual(before, User.Wallet.ToString());
            AssertSameUser();
            Assert.False(Held.Achieves.IsPrizeAvailable(AchieveId.FinishTutorial));
            Click(Field(achievements, "_closeButton"));
            Assert.False(achievements.gameObject.activeSelf);

            // the battle's reward, as the server's event brings it to the garage: shown, and given to the ship, whose
            // level bar on the panel moves on by the reward's exp
            var ship = User.CurrentShipId;
            var exp = User.CurrentShip.Exp;
            money = User.Wallet[Currency.Money];
            var progress = (TMPro.TextMeshPro)Field(Field(rewardPanel, "_level"), "_levelProgressValue");
            var shown = progress.text;
            var reward = new Reward(ship, 300, 100, 40, 20, 2, 1);
            ((TorriRex.Common.Net.IUserEvents)Share.Client.Garage).AfterBattleReward(reward);
            Assert.True(rewardPanel.gameObject.activeSelf);
            // The reward's 300 money and 40 exp go to the wallet and to the current ship.
            Assert.Equal(money + 300, User.Wallet[Currency.Money]);
            Assert.Equal(exp + 40, User.CurrentShip.Exp);
            // The level bar's text changes over later frames.
            TestGame.RunUntil(() => progress.text != shown);
            // Nothing is left unreceived, since the reward was given when it came.
            Assert.Null(Share.Client.Garage.GiveNonReceivedReward());
        }
    }
}
