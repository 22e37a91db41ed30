/*
 * Base for garage panels that show one ship and let the user buy or sell it. Set stores the id,
 * fills the name, type and sprite, and picks the buy, gold-buy, sell or restriction controls from
 * ownership and unmet dependencies. It then assigns parameter rows and finishes through
 * UpdatePanel, which refreshes the values. Buying goes through TryBuyShip: the slot check comes
 * first, then a direct payment or a hand-off to the gold purchase panel. BuyShip closes the panel
 * whatever the result. Enabling and disabling the panel both make the top panel recheck its state.
 */
using System;
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.GUI_Scripts.UpgradeShip;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityClient.Configs;
using System.Linq;
using Unity.Localization;
using UnityEngine;
using TMPro;

namespace UnityClient.GUI_Scripts.Garage
{
	internal abstract class ShipPanelBase : MonoBehaviour
	{
		[SerializeField] private UISprite          _background;
		[SerializeField] private UISprite          _shipSprite;
		[SerializeField] private LevelLabelController _level;
		[SerializeField] private TextMeshPro       _nameLabel;
		[SerializeField] private TextMeshPro       _shipTypeLabel;
		[SerializeField] private UpgradeShipParameter[] _params;
		[SerializeField] private TextMeshPro       _priceLabel;
		[SerializeField] private UISprite          _priceCurrency;
		[SerializeField] private UIButton          _buyButton;
		[SerializeField] private UIButton          _buyForGoldButton;
		[SerializeField] private UIButton          _sellButton;
		[SerializeField] private TextMeshPro       _restrictionsLabel;
		[SerializeField] private AbilitiesTreePanel _abilities;
		[SerializeField] private UIButton          _addExpButton;

		internal event Action OnEnableEvent;
		
		public ShipId ShipId
		{
			get;
			protected set;
		}

		protected User User
		{
			get { return Share.Client.User; }
		}

		internal Ship Ship
		{
			get { return Share.Client.User.Ships[ShipId]; }
		}

		internal ShipTemplate ShipTemplate
		{
			get { return ShipConfig.Get(ShipId); }
		}

		protected UIButton BuyButton
		{
			get { return _buyButton; }
		}

		protected UISprite PriceCurrency
		{
			get { return _priceCurrency; }
		}

		protected TextMeshPro PriceLabel
		{
			get { return _priceLabel; }
		}

		protected virtual void Awake()
		{
			// The add-experience button is visible only in test builds.
			GUIUtils.SetActive(DevelopManager.TestBuild, _addExpButton);

			// Both buy buttons call the same handler, and its payment check decides the path.
			GUIUtils.SetOnClickAction(_buyButton, TryBuyShip);
			GUIUtils.SetOnClickAction(_buyForGoldButton, TryBuyShip);
			GUIUtils.SetOnClickAction(_sellButton, OpenSellShipPanel);
		}

		protected virtual void OnEnable()
		{
			if (OnEnableEvent != null)
				OnEnableEvent();

			Share.GarageScene.Gui.TopPanel.CheckState();
		}

		private void OnDisable()
		{
			StatManager.OnClosePanel(StatManager.PanelType.FisherInfo);
			Share.GarageScene.Gui.TopPanel.CheckState();
		}
	
		private void TryBuyShip()
		{
			// With no free slot the purchase is not tried. The buy-slot panel opens instead.
			if (User.Ships.CountAvailableShipSlots() > 0)
			{
				Cost cost = ShipTemplate.BuyCost;

				if (User.Wallet.CanPay(cost))
					BuyShip(false);
				else
					Share.GarageScene.buyForGoldPanel.Activate(cost, BuyShip, Close);
			}
			else
			{
				GUIUtils.SetActive(true, Share.GarageScene.Gui.BuySlotPanel);
				Share.GarageScene.UpdateGUI();
			}
		}

		private string GetRestrictionText(ShipDependency[] deps)
		{
			// Handles zero, one or two dependencies. Any other count logs an error and returns an
			// empty string.
			if (deps == null || deps.Length == 0)
				return string.Empty;
			if (deps.Length == 1)
			{
				ShipId shipId = deps[0].Ship;
				int levelRequired = deps[0].Level;

				string name = ArenaUtils.DefaultName( ShipConfig.Get(shipId) );

				var ship = Share.Client.User.Ships[shipId];

				// The second text also shows the owned ship's current level next to the required
				// one.
				return ship == null
					? LangUtils.Lang<string, int>("MainGarageMenu.ShipRequired", name, levelRequired)
					: LangUtils.Lang<string, int, int>("MainGarageMenu.ShipRequired2", name, levelRequired, ship.GetLevel());
			}
			if (deps.Length == 2)
			{
				ShipId shipId1 = deps[0].Ship;
				int requiredLevel1 = deps[0].Level;
				ShipId shipId2 = deps[1].Ship;
				int requiredLevel2 = deps[1].Level;

				string shipName1 = ArenaUtils.DefaultName( ShipConfig.Get(shipId1) );
				string shipName2 = ArenaUtils.DefaultName( ShipConfig.Get(shipId2) );

				var ship1 = Share.Client.User.Ships[shipId1];
				var ship2 = Share.Client.User.Ships[shipId2];

				// Moves an owned dependency into first place so only three cases remain: none
				// owned, first owned, both owned. E.g. A (level 5) unowned and B (level 3) owned
				// swap, giving ShipsRequired2 with B, 3, B's level, A, 5.
				if (ship2 != null && ship1 == null)
				{
					Utils.Swap(ref shipId1, ref shipId2);
					Utils.Swap(ref requiredLevel1, ref requiredLevel2);
					Utils.Swap(ref shipName1, ref shipName2);
					Utils.Swap(ref ship1, ref ship2);
				}

				if (ship1 == null)
					return LangUtils.Lang("MainGarageMenu.ShipsRequired", shipName1, requiredLevel1, shipName2, requiredLevel2);
				
				if (ship2 == null)
					return LangUtils.Lang("MainGarageMenu.ShipsRequired2", shipName1, requiredLevel1, ship1.GetLevel(), shipName2, requiredLevel2);
				
				return LangUtils.Lang("MainGarageMenu.ShipsRequired3", shipName1, requiredLevel1, ship1.GetLevel(), shipName2, requiredLevel2, ship2.GetLevel());
			}
			
			Debug.LogError("wrong length of dependencies: " + deps.Length);
			return string.Empty;
		}

