// Stand-in for the garage's Unity scene (MobileGarageScene): its manager, and what the game's panels look up that
// blank placeholders lack, given as the saved scene holds it before anything wakes. Nothing here is art.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class Player
    {
        const string Garage = "UnityClient.GUI_Scripts.Garage.";

        // The camera orbits the ship (TBOrbit). The scene's inspector values: the mobile top panel and ship list, one
        // window for the slot, one for selling and one ship panel that the manager and its GUI share, the lists' elements (ships, the
        // ships tree's: one for each ship of the config, named after it, with its type; the ship summary's parameters and
        // abilities (these at their places), the upgrade panel's parameter places, the premium panel's offers and their
        // places, the mobile achievements window's entries, one for each achievement).
        static void BuildGarageScene(GameObject root, GameObject camera)
        {
            camera.AddComponent<TBOrbit>();
            var garage = Add(root, "UnityClient.Managers.GarageSceneManager");
            var gui = Place(garage, "_gui", "UnityClient.Managers.GarageSceneGui");
            DeveloperButtons(gui);
            Place(gui, "_topPanel", Garage + "MobileTopGaragePanel");
            Inspector.Set(garage, "_buySlotPanel", Place(gui, "_buySlotPanel", "UnityClient.GUI_Scripts.BuySlotPanel"));
            Inspector.Set(garage, "_sellShipPanel", Place(gui, "_sellShipPanel", "UnityClient.GUI_Scripts.SellShipPanel"));
            var list = Place(gui, "_shipsListPanel", Garage + "MobileShipsListPanel");
            Inspector.Set(list, "_ships", Parts(list.gameObject, Garage + "MobileShipElement", ShipConfig.MaxCount));
            var tree = Place(garage, "_shipsTree", Garage + "ShipTreePanel");
            var treeShips = ShipConfig.GetValues().Select(ship => ship.Id).ToArray();
            var treeElements = Parts(tree.gameObject, Garage + "ShipTreeElement", treeShips.Length);
            for (int i = 0; i < treeShips.Length; i++)
            {
                var element = (Component)treeElements.GetValue(i);
                element.name = treeShips[i].ToString();
                Inspector.Set(element, "type", treeShips[i]);
            }
            Inspector.Set(tree, "ships", treeElements);
            var summary = Place(gui, "_shipSummaryPanel", Garage + "ShipSummaryPanel");
            Inspector.Set(summary, "_shipParams", Parts(summary.gameObject, Garage + "ShipDescriptionParameter", 5));
            Inspector.Set(summary, "_shipAbils", Parts(summary.gameObject, Garage + "GarageAbilityIcon", 5));
            foreach (var (icon, place) in ((Component[])Inspector.Get(summary, "_shipAbils")).Zip((Vector3[])Inspector.Get(summary, "_abilPositions")))
                icon.transform.localPosition = place;
            var upgrade = Place(garage, "_upgradeShipPanel", "UnityClient.GUI_Scripts.UpgradeShip.UpgradeShipPanel2");
            Inspector.Set(gui, "_shipPanel", upgrade);
            Inspector.Set(upgrade, "_shipParamsPlaces", Enumerable.Range(0, 5).Select(i => Child(upgrade.gameObject, "place" + i).transform).ToArray());
            var premium = Place(garage, "_buyPremiumPanel", Garage + "BuyPremiumPanel");
            var offers = Enum.GetValues(typeof(PremiumOffer)).Cast<PremiumOffer>().Where(offer => offer != PremiumOffer.Unknown).ToArray();
            Inspector.Set(premium, "_entryTypes", offers);
            Inspector.Set(premium, "_places", offers.Select(offer => Child(premium.gameObject, "place" + offer).transform).ToArray());
            var achieves = Place(gui, "_achievesPanel", "UnityClient.GUI_Scripts.Achievements.AchievesPanel");
            var entries = (IList)Activator.CreateInstance(achieves.GetType().GetField("_entries", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
            foreach (var entry in Parts(achieves.gameObject, "UnityClient.GUI_Scripts.Achievements.AchieveEntry", AchieveConfig.Count(AchieveGroup.All)))
                entries.Add(entry);
            Inspector.Set(achieves, "_entries", entries);
        }

        // A child named after the owner's serialized field, carrying the component that the field holds.
        static Component Place(Component owner, string field, string typeName)
        {
            var part = Add(Child(owner.gameObject, field), typeName);
            Inspector.Set(owner, field, part);
            return part;
        }

        // The test build's panel of developer buttons (GarageSceneGui shows it in a test build): add money, add exp, reset
        // the user, restart the tutorial, each a click component on a collider.
        static void DeveloperButtons(Component gui)
        {
            var panel = Child(gui.gameObject, "_testButtonsPanel");
            Inspector.Set(gui, "_testButtonsPanel", panel);
            foreach (var button in new[] { "UnityClient.test.DevelopAddMoney", "UnityClient.test.DevelopAddExp", "UnityClient.test.ResetUser", "UnityClient.GUI_Scripts.RestartTutorialButton" })
                Add(Child(panel, button.Substring(button.LastIndexOf('.') + 1)), button).gameObject.AddComponent<BoxCollider>();
        }

        // The windows that the garage opens on demand, fields of the manager and of its GUI, closed; with them two
        // obsolete panels that nothing opens (ShipsPanel, PlayerParametersPanel).
        static readonly string[] GarageWindows =
        {
            "_scenarioAvatar", "_shipsTree", "_upgradeShipPanel", "_abilityBuyPanel", "_buyForGoldPanel", "_shopPanel",
            "_buyPremiumPanel", "_notEnoughMoneyPanel", "_repairShipPanel", "_chooseNickPanel", "_achievementsPanel",
            "_dailyBonusPanel", "_awaitingGamePanel", "_rewardPanel", "shipsPanel", "_playerParametersPanel",
        };
        static readonly string[] GarageGuiWindows =
        {
            "_settingsPanel", "_buySlotPanel", "_sellShipPanel", "_shipDamagedPanel", "_backlighter", "_focusPanel",
            "_achievesPanel", "_messagePanel", "_exitPanel",
        };

        // The garage's windows that open on demand, closed as the saved scene has them; the upgrade panel's sell button
        // with its ActionButton; the buttons whose saved OnClick calls their panel: the sell panel's (SellButtonPressed),
        // the premium offers' template's (the offer's HandleOnClick), the damaged ship panel's (BuyRepair; its label in
        // it), the buy-for-gold panel's (BuyForGold); the reward panel's premium part set as the premium one; the
        // abilities trees' icons made from the icon prefab (an asset, as Resources gives it); the settings' sound and
        // music sliders, each under its root (named after its field), their saved onChange calling the panel's
        // SetSoundValue / SetMusicValue; the chat's action window's button, which its other buttons are made from, with
        // its sprite and its label.
        static void CompleteGarageScene(GameObject root)
        {
            var garage = root.GetComponent(Game.GetType("UnityClient.Managers.GarageSceneManager", true));
            if (garage == null) return;
            var gui = Inspector.Get(garage, "_gui");
            Close(garage, GarageWindows);
            Close(gui, GarageGuiWindows);
            Close(Inspector.Get(gui, "_shipSummaryPanel"), "_tooltip");
            var sell = (GameObject)Inspector.Get(Inspector.Get(Inspector.Get(garage, "_upgradeShipPanel"), "buyShipComponent"), "sellButton");
            sell.AddComponent(Game.GetType("UnityClient.GUI_Scripts.ActionButton", true));
            var sellPanel = (Component)Inspector.Get(garage, "_sellShipPanel");
            Child(sellPanel.gameObject, "sellButton").AddComponent<UIButton>().onClick.Add(new EventDelegate(() => sellPanel.SendMessage("SellButtonPressed")));
            var offer = ((Component)Inspector.Get(Inspector.Get(garage, "_buyPremiumPanel"), "_template")).gameObject;
            offer.AddComponent<UIButton>();
            offer.AddComponent<SavedOnClick>().Set(offer.GetComponent(Game.GetType(Garage + "BuyPremiumComponent", true)), "HandleOnClick");
            var damaged = (Component)Inspector.Get(gui, "_shipDamagedPanel");
            var repair = Child(damaged.gameObject, "repairButton");
            ((Component)Inspector.Get(damaged, "_buttonLabel")).transform.SetParent(repair.transform, false);
            repair.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => damaged.SendMessage("BuyRepair")));
            var goldPanel = (Component)Inspector.Get(garage, "_buyForGoldPanel");
            ((GameObject)Inspector.Get(goldPanel, "enoughMoneyButtonObj")).AddComponent<UIButton>().onClick.Add(new EventDelegate(() => goldPanel.SendMessage("BuyForGold")));
            Inspector.Set(Inspector.Get(Inspector.Get(garage, "_rewardPanel"), "_premiumAccountReward"), "_isPremium", true);
            var icon = Prefab("AbilityTreeElement", "UnityClient.GUI_Scripts.UpgradeShip.AbilityTreeElement").gameObject;
            CompleteParts(icon);
            foreach (var tree in root.GetComponentsInChildren(Game.GetType("UnityClient.GUI_Scripts.UpgradeShip.AbilitiesTreePanel", true), true))
                Inspector.Set(tree, "abilityIconPrefab", icon);
            var settings = (Component)Inspector.Get(gui, "_settingsPanel");
            foreach (var (field, setter) in new[] { ("soundSlider", "SetSoundValue"), ("musicSlider", "SetMusicValue") })
            {
                var place = (Transform)Inspector.Get(Inspector.Get(settings, field), "_root");
                place.name = field;
                var slider = (UISlider)Inspector.Get(Inspector.Get(settings, field), "slider");
                slider.transform.SetParent(place, false);
                slider.onChange.Add(new EventDelegate(() => settings.SendMessage(setter)));
            }
            foreach (var window in root.GetComponentsInChildren(Game.GetType("UnityClient.GUI_Scripts.Chat.ChatActionWin", true), true))
            {
                var line = ((Component)Inspector.Get(window, "OneLine")).gameObject;
                line.AddComponent<UISprite>();
                Child(line, "Label").AddComponent<UILabel>();
            }
        }

        // A saved OnClick of the button beside it (NGUI's event of a target and its method): a copy of the object, as
        // Instantiate maps the target to the copy's, calls its own.
        sealed class SavedOnClick : MonoBehaviour
        {
            [SerializeField] Component _target;
            [SerializeField] string _method;

            public void Set(Component target, string method)
            {
                _target = target;
                _method = method;
            }

            void Awake() => GetComponent<UIButton>().onClick.Add(new EventDelegate(() => _target.SendMessage(_method)));
        }
    }
}
