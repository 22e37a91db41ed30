/*
 * Drives one ship tile in the garage list from the user's ship data: whether the ship is owned,
 * selected or broken. SetShipId stores the id and calls UpdateElement, which recomputes the
 * owned/selected flags before the icon, labels, backgrounds and object name read them. A click on
 * an owned ship that is not current switches to it when the garage allows switching. Any other
 * click opens the upgrade panel for that ship.
 */
using Common.Nexus;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Managers;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using System.Diagnostics;
using UnityClient.Configs;
using Unity.Localization;
using UnityEngine;
using TMPro;
using Debug = UnityEngine.Debug;

namespace UnityClient.GUI_Scripts.Garage
{
	public class ShipElement : MonoBehaviour
	{
		private const string BOUGHT_SHIP_PREF     = "1";
		private const string NOT_BOUGHT_SHIP_PREF = "3";
		
		[SerializeField] private UISprite         _shipImage;
		[SerializeField] private TextMeshPro      _levelValueLabel;
		[SerializeField] private UISprite         levelBG;
		[SerializeField] private UISprite         selectedShipBG;
		[SerializeField] private UISprite         boughtShipBG;
		[SerializeField] private UISprite         unavailableShipBG;
		[SerializeField] private TextMeshPro      _shipName;
		[SerializeField] private TextMeshPro      _repairLabel;
		[SerializeField] private UISprite         _repairBlackout;
		[SerializeField] private float            _shipImageResizeCoef = 1;

		private bool isBought;
		private bool isSelected;

		/// <summary>
		/// Looks the ship up on each read. An unowned ship gives null and so counts as not broken.
		/// </summary>
		private bool isBroken
		{
			get
			{
				Ship ship = Share.Client.User.Ships[shipId];
				return ship != null && ship.IsBroken();
			}
		}

		public ShipId shipId
		{
			get;
			private set;
		}
		
		public void OnClick()
		{
			// The current ship, an unowned ship, and any ship while switching is blocked all fall
			// through to the upgrade panel.
			if(isBought && !isSelected && Share.GarageScene.CanChangeShip)
			{
				Share.Client.Garage.ChangeCurrentShip(shipId);
				Share.GarageScene.UpdateShip();
			}
			else
			{
				Share.GarageScene.OpenUpgradeShipPanel(shipId, GarageSceneManager.OpeningSource.ShipIcon);
			}
		}

		private void ResetObjName()
		{
			// Builds a five-character prefix from the owned flag and the two-digit id, e.g. owned
			// id 7 gives "1_07_". Substring(5) then drops the previous prefix, so repeated calls
			// replace it instead of stacking. The name must already be at least five characters
			// long.
			name = (isBought ? BOUGHT_SHIP_PREF : NOT_BOUGHT_SHIP_PREF) + "_" + ((int)shipId).ToString("00") + "_" + name.Substring(5);
		}

		private void SetIcon(ShipId shipId, bool isBought)
		{
			GUIUtils.SetActive(true, _shipImage);

			_shipImage.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(shipId);
			GUIUtils.SetSpriteSize(ref _shipImage, _shipImageResizeCoef);

			// UpdateElement passes owned-and-not-broken here, so a broken owned ship is drawn grey
			// like an unowned one.
			_shipImage.GetComponent<GrayOrColor>().SetColored(isBought);
		}

		private void UpdateLabels(ShipId shipId, bool isBought)
		{
			if(isBought)
			{
				GUIUtils.SetActive(true, levelBG, _levelValueLabel);
				_levelValueLabel.text = Share.Client.User.Ships.Level(shipId).ToString();
				
				if(isBroken)
				{
					GUIUtils.SetActive(true, _repairLabel, _repairBlackout);
					var span = Share.Client.User.Ships[shipId].RepairTime - System.DateTime.UtcNow;
					// Whole minutes plus the seconds part, e.g. a 3 min 25 s span gives 3 and 25.
					_repairLabel.text = LangUtils.Lang("Entries.Repair", (int) span.TotalMinutes, span.Seconds);
				}
				else if(!Share.GarageScene.CanChangeShip && Share.Client.User.CurrentShipId != shipId)
				{
					// While ship switching is blocked, owned ships other than the current one are
					// dimmed without a repair timer.
					GUIUtils.SetActive(true, _repairBlackout);
					GUIUtils.SetActive(false, _repairLabel);
				}
				else
					GUIUtils.SetActive(false, _repairLabel, _repairBlackout);
			}
			else
				GUIUtils.SetActive(false, levelBG, _levelValueLabel, _repairLabel, _repairBlackout);

			_shipName.text = ArenaUtils.DefaultName(ShipConfig.Get(shipId));
		}

		private void UpdateBG()
		{
			// The three conditions are mutually exclusive and cover every case, so exactly one
			// background is shown.
			GUIUtils.SetActive(isBought && isSelected, selectedShipBG);
			GUIUtils.SetActive(isBought && !isSelected, boughtShipBG);
			GUIUtils.SetActive(!isBought, unavailableShipBG);
		}

		private void UpdateParams()
		{
			GUIAudioSourceController audioController = GetComponent<GUIAudioSourceController>();

			isBought = Share.Client.User.Ships[shipId] != null;

			if (isBought)
			{
				isSelected = Share.Client.User.CurrentShipId == shipId;

				// For an owned ship the sound is changed only while the tile is active in the
				// hierarchy. For an unowned ship it is set whenever the component exists.
				if (audioController && gameObject.activeInHierarchy)
				{
					if (isSelected)
						audioController.SetSoundType(GUISoundManager.GUISoundType.Click);
					else
						audioController.SetDefaultSoundType();
				}
			}
			else
			{
				// An unowned ship can never be selected, which keeps UpdateBG to the unavailable
				// background.
				isSelected = false;

				if (audioController)
					audioController.SetSoundType(GUISoundManager.GUISoundType.Click);
			}
		}

		public void SetShipId(ShipId shipId)
		{
			this.shipId = shipId;
			
			UpdateElement();
		}

		public void UpdateElement()
		{
			// Must run first: the steps below read isBought and isSelected, which are set here.
			UpdateParams();

			SetIcon(shipId, isBought && !isBroken);

			UpdateLabels(shipId, isBought);

			UpdateBG();

			ResetObjName();
		}

		public void DestroyThis()
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so
			// calling this on an already-destroyed tile does nothing.
			if(this != null && gameObject != null)
				DestroyImmediate(gameObject);
		}

	}
}
