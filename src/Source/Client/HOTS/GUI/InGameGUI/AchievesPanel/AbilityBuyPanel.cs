/*
 * Shows the buy or upgrade state of one ability level for one ship and performs the purchase.
 * SetAndOpen is always called first: it stores _shipId and AbilityId, then fills the icon, star
 * price, restriction text, the two buy buttons and the descriptions from the ship config and the
 * user's ship. Pressing buyButton runs OnBuyAbility, which calls HandleBuyAbility with buyForGold
 * false, hides the panel and raises onBuyAbility. BuyForGold hands the same HandleBuyAbility to
 * the gold purchase panel as its confirm action. While the panel is enabled, the top panel's
 * non-shop buttons are turned off.
 */
using System;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient;
using UnityEngine;
using UnityClient.Utility;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.InGameGUI;

namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// панель частного улучшения способности
    /// </summary>
    public class AbilityBuyPanel : MonoBehaviour
    {
        [SerializeField]
        private UISprite icon;
        [SerializeField]
        private TMPro.TextMeshPro _abilityNameLabel;
        [SerializeField]
        private TMPro.TextMeshPro _passiveAbilityLabel;
        [SerializeField]
        private TMPro.TextMeshPro _techDescriptionLabel;
        [SerializeField]
        private TMPro.TextMeshPro _artDescriptionLabel;
        [SerializeField]
        private ActionButton buyButton;
        [SerializeField]
        private TMPro.TextMeshPro _buyButtonLabel;
        [SerializeField]
        private GameObject buyUnavailableButton;
        [SerializeField]
        private TMPro.TextMeshPro _buyUnavailableButtonLabel;
        [SerializeField]
        private TMPro.TextMeshPro _priceLabel;
        [SerializeField]
        private TMPro.TextMeshPro _restrictionsLabel;
        [SerializeField]
        private GameObject currencyIcon;
        [SerializeField]
        private TMPro.TextMeshPro _abilityMaxedLabel;
        [SerializeField]
        private UIButton _closeButton;
        [SerializeField]
        private Color _improvingParamsTextColor;
        /// <summary>
        /// Set only by SetAndOpen and read by both buy paths, so a purchase before the first
        /// SetAndOpen uses the default ship id.
        /// </summary>
        ShipId _shipId;
        public AbilityId AbilityId { get; private set; }

        /// <summary>
        /// Raised from OnEnable each time the panel becomes active.
        /// </summary>
        public System.Action onEnable;
        /// <summary>
        /// Raised only on the buyButton path, after the panel is hidden; the gold path in
        /// BuyForGold never raises it.
        /// </summary>
        public System.Action onBuyAbility;

        void Awake()
        {
            buyButton.SetButton(OnBuyAbility);
        }

        void OnEnable()
        {
            // Paired with OnDisable, which turns the same buttons back on.
            Share.GarageScene.Gui.TopPanel.SetNonShopButtonsState(false);
            if (onEnable != null)
                onEnable();
        }

        void OnDisable()
        {
            Share.GarageScene.Gui.TopPanel.SetNonShopButtonsState(true);
        }

        void HandleBuyAbility(bool buyForGold)
        {
            // Nothing happens unless the model allows the upgrade, but OnBuyAbility still hides
            // the panel and raises onBuyAbility afterwards.
            if (Share.Client.User.Ships[_shipId].Abilities.CheckUpgrade(AbilityId) == OperationResult.Ok)
            {
                Share.Client.Garage.UpgradeAbility(_shipId, AbilityId, buyForGold, true);
                // Only active abilities get a hot key; the ship's default key for this ability id
                // is sent along with the upgrade.
                if (AbilityConfig.Get(AbilityId).Active)
                    Share.Client.Garage.SetHotKey(_shipId, (int)AbilityId, (short)HotKeyUtils.GetDefaultHotKey(_shipId, (int)AbilityId));

                // Both the garage GUI and the ship upgrade panel are refreshed so they show the
                // new ability level.
                Share.GarageScene.UpdateGUI();
                Share.GarageScene.upgradeShipPanel.UpdatePanel();
            }
        }

        void OnBuyAbility()
        {
            HandleBuyAbility(false);
            gameObject.SetActive(false);
            if (onBuyAbility != null)
                onBuyAbility();
        }

        public void BuyForGold()
        {
            var price = Share.Client.User.Ships[_shipId].Abilities.Cost(AbilityId);
            // A null cost means there is nothing to buy, so the gold panel is not opened; its
            // cancel action only hides this panel.
            if (price != null)
                Share.GarageScene.buyForGoldPanel.Activate(price.Value, HandleBuyAbility, () => gameObject.SetActive(false));
        }

        public void SetAndOpen(ShipId shipId, AbilityId abilityId, int lvl)
        {
            // Activating first runs OnEnable, and so onEnable, before _shipId and AbilityId below
            // are updated.
            GUIUtils.SetActive(true, this);

            _shipId = shipId;
            AbilityId = abilityId;

            icon.spriteName = UnityConfigs.SpriteNames.GetAbilitySpriteName(abilityId);

            var ship = Share.Client.User.Ships[shipId];
            var abilities = ShipConfig.Get(shipId).Abilities;
            // The cost comes from the ship config for the requested level, not from the user's
            // ship, so it is known even when the user has no such ship.
            var cost = abilities.Cost(abilityId, lvl);

            // With no cost, both buy buttons and the price are hidden and the method returns
            // early, so the name, descriptions and restriction label keep what the previous call
            // left there.
            if (cost == null)
            {
                this.LogError("was not found cost for upgrade ability {0}, lvl {1} on ship {2}", abilityId, lvl, shipId);
                GUIUtils.SetActive(false, buyUnavailableButton, currencyIcon);
                GUIUtils.SetActive(false, buyButton, _priceLabel);
                return;
            }

            // Example: ship ability level 2 with lvl 2 gives true, and level 1 with lvl 2 gives
            // false; with no ship it is always false.
            bool alreadyHas = ship != null && !(ship.Abilities.Level(abilityId) < lvl); // Если уже есть у корабля
            if (alreadyHas)
            {
                GUIUtils.SetActive(false, currencyIcon, _priceLabel.gameObject);
            }
            else
            {
                GUIUtils.SetActive(true, currencyIcon, _priceLabel.gameObject);
                // Only the Stars amount of the cost is shown as the price.
                _priceLabel.text = LangUtils.Lang("Entries.Price2", cost.Value[Currency.Stars].ToString());
            }

            // ---- restrictions -----
            bool needLabel;
            {
                if (ship == null || alreadyHas)
                {
                    needLabel = false;
                }
                else if (ship.Abilities.Level(abilityId) == lvl - 1 && ship.Abilities.CheckUpgrade(abilityId) == OperationResult.Ok)
                {
                    // The requested level is exactly the next one and the model allows the
                    // upgrade, so there is nothing to warn about.
                    needLabel = false;
                }
                else
                {
                    int reqShipLevel;
                    AbilityId reqAbility;
                    // The requirement is read for lvl - 1, the level the ability must have before
                    // this one can be bought.
                    abilities.GetRequirement(abilityId, lvl - 1, out reqAbility, out reqShipLevel);

                    string restrictionsMsg = string.Empty;
                    // Example: ability level 0 while lvl is 3 adds the missing previous level
                    // message.
                    if (ship.Abilities.Level(abilityId) != (lvl - 1))
                        restrictionsMsg += LangUtils.Lang("ShipParametersCommon.RestrictionAbility2") + "\n";
                    // Example: ship level 3 with reqShipLevel 5 adds the ship level message with
                    // 5.
                    if (ship.GetLevel() < reqShipLevel)
                        restrictionsMsg += LangUtils.Lang("ShipParametersCommon.RestrictionShip", reqShipLevel);

                    // CheckUpgrade can refuse even when neither message applies; in that case no
                    // label is shown, but needLabel stays false.
                    if (string.IsNullOrEmpty(restrictionsMsg))
                    {
                        needLabel = false;
                    }
                    else
                    {
                        needLabel = true;
                        _restrictionsLabel.text = restrictionsMsg;
                    }
                }

                GUIUtils.SetActive(needLabel, _restrictionsLabel);
            }
            
            // ---- визуализация возможности покупки ----
            if (ship == null || alreadyHas)
            {
                // Nothing can be bought when the user has no such ship or already has this level.
                GUIUtils.SetActive(false, buyUnavailableButton, buyButton.gameObject);
            }
            else if (ship.Abilities.Level(abilityId) == lvl - 1 && !needLabel)
            {

                // Only the next level with no restriction text reaches here; the wallet decides
                // whether the active or the inactive button is shown.
                var needCost = Share.Client.User.Wallet.CanPay(cost.Value);
				GUIUtils.SetActive(needCost, buyButton);
				GUIUtils.SetActive(!needCost, buyUnavailableButton);

            }
            else
            {
                // Reached when the ability is not at the level just below lvl, or a restriction
                // label is shown.
                GUIUtils.SetActive(false, buyUnavailableButton, buyButton.gameObject);
            }


            {
                // Maxed is judged from the ship's current ability level, not from lvl, so the
                // label can appear while an earlier level is being viewed.
                bool abilityIsMaxed = ship != null && (abilities.MaxAbilityLvl(abilityId) <= ship.Abilities.Level(abilityId));
                GUIUtils.SetActive(abilityIsMaxed, _abilityMaxedLabel);

                var ability = AbilityConfig.Get(abilityId);

                // Formats the name, then the localized short level word and lvl in parentheses.
                _abilityNameLabel.text = string.Format("{0} ({1} {2})", ability.Name(), LangUtils.Lang("Entries.LvlShort"), lvl);

                GUIUtils.SetActive(!ability.Active, _passiveAbilityLabel);


                // Текст кнопки покупки/улучшения
                string buttonLabel = lvl == 1
                    ? LangUtils.Lang("Entries.BuyButtonText")
                    : LangUtils.Lang("Entries.UpgradeButtonText");

                // Both buttons share one text: buy for level 1, upgrade for any higher level.
                _buyButtonLabel.text = buttonLabel;
                _buyUnavailableButtonLabel.text = buttonLabel;

                _techDescriptionLabel.text = ability.TechDesc(lvl, shipId, true);
                _artDescriptionLabel.text = ability.Desc(lvl, shipId);

                // Refreshes the NGUI panel this component sits on, so the widgets changed above
                // are redrawn.
                GetComponent<UIPanel>().Refresh();
            }
        }

        /// <summary>
        /// Устанавливает хоткей для способности
        /// </summary>
        public static bool SetAbilityHotKey(ShipId shipId, AbilityId abilityId)
        {
            // Returns false without touching the ship when the ability is passive.
            if (!abilityId.IsActive())
                return false; // only active ability need hotkeys

            var ship = Share.Client.User.Ships[shipId];

            // Zero marks that no free key was found.
            KeyCode freeKey = 0;
            // Keys are tried in the order of the default list, and the first one the ship does not
            // use yet is taken.
            foreach (var key in WeaponAbilityPanelManager.defaultAbilityKeys)
            {
                if (!ship.Abilities.HotKeyUsed((short)key))
                {
                    freeKey = key;
                    break;
                }
            }

            if (freeKey != 0)
            {
                // The key is saved on the ship's ability model here, not through the garage call
                // that HandleBuyAbility uses.
                ship.Abilities.SaveHotKey(abilityId, (short)freeKey);
                return true;
            }
            else
            {
                // Every default key is already taken, so nothing is saved and false is returned.
                Debug.LogErrorFormat("all default hot keys used for user {0}, for ship {1}", Share.Client.User, shipId);
            }

            return false;
        }

        public void DisableCloseButton()
        {
            // Unity's object check skips this when the field is not assigned in the inspector.
            if (_closeButton)
                _closeButton.isEnabled = false;
        }
    }
}
