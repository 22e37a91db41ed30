/*
 * Drives the garage panel for one ship. Set(shipId) builds the parameter rows the first time it
 * runs. It then gives the rows weapon, armor, energy and speed types taken from the ship template.
 * Finally UpdatePanel redraws the icon, labels, buy/sell controls, rows, ability tree and debug
 * labels. GetShip decides the mode: when it returns null the nested BuyShipComponent shows price,
 * restrictions or a buy-for-gold button, and otherwise it shows a sell button. shipId is the
 * shared state that GetShip, GetTemplate and both nested components read. UpdatePanel loops over
 * _shipParameters, which exists only after Init, so Set has to come first. Tooltips on upgrade
 * buttons explain why an upgrade is blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.GUI_Scripts.Tooltip;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
    internal class UpgradeShipPanel2 : ShipPanelBase
	{
		public Color upgradeAvailableButtonColor
		{
			get
			{
				return _upgradeAvailableButtonColor;
			}
		}

		public Color upgradeUnavailableButtonColor
		{
			get
			{
				return _upgradeUnavailableButtonColor;
			}
		}

		/// <summary>
		/// Written only by Set, together with the base ShipId. Everything in this panel that needs
		/// the current ship resolves it through this value.
		/// </summary>
		public ShipId shipId { get; private set; }
		
		[SerializeField]
		private float _shipIconSize = 1f;

		[SerializeField]
		private Color _upgradeAvailableButtonColor = Color.white;

		[SerializeField]
		private Color _upgradeUnavailableButtonColor = Color.gray;

		[SerializeField]
		private UISprite _icon;
		[SerializeField]
		private TMPro.TextMeshPro _shipName;
		[SerializeField]
		private TMPro.TextMeshPro _shipType;
		
		[SerializeField]
		private GameObject levelObj;
		[SerializeField]
		private LevelLabelController levelController;

		[SerializeField]
		private UpgradeShipParameter _shipParamTemplate;
		[SerializeField]
		private Transform _shipParamsRoot;
		/// <summary>
		/// Init hands these places to GUIUtils.InitObjs to build _shipParameters. SetParameters
		/// then fills the resulting rows by index, starting at 0.
		/// </summary>
		[SerializeField]
		private Transform[] _shipParamsPlaces;
		[SerializeField]
		private TooltipController shipParamsTooltip;
		/// <summary>
		/// Passed to SetTooltip as the offset from the hovered button's sprite.
		/// </summary>
		[SerializeField]
		private Vector2 shipParamsTooltipOffset = new Vector2(0, 110);

		[SerializeField]
		private BuyShipComponent buyShipComponent;

		[SerializeField]
		private TMPro.TextMeshPro _nextShipsLabel;
		
		[SerializeField]
		private AbilitiesTreePanel abilitiesPanel;

		[SerializeField]
		private DebugComponent debugComponent;

		/// <summary>
		/// Makes Preset wire BuyShipComponent to this panel only once, however many times
		/// UpdatePanel runs.
		/// </summary>
		private bool set = false;
		private UpgradeShipParameter[] _shipParameters;
		/// <summary>
		/// Lets both Set and GetUpgradeShipParameter build the rows lazily on first use.
		/// </summary>
		private bool _isInited = false;

		#region ConfigElements

		private const string SHIP_AVAILABLE_CONFIG_ELEMENT = "ShipAvailable";
		private const string SHIPS_AVAILABLE_CONFIG_ELEMENT = "ShipsAvailable";

		private const string NEW_SLOT_REQUIRED_CONFIG_ELEMENT = "NewSlotRequired";

		public const int maxCountWeapons = 2;

		private const string WallPostImageUrl = "http://socnet.example/mobile/socnet/wallpost.jpg";

		#endregion

		#region life cycle

		private void Awake()
		{
			// The debug component gets its parent reference here, before any Set. Passing null to
			// ActivateTooltip starts the panel with the tooltip hidden.
			debugComponent.Init(this);
			ActivateTooltip(null);
		}

		protected override void OnEnable()
		{
			// Refreshes the NGUI panel before the base OnEnable runs, so widgets changed while the
			// panel was disabled get redrawn.
			GetComponent<UIPanel>().Refresh();
            base.OnEnable();
		}

		#endregion

		#region Init and preset
		
		private void Init()
		{
			_shipParameters = GUIUtils.InitObjs(_shipParamTemplate, _shipParamsRoot, _shipParamsPlaces);
			_isInited = true;
		}

		private void Preset()
		{
			//Если панели преварительно не пресетились
			if (!set)
			{
				buyShipComponent.SetUpgradeShipPanel(this);
				set = true;
			}
		}

        #endregion

		#region Buy/Upgrade

		/// <summary>
		/// Bound to the buy button. It closes the panel only when a purchase was actually
		/// requested; when no slot is free, the slot panel opens and this one stays.
		/// </summary>
		private void BuyThisShip()
		{
			if (BuyThisShip(false))
				Close();
		}

	    /// <summary>
	    /// Returns true once BuyNewShip has been called, which needs at least one free ship slot.
	    /// buyForGold comes from the not-enough-money button.
	    /// </summary>
	    private bool BuyThisShip(bool buyForGold)
	    {
	        if (Share.Client.User.Ships.CountAvailableShipSlots() > 0)
	        {
				Share.Client.Garage.BuyNewShip(shipId, buyForGold, true);

				// Redraws this panel and the garage ship so that both reflect the purchase.
				UpdatePanel();
				Share.GarageScene.UpdateShip();

				// The wall post is made only when the WallPost toggle is checked and Share.Socnet
				// exists and reports Ready.
				if (buyShipComponent.WallPost.value && Share.Socnet!=null && Share.Socnet.Ready)
	             {
	                 Share.Socnet.DoPostWall(GUIUtils.GetRandomTextOfPrefix("Entries.BuyShipWallPost"),null,WallPostImageUrl);
	             }

				return true;
	        }
	        // With no free slot, the slot purchase panel opens instead. Returning false keeps
	        // callers from closing this panel.
	        var panel = Share.GarageScene.buySlotPanel;
	        NGUITools.SetActive(panel.gameObject,true);
	        Share.GarageScene.UpdateGUI();
		    return false;
	    }

		#endregion

		#region Labels and Views
		
		private void UpdateShipPicture()
		{
		    GUIUtils.SetActive(true,_icon);
			// The sprite is picked by ship id, then resized by _shipIconSize.
			_icon.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(shipId);
            GUIUtils.SetSpriteSize(ref _icon, _shipIconSize);
		}

		private void UpdateLevelLabel(bool animate)
		{
			// The level indicator appears only for a ship the user owns; for an unowned ship it is
			// hidden.
			var ship = GetShip();
			if (ship!=null)
			{
				NGUITools.SetActive(levelObj, true);
				levelController.SetLevelProgress(shipId, 0, 0);
			}
			else
			{
				NGUITools.SetActive(levelObj, false);
			}
		}

		private void UpdateLabels(bool animate)
		{
            //имя и тип корабля
			_shipName.text = ShipConfig.Get(shipId).DefaultName();
            _shipType.text = ArenaUtils.GetShipTypeText(shipId);

            //индикатор уровня
            //последовательность обновления имеет значение! иначе подрезка текста обрабатывается неверно
            UpdateLevelLabel(animate);

			//кнопка покупки корабля
            UpdateBuyShipPanel();

		    // UpdateLabels always hides this label.
		    GUIUtils.SetActive(false, _nextShipsLabel);

		}

		/// <summary>
		/// Rows are filled in fixed order: each settable weapon type, then Armor, Energy and Speed,
		/// and any rows left over are hidden. Example: two settable weapons and six rows give rows
		/// 0–1 weapons, 2 Armor, 3 Energy, 4 Speed, with row 5 hidden. SetParameterType reactivates
		/// each row it touches, so rows hidden for an earlier ship come back.
		/// </summary>
		private void SetParameters()
		{
            var settableWeaponTypes = GetTemplate().SettableWeapons;
		    var idx = 0;
            foreach (var weaponType in settableWeaponTypes.GetSettableWeaponTypes())
		    {
		        _shipParameters[idx++].SetParameterType(weaponType.AsShipParameter());
		    }
            //armor
            _shipParameters[idx++].SetParameterType(ShipParameterType.Armor);
            //energy
		    _shipParameters[idx++].SetParameterType(ShipParameterType.Energy);
            //speed
            _shipParameters[idx++].SetParameterType(ShipParameterType.Speed);

            for (int i = idx; i < _shipParameters.Length; i++)
            {
                GUIUtils.SetActive(false, _shipParameters[i]);
            }
        }

		#endregion

        /// <summary>
        /// Despite its name, this refreshes the garage's ships tree controller, not anything inside
        /// this panel.
        /// </summary>
        private void UpdateBuyShipPanel()
        {
            var shipsTreeController = Share.GarageScene.shipsTree;
            shipsTreeController.UpdatePanel();
        }

        #region Getters

        /// <summary>
        /// Gives null for a ship the user does not own. UpdateLevelLabel and BuyShipComponent use
        /// that null to pick buy mode over owned mode.
        /// </summary>
        public Ship GetShip()
		{
			return Share.Client.User.Ships[this.shipId];
		}

        public ShipTemplate GetTemplate()
        {
            return ShipConfig.Get(shipId);
		}
		
		#endregion

		#region Setters

		internal override void UpdatePanel()
		{
			// Preset has to run before buyShipComponent.UpdateComponent, because the component
			// reads its panel reference.
			Preset();
			
			UpdateShipPicture();
			UpdateLabels(false);
			buyShipComponent.UpdateComponent();

			// Each row skips its own update when its GameObject is inactive, so the rows
			// SetParameters hid stay untouched.
			for (var i = 0; i < _shipParameters.Length; i++)
			{
				_shipParameters[i].UpdateParameter();
			}
			
			abilitiesPanel.UpdateAbilities();

            debugComponent.UpdateComponents();

			// The final refresh makes NGUI redraw all widgets changed above in one pass.
			GetComponent<UIPanel>().Refresh();
		}

		internal override void Set(ShipId shipId)
		{
			if (!_isInited)
			{
				Init();
			}
			this.shipId = shipId;
			// The base ShipId is kept in step with shipId; parameter buttons read ShipId from the
			// panel when they upgrade.
			ShipId = shipId;
			SetParameters();
			UpdatePanel();
		}
		
		#endregion

		#region Internal

		internal override GameObject GetAbilityButtonObj(AbilityId abilityId)
		{
			return abilitiesPanel.GetAbilityButtonObj(abilityId);
		}

		/// <summary>
		/// When the rows have not been built yet, this first shows the user's current ship. It then
		/// returns the first row whose ParamType matches, or null.
		/// </summary>
		internal override UpgradeShipParameter GetUpgradeShipParameter(ShipParameterType type)
		{
			if (!_isInited)
			{
				Set(Share.Client.User.CurrentShipId);
			}
			for (int i = 0; i < _shipParameters.Length; i++)
			{
				if (_shipParameters[i].ParamType == type)
				{
					return _shipParameters[i];
				}
			}
			return null;
		}
		
		#endregion

		#region tooltip 

		/// <summary>
		/// No tooltip when the upgrade is possible with the current wallet. Otherwise CheckUpgrade
		/// runs again with a null wallet to separate a level block from a money block. Example: for
		/// a level 3 ship that still fails the check without a wallet, the message asks for level
		/// 4; if it passes without a wallet, the message says money is short.
		/// </summary>
		private void EnableTooltip(UpgradeShipParameterButton button)
		{
			var type = button.ParameterController.ParamType;
			var user = Share.Client.User;

			if (user.Ships.CheckUpgrade(type, shipId, user.Wallet, false) == OperationResult.Ok)
			{
				GUIUtils.SetActive(false, shipParamsTooltip);
				return;
			}
			GUIUtils.SetActive(true, shipParamsTooltip);
			var availavilityMessage = (user.Ships.CheckUpgrade(type, shipId, null, false) != OperationResult.Ok
										   ? LangUtils.Lang("Entries.UpgradeShipLvlRequiring", GetShip().GetLevel() + 1)
										   : LangUtils.Lang("Common.NotEnoughMoney"));
			shipParamsTooltip.SetTooltip(button.Sprite, shipParamsTooltipOffset, availavilityMessage);
		}

		private void DisableTooltip()
		{
			GUIUtils.SetActive(false, shipParamsTooltip);
		}

		/// <summary>
		/// A null button, sent on hover end and from Awake, hides the tooltip; any other button
		/// rebuilds it for that button.
		/// </summary>
		public override void ActivateTooltip(UpgradeShipParameterButton button)
		{
			base.ActivateTooltip(button);
			if (button == null)
			{
				DisableTooltip();
			}
			else
			{
				EnableTooltip(button);
			}
		}

		#endregion

		/// <summary>
		/// stores buying and selling logic
		/// </summary>
		[Serializable]
	    class BuyShipComponent
	    {
	        /// <summary>
	        /// button to buy ship
	        /// </summary>
	        [SerializeField] private ActionButton buyButton;
            [SerializeField] private GlossAnimation buttonGloss;

            /// <summary>
	        /// button to buy ship for gold, if we have no enough money
	        /// </summary>
	        [SerializeField] private NotEnoughMoneyButton cantBuyButton;

	        [SerializeField] private GameObject buyUnavailableButton;

	        [SerializeField] private GameObject buyPriceComponent;
	        [SerializeField] private TMPro.TextMeshPro _priceValueLabel;
	        [SerializeField] private UIToggle _wallPost;
	        [SerializeField] private UISprite _silverIcon;
	        [SerializeField] private TMPro.TextMeshPro _restrictionsLabel;
	        [SerializeField] private GameObject sellButton;
        

            /// <summary>
            /// Set once by SetUpgradeShipPanel. Every other method of this component reads the ship
            /// through it, so that call must come first.
            /// </summary>
            private UpgradeShipPanel2 upgradeShipPanel;

	        public UIToggle WallPost { get { return _wallPost; } }

            private Cost GetThisShipCost()
	        {
		        return upgradeShipPanel.GetTemplate().BuyCost;
	        }
			
	        /// <summary>
	        /// Unowned ship: shows the price block and hides sell. It then chooses buy mode or
	        /// restriction mode from the template's dependencies.
	        /// </summary>
	        private void EnableComponent()
	        {
                buyPriceComponent.SetActive(true);
                sellButton.SetActive(false);

                var model = Share.Client.User;

                // A null result means every dependency is met; otherwise the result holds the
                // unmet ones.
                var unsatisfied = model.Ships.Unsatisfied(upgradeShipPanel.GetTemplate().Depends);
                if (unsatisfied == null)
                    EnableBuyMode();
                else
                    EnableRestrictionMode(unsatisfied);
	        }

	        /// <summary>
	        /// Handles zero, one or two unmet dependencies; any other count logs an error and
	        /// yields empty text. The message variant depends on whether the user owns each
	        /// required ship, and an owned ship adds its current level.
	        /// </summary>
	        private string GetRestrictionText(ShipDependency[] deps)
	        {
	            if (deps == null || deps.Length == 0) 
                    return string.Empty;
                if (deps.Length == 1)
	            {
                    var id = deps[0].Ship;
                    var lvl = deps[0].Level;
                    var shipName = ShipConfig.Get(id).DefaultName();
                    var ship = Share.Client.User.Ships[id];
                    if (ship == null)
                        return LangUtils.Lang("MainGarageMenu.ShipRequired", shipName, lvl);
                    else
                        return LangUtils.Lang("MainGarageMenu.ShipRequired2", shipName, lvl, ship.GetLevel());
	            }
                if (deps.Length == 2)
                {
                    var id1 = deps[0].Ship;
                    var lvl1 = deps[0].Level;
                    var id2 = deps[1].Ship;
                    var lvl2 = deps[1].Level;
                    var shipName1 = ShipConfig.Get(id1).DefaultName();
                    var shipName2 = ShipConfig.Get(id2).DefaultName();
                    var ship1 = Share.Client.User.Ships[id1];
                    var ship2 = Share.Client.User.Ships[id2];
                    // When only the second ship is owned, the pairs swap so that the owned one
                    // comes first. Example: deps [A lvl 5, B lvl 3] with only B owned at level 2
                    // gives ShipsRequired2 with B, 3, 2, A, 5. After the swap, "first unowned"
                    // means neither ship is owned.
                    if (ship2 != null && ship1 == null)
                    {
                        Utils.Swap(ref id1, ref id2);
                        Utils.Swap(ref lvl1, ref lvl2);
                        Utils.Swap(ref shipName1, ref shipName2);
                        Utils.Swap(ref ship1, ref ship2);
                    }

                    if (ship1 == null)
                        return LangUtils.Lang("MainGarageMenu.ShipsRequired", shipName1, lvl1, shipName2, lvl2);
                    if (ship2 == null)
                        return LangUtils.Lang("MainGarageMenu.ShipsRequired2", shipName1, lvl1, ship1.GetLevel(), shipName2, lvl2);
                    return LangUtils.Lang("MainGarageMenu.ShipsRequired3", shipName1, lvl1, ship1.GetLevel(), shipName2, lvl2, ship2.GetLevel());
                }
                Debug.LogError("wrong length of dependencies: " + deps.Length);

	            return string.Empty;
	        }

            /// <summary>
            /// Hides the price, the icon, every buy button and the wall post toggle. Only the red
            /// text listing the unmet requirements stays.
            /// </summary>
            private void EnableRestrictionMode(ShipDependency[] dependencies)
            {
                NGUITools.SetActive(buyUnavailableButton, false);
                GUIUtils.SetActive(false, _silverIcon, _priceValueLabel, cantBuyButton, buyButton, _wallPost);
                NGUITools.SetActive(_restrictionsLabel.gameObject, true);
                _restrictionsLabel.text = GetRestrictionText(dependencies);
                _restrictionsLabel.color = Color.red;
            }

            /// <summary>
            /// An affordable cost shows the buy button and the wall post toggle. Otherwise the
            /// not-enough-money button shows instead and is rewired with the current cost.
            /// </summary>
            private void EnableBuyMode()
            {
                var shipCost = GetThisShipCost();
                var canBuy = Share.Client.User.Wallet.CanPay(shipCost);

                GUIUtils.SetActive(canBuy, buyButton, _wallPost);
                GUIUtils.SetActive(!canBuy, cantBuyButton);
                if (!canBuy) SetBuyForGoldButton();
                
                NGUITools.SetActive(buyUnavailableButton, false);

                NGUITools.SetActive(_priceValueLabel.gameObject, true);
                // The label shows the Money amount when positive and the Gold amount otherwise.
                // Example: 0 money and 50 gold shows 50. The silver icon is shown in both cases.
                var money = shipCost[Currency.Money];
                var hasMoney = money > 0;
                _priceValueLabel.text = LangUtils.Lang("Entries.Price2", hasMoney ? money.ToString() : shipCost[Currency.Gold].ToString());

                GUIUtils.SetActive(true, _silverIcon);
                NGUITools.SetActive(_restrictionsLabel.gameObject, false);
            }

	        /// <summary>
	        /// The callback forwards the button's gold flag to BuyThisShip(bool) and drops its
	        /// result; the panel's Close is passed as the second action.
	        /// </summary>
	        private void SetBuyForGoldButton()
	        {
				Action<bool> cb = b => upgradeShipPanel.BuyThisShip(b);
				cantBuyButton.SetButton(GetThisShipCost(), cb, upgradeShipPanel.Close);
	        }

	        /// <summary>
	        /// Owned ship: hides all buy controls. The sell button appears only when the user holds
	        /// more than one ship, so the last ship cannot be offered for sale here.
	        /// </summary>
	        private void DisableComponent()
	        {
                buyPriceComponent.SetActive(false);

                NGUITools.SetActive(buyUnavailableButton, false);
                GUIUtils.SetActive(false, buyButton, cantBuyButton, _restrictionsLabel, _wallPost);

                var ships = Share.Client.User.Ships;
                var canSellMoreThanOne = ships.Count() > 1;
                sellButton.SetActive(canSellMoreThanOne);

                var sellButtonComponent = sellButton.GetComponent<ActionButton>();
                // Unity's object truthiness test: a sell button without an ActionButton stays
                // shown but unwired.
                if (sellButtonComponent)
                {
                    sellButtonComponent.SetButton(OpenSellShipPanel);
                }
	        }

            private void OpenSellShipPanel()
            {
                Share.GarageScene.sellShipPanel.SendShipIDToSell(upgradeShipPanel.shipId);
                NGUITools.SetActive(Share.GarageScene.sellShipPanel.gameObject, true);
            }

	        /// <summary>
	        /// Reached once through Preset. It binds the parameterless BuyThisShip and prepares the
	        /// gold button with the cost at that moment.
	        /// </summary>
	        public void SetUpgradeShipPanel(UpgradeShipPanel2 controller)
	        {
		        upgradeShipPanel = controller;
				buyButton.SetButton(upgradeShipPanel.BuyThisShip);
                SetBuyForGoldButton();
			}

	        public void UpdateComponent()
	        {
	            var ship = upgradeShipPanel.GetShip();
	            if (ship == null)
	            {
	                EnableComponent();
	            }
	            else
	            {
	                DisableComponent();
	            }
	        }
	    }

        [Serializable]
        class DebugComponent
        {
            /// <summary>
            /// True only in test builds with _enable set, so release builds always hide the debug
            /// labels.
            /// </summary>
            private bool enable { get { return DevelopManager.TestBuild && _enable; } }
            [SerializeField] private bool _enable = true;
            [SerializeField] private TMPro.TextMeshPro _availableAbilitiesByLevel;
            [SerializeField] private TMPro.TextMeshPro _starsRequiredLabel;

            private UpgradeShipPanel2 parent;

            /// <summary>
            /// Counts ability levels by the ship level they require, then lists the counts from
            /// level 1 up to the highest required level. Example: requirements {1: 2, 3: 1} give
            /// "2, 0, 1". Required level 0 is counted but never printed.
            /// </summary>
            private string GetAvailableAbilitiesByLevelText()
            {
                var dictionary = new Dictionary<int, int>();
                AbilityId abilityId;
                int requiredLvl;
                var setTemplate = parent.GetTemplate().Abilities;
                foreach (var info in setTemplate.abilities)
                {
                    for (int i = 0, n = setTemplate.MaxAbilityLvl(info.Id); i < n; i++)
                    {
                        setTemplate.GetRequirement(info.Id, i, out abilityId, out requiredLvl);
                        if (!dictionary.ContainsKey(requiredLvl)) dictionary.Add(requiredLvl, 1);
                        else dictionary[requiredLvl]++;
                    }
                }
                if (dictionary.Count == 0) return string.Empty;
                var maxReq = dictionary.Keys.Max();
                var result = string.Empty;
                for (int i = 1; i <= maxReq; i++)
                {
                    var c = dictionary.ContainsKey(i) ? dictionary[i] : 0;
                    result += c + ", ";
                }
                // Drops the trailing ", "; when no levels were printed, the result is empty.
                if (result.Length > 2) return result.Substring(0, result.Length - 2);
                return string.Empty;
            }

            /// <summary>
            /// Adds up the Stars cost of every level, from 1 to max, of every ability. Levels with
            /// no cost are logged and left out of the sum.
            /// </summary>
            private string GetStarsRequiredText()
            {
                var starCount = 0;
                foreach (var info in parent.GetTemplate().Abilities.abilities)
                {
                    for (int i = 1, n = parent.GetTemplate().Abilities.MaxAbilityLvl(info.Id); i <= n; i++)
                    {
                        var cost = info.Cost(i);
                        if (cost.HasValue)
                        {
                            starCount += cost.Value[Currency.Stars];
                        }
                        else
                        {
                            UnityEngine.Debug.LogFormat("cost not found for ship {0}, abil {1}, lvl {2}", parent.shipId, info.Id, i);
                        }
                    }
                }
                return string.Format("stars required: {0}", starCount);
            }

            public void Init(UpgradeShipPanel2 parent)
            {
                this.parent = parent;
                UpdateComponents();
            }

            public void UpdateComponents()
            {
                // Without a parent (Init not yet called) or outside an enabled test build, both
                // labels are hidden.
                if (parent != null && enable)
                {
                    GUIUtils.SetActive(true, _availableAbilitiesByLevel, _starsRequiredLabel);
                    if (_availableAbilitiesByLevel) _availableAbilitiesByLevel.text = GetAvailableAbilitiesByLevelText();
                    if (_starsRequiredLabel) _starsRequiredLabel.text = GetStarsRequiredText();
                }
                else
                {
                    GUIUtils.SetActive(false, _availableAbilitiesByLevel, _starsRequiredLabel);
                }
            }
        }
	}
}
