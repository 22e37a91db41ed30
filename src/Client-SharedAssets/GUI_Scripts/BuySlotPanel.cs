/*
 * Panel for buying an extra ship slot with gold. It shows the gold part of the slot cost, reports
 * opening and closing to StatManager, and on click either buys the slot, hides itself and
 * refreshes the garage GUI, or opens the buy-gold panel when the wallet can't pay.
 */
using TorriRex.Model;
using TMPro;
using Unity.Localization;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class BuySlotPanel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro _text;

        [SerializeField]
        private TextMeshPro _priceLabel;

        [SerializeField]
        private UIButton _button;

        private static TorriRex.Model.Types.Cost Cost
        {
            get { return Ships.GetNewSlotCost(); }
        }

        private void Awake()
        {
            // Cost is fetched anew on each access, so this label keeps the price read at Awake
            // while HandleClick checks the current one.
            _priceLabel.text = Cost[TorriRex.Model.Types.Currency.Gold].ToString();
            _text.text = "MainGarageMenu.BuyShipSlotDescription".Lang();
            GUIUtils.SetOnClickAction(_button, HandleClick, false);
        }

        private void OnEnable()
        {
            StatManager.OnOpenPanel(StatManager.PanelType.BuySlotPanel);
        }

        private void OnDisable()
        {
            StatManager.OnClosePanel(StatManager.PanelType.BuySlotPanel);
        }

        private void HandleClick()
        {
            if (Share.Client.User.Wallet.CanPay(Cost))
            {
                Share.Client.Garage.BuyShipSlot(true);
                GUIUtils.SetActive(false, this);
                Share.GarageScene.UpdateGUI();
            }
            else
                Share.GarageScene.OpenBuyGoldPanel(GarageSceneManager.OpeningSource.BuySlot);
        }
    }
}