		private void BuyShip(bool useGold)
		{
			if (Share.Client.Garage.BuyNewShip(ShipId, useGold, true) == OperationResult.Ok)
			{
				// The current ship changes only on success, but the panel and the ship tree close
				// in every case.
				User.ChangeCurrentShip(ShipId);
				Share.GarageScene.UpdateShip();
			}
			Close();
			GUIUtils.SetActive(false, Share.GarageScene.shipsTree);
		}

		internal virtual void UpdatePanel()
		{
			_level.SetLevelProgress(ShipId, 0, 0);

			// Only active rows are refreshed, so rows hidden by Set stay untouched.
			for (int i = 0; i < _params.Length; i++)
			{
				if (_params[i].gameObject.activeSelf)
					_params[i].UpdateParameter();
			}

			_abilities.UpdateAbilities();
		}

		internal virtual void Set(ShipId shipId)
		{
			ShipId = shipId;

			_nameLabel.text = ArenaUtils.DefaultName(ShipTemplate);
			if (_shipTypeLabel != null)
				_shipTypeLabel.text = ArenaUtils.GetShipTypeText(shipId);
			_shipSprite.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(shipId);

			bool isBought = Ship != null;

			if (isBought)
			{
				// The sell button appears only when more than one ship is owned, so the last ship
				// cannot be offered for sale.
				GUIUtils.SetActive(Share.Client.User.Ships.Count() > 1, _sellButton);
				GUIUtils.SetActive(false, _buyButton, _buyForGoldButton, _priceLabel, _priceCurrency, _restrictionsLabel);
			}
			else
			{
				// A null result means every dependency is met and the ship can be priced and
				// bought.
				var unsatisfied = User.Ships.Unsatisfied(ShipTemplate.Depends);

				if (unsatisfied == null)
				{
					GUIUtils.SetActive(false, _restrictionsLabel, _sellButton);
					GUIUtils.SetActive(true, _priceLabel, _priceCurrency);

					// Only the Money part of the cost is shown.
					_priceLabel.text = LangUtils.Lang("Entries.Price2", ShipTemplate.BuyCost[Currency.Money].ToString());

					// If the wallet check passes, the plain buy button is shown, otherwise the
					// gold-buy button.
					bool allowCharge = User.Ships.CheckBuy(ShipId, User.Wallet, true, false) == OperationResult.Ok;

					GUIUtils.SetActive(allowCharge, _buyButton);
					GUIUtils.SetActive(!allowCharge, _buyForGoldButton);
				}
				else
				{
					GUIUtils.SetActive(false, _sellButton, _priceLabel, _priceCurrency, _buyButton, _buyForGoldButton);
					GUIUtils.SetActive(true, _restrictionsLabel);
					_restrictionsLabel.text = GetRestrictionText(unsatisfied);
				}
			}
			
			_level.SetLevelProgress(shipId, 0, 0);

			int paramIndex = 0;

			// Rows fill in a fixed order: one per settable weapon type, then Armor, Energy and
			// Speed. Leftover rows are hidden. _params must hold at least the weapon count plus
			// three, or indexing goes out of range.
			foreach (var type in ShipTemplate.SettableWeapons.GetSettableWeaponTypes())
				_params[paramIndex++].SetParameterType(type.AsShipParameter());

			_params[paramIndex++].SetParameterType(ShipParameterType.Armor);
			_params[paramIndex++].SetParameterType(ShipParameterType.Energy);
			_params[paramIndex++].SetParameterType(ShipParameterType.Speed);

			for (; paramIndex < _params.Length; paramIndex++)
				GUIUtils.SetActive(false, _params[paramIndex]);

			_abilities.UpdateAbilities();
			
			UpdatePanel();
		}

		internal virtual GameObject GetAbilityButtonObj(AbilityId abilId)
		{
			return _abilities.GetAbilityButtonObj(abilId);
		}

		internal virtual UpgradeShipParameter GetUpgradeShipParameter(ShipParameterType paramType)
		{
			for (int paramIndex = 0; paramIndex < _params.Length; paramIndex++)
			{
				if (_params[paramIndex].ParamType == paramType)
					return _params[paramIndex];
			}
			// An unknown parameter type falls back to the first row, and an empty array gives
			// null.
			return _params.Length > 0 ? _params[0] : null;
		}

		/// <summary>
		/// Empty by default so subclasses can choose whether to show a tooltip.
		/// </summary>
		public virtual void ActivateTooltip(UpgradeShipParameterButton button)
		{}

		public void Close()
		{
			GUIUtils.SetActive(false, this);
		}
		
		public void OpenSellShipPanel()
		{	
			// The ship id is handed over before the sell panel is activated.
			Share.GarageScene.Gui.SellShipPanel.SendShipIDToSell(ShipId);
			GUIUtils.SetActive(true, Share.GarageScene.Gui.SellShipPanel);
		}
		
	}
}
