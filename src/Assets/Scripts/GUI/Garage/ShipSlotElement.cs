/*
 * Garage tile that shows how many ship slots are free and opens the buy-slot panel when clicked.
 * It hides itself when the ship count reaches ShipConfig.MaxCount.
 */
using TorriRex.Model.Config;
using Unity.Localization;
using UnityEngine;
using TMPro;

namespace UnityClient.GUI_Scripts.Garage
{
	class ShipSlotElement : MonoBehaviour
	{
		[SerializeField] private UISprite    _substrate;
		[SerializeField] private TextMeshPro _buyLabel;
		[SerializeField] private TextMeshPro _availableSlotsLabel;

		private void Awake()
		{
			_buyLabel.text = LangUtils.Lang("Entries.BuySlotButtonText");
			UpdateElement();
		}
		
		private void OnClick()
		{
			GUIUtils.SetActive(true, Share.GarageScene.Gui.BuySlotPanel);
		}

		internal void UpdateElement()
		{
			int places = Share.Client.User.Ships.Count();

			if (places == ShipConfig.MaxCount)
			{
				GUIUtils.SetActive(false, this);
				return;
			}

			// When the slot count is at its maximum, no more slots can be bought: the label is
			// hidden and the collider disabled so clicks stop reaching OnClick.
			if (Share.Client.User.Ships.ShipSlotsCount == ShipConfig.MaxCount)
			{
				GUIUtils.SetActive(false, _buyLabel);
				GetComponent<BoxCollider>().enabled = false;
			}

			GUIUtils.SetActive(true, _availableSlotsLabel);

			_availableSlotsLabel.text = LangUtils.Lang("Entries.SlotsAvailableLabel", Share.Client.User.Ships.CountAvailableShipSlots());
		}
	}
}
