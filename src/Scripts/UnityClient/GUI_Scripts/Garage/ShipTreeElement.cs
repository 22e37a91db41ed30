/*
 * Draws one ship's node in the ship tree for the current user. It sorts the ship into one of six
 * states: upgraded, bought, buyable, blocked by slots, blocked by money, or not available. It then
 * sets the background colour, level badge, buy label and icon to match. UpdateElement recomputes
 * the state on every call but redraws only when the state or the ship's level differs from the
 * cached values, so the parent panel can refresh every node cheaply. Clicking opens the upgrade
 * panel for this ship, and OnTooltip fills the tooltip owned by the tree panel, which all nodes
 * share.
 */
using System;
using System.Text;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TMPro;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage {
    /// <summary>
    /// With ExecuteInEditMode, Start, and so UpdateElement, also run in the editor, which reads
    /// Share.Client state outside play mode too.
    /// </summary>
    [ExecuteInEditMode]
    public class ShipTreeElement : MonoBehaviour {
        /// <summary>
        /// Must be set to a value other than ShipId.None, otherwise UpdateElement logs an error and
        /// draws nothing.
        /// </summary>
        [SerializeField] private ShipId type;

        [SerializeField] private UISprite _icon;

        [SerializeField] private GameObject levelIcon;
        [SerializeField] private TextMeshPro _levelValue;

        [SerializeField] private GameObject buyLabelRoot;

        [SerializeField] private UISprite imageBG;
        [SerializeField] private UnityEngine.Color upgradedShipBGColor;
        [SerializeField] private UnityEngine.Color boughtShipBGColor;
        [SerializeField] private UnityEngine.Color availableShipBGColor;
        [SerializeField] private UnityEngine.Color notAvailableShipBGColor;

        /// <summary>
        /// Passed to the tooltip, which uses it to choose the pointer and the set of anchor
        /// parameters.
        /// </summary>
        [SerializeField] private ShipTreePanel.TooltipObjs.TooltipSide tooltipSide;

        /// <summary>
        /// Reached through the garage scene rather than a serialized reference, because the tooltip
        /// shared by all nodes lives on that panel.
        /// </summary>
        private static ShipTreePanel ShipTreePanel {
            get { return Share.GarageScene.shipsTree; }
        }

        public ShipId shipId {
            get { return type; }
        }


        /// <summary>
        /// Availability drawn at the last redraw. It is null until the first UpdateElement, and
        /// that null forces the first redraw.
        /// </summary>
        private Availability? _availability;
        /// <summary>
        /// Level drawn at the last redraw, so a level-up alone still triggers a redraw. It stays 0
        /// while the ship is not owned.
        /// </summary>
        private int _lvl;


        /// <summary>
        /// Draws once, then wires the click to open the upgrade panel for this ship with ShipsTree
        /// as the opening source.
        /// </summary>
        private void Start() {
            UpdateElement();
            GetComponent<UIButton>().SetOnClickAction(
                () => Share.GarageScene.OpenUpgradeShipPanel(shipId, GarageSceneManager.OpeningSource.ShipsTree)
            );
        }

        /// <summary>
        /// true shows the shared tooltip anchored to this node's background sprite with freshly
        /// built text; false hides it.
        /// </summary>
        private void OnTooltip(bool state) {
            if(state) {
                string shipType, shipName, shipParams;
                GetTooltipText(out shipType, out shipName, out shipParams);
                ShipTreePanel.tooltip.Enable(imageBG, shipType, shipName, shipParams, tooltipSide);
            } else {
                ShipTreePanel.tooltip.Disable();
            }
        }

        /// <summary>
        /// Only Bought and Upgraded count as owned. Available, NotEnoughSlots and NotEnoughMoney
        /// show the buy label.
        /// </summary>
        private enum Availability {
            Upgraded, Bought, Available, NotEnoughSlots, NotEnoughMoney, NotAvailable
        }


        /// <summary>
        /// An owned ship is split by level: with a max required level of 5, level 5 gives Upgraded
        /// and level 4 gives Bought. For an unowned ship CheckBuy runs first with the last argument
        /// false. If that fails, it runs again with only the last argument changed to true. Ok on
        /// the second run means slots alone blocked the purchase, NoMoney means money did, and
        /// anything else means NotAvailable.
        /// </summary>
        private Availability GetAvailability() {
            User user = Share.Client.User;
            if(user.Ships[shipId] != null) {
                return user.Ships.Level(shipId) >= ShipConfig.GetMaxRequiredLevel(shipId)
                    ? Availability.Upgraded
                    : Availability.Bought;
            } else {
                OperationResult checkBuyResult = user.Ships.CheckBuy(shipId, user.Wallet, false, false);
                if(checkBuyResult == OperationResult.Ok) {
                    return Availability.Available;
                } else {
                    OperationResult checkWithOutSlotsCheck = user.Ships.CheckBuy(shipId, user.Wallet, false, true);
                    if(checkWithOutSlotsCheck == OperationResult.Ok) {
                        return Availability.NotEnoughSlots;
                    } else if(checkWithOutSlotsCheck == OperationResult.NoMoney) {
                        return Availability.NotEnoughMoney;
                    } else {
                        return Availability.NotAvailable;
                    }
                }
            }
        }

        /// <summary>
        /// Turns the background on before colouring it. NotEnoughSlots shares the not-available
        /// colour.
        /// </summary>
        private void SetBg(Availability availability) {
            GUIUtils.SetActive(true, imageBG);
            switch(availability) {
                case Availability.Upgraded:
                    imageBG.color = upgradedShipBGColor;
                    break;
                case Availability.Bought:
                    imageBG.color = boughtShipBGColor;
                    break;
                case Availability.Available:
                    imageBG.color = availableShipBGColor;
                    break;
                case Availability.NotEnoughSlots:
                case Availability.NotAvailable:
                    imageBG.color = notAvailableShipBGColor;
                    break;
            }
        }

        /// <summary>
        /// Shows the level badge only for owned ships and stores the drawn level in _lvl for the
        /// change check in UpdateElement.
        /// </summary>
        private void SetLevel(bool isBought) {
            GUIUtils.SetActive(isBought, levelIcon, _levelValue.gameObject);
            if(isBought) {
                int level = Share.Client.User.Ships.Level(shipId);
                _levelValue.text = level.ToString();
                _lvl = level;
            }
        }

        /// <summary>
        /// The sprite name comes from the ship id. When a GrayOrColor component is present, it
        /// receives the owned flag through SetColored.
        /// </summary>
        private void SetIcon(bool isBought) {
            GUIUtils.SetActive(true, _icon);
            _icon.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(type);
            GrayOrColor grayColor = _icon.GetComponent<GrayOrColor>();
            if((bool)grayColor) {
                grayColor.SetColored(isBought);
            }
        }


        /// <summary>
        /// Uses the owned ship's values when the user has it, otherwise the base config values.
        /// Either way the result is truncated to int by the cast.
        /// </summary>
        private int ShipParameterValue(ShipParameterType paramType) {
            Ship ship = Share.Client.User.Ships[shipId];
            return ship != null 
                ? (int)ArenaUtils.GetParameterValue(ship, paramType) 
                : (int)ArenaUtils.GetParameterValue(ShipConfig.Get(shipId), paramType);
        }

        /// <summary>
        /// Builds one tooltip line, for example label text Armor and value 120 give "Armor: 120".
        /// </summary>
        private static string ValueStr(LabelType label, string value) {
            return string.Format("{0}: {1}", ShipParamLabelUtils.GetLabelText(label), value);
        }

        /// <summary>
        /// Writes one line per weapon type the ship's config can mount, then armor, energy and
        /// speed. The last line uses Append rather than AppendLine, so the text has no trailing
        /// newline.
        /// </summary>
        private void GetTooltipText(out string shipType, out string shipName, out string shipParams) {
            int armor = ShipParameterValue(ShipParameterType.Armor);
            int energy = ShipParameterValue(ShipParameterType.Energy);
            int speed = ShipParameterValue(ShipParameterType.Speed);
            shipName = ArenaUtils.DefaultName(ShipConfig.Get(shipId));
            shipType = ArenaUtils.GetShipTypeText(shipId);

            StringBuilder sb = new StringBuilder();

            foreach(WeaponType weaponType in ShipConfig.Get(shipId).SettableWeapons.GetSettableWeaponTypes()) {
                ShipParameterType shipParamParam = weaponType.ToShipParameterType();
                int shipParamValue = ShipParameterValue(shipParamParam);
                LabelType label = shipParamParam.ShipParameter2Label();
                sb.AppendLine(ValueStr(label, shipParamValue.ToString()));
            }

            sb.AppendLine(ValueStr(LabelType.Armor, armor.ToString()));
            sb.AppendLine(ValueStr(LabelType.Energy, energy.ToString()));
            sb.Append(ValueStr(LabelType.Speed, speed.ToString()));

            shipParams = sb.ToString();
        }

        
        
        /// <summary>
        /// Called by ShipTreePanel.UpdatePanel on every open. Widgets are touched only when
        /// availability or level changed since the last redraw.
        /// </summary>
        public void UpdateElement() {
            if(type == ShipId.None) {
                Debug.LogError("ship Type not set for " + name);
                return;
            }

            Availability availability = GetAvailability();
            // The level is read again here rather than taken from SetLevel, so a changed level is
            // caught even while availability stays Bought.
            bool needToUpdate = !_availability.HasValue || (availability != _availability.Value) || _lvl != Share.Client.User.Ships.Level(shipId);
            if(needToUpdate) {
                bool isBought = availability == Availability.Bought || availability == Availability.Upgraded;
                SetBg(availability);
                SetLevel(isBought);

                // NotAvailable is the only unowned state that hides the buy label.
                bool showBuyLabel = (availability == Availability.Available 
                                     || availability == Availability.NotEnoughSlots
                                     || availability == Availability.NotEnoughMoney);
                GUIUtils.SetActive(showBuyLabel, buyLabelRoot);

                SetIcon(isBought);

                // The enclosing UIPanel is refreshed so the changed widgets are redrawn.
                GetComponentInParent<UIPanel>().Refresh();

                // Stored only after drawing, so the next call compares against what is actually
                // shown.
                _availability = availability;
            }
        }
    }
}
