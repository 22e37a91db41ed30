/*
 * Shows how many ship slots the user has free. UpdateLabels reads CountAvailableShipSlots. Zero or
 * fewer shows the no-slots text, clears the count and shows the buy button. A positive count shows
 * the number and hides the button. The buy button only activates the BuySlotPanel object.
 */
using UnityEngine;
using UnityClient.Managers;
using Unity.Localization;
using TorriRex.Model.Config;
using TorriRex.Model;
using TorriRex.Model.Boat;

namespace UnityClient.GUI_Scripts.Garage
{
    public class BuySlotElement : MonoBehaviour
    {
        private const string AVAILABLE_SLOTS_COUNT = "AvailableSlotsCount";
        private const string NO_SLOTS_AVAILABLE = "NoSlotsAvailable";

        [SerializeField]
        private UILabel textLabel;

        [SerializeField]
        private UILabel slotsCountLabel;

        [SerializeField]
        private BuySlotPanel buySlotPanel;

        [SerializeField]
        private ActionButton buyButton;

        private void Awake()
        {
            // The button just shows the slot purchase panel; any purchase logic is handled by that
            // panel.
            buyButton.SetButton(() => { NGUITools.SetActive(buySlotPanel.gameObject, true); });
        }


        public void UpdateLabels()
        {
            int count = Share.Client.User.Ships.CountAvailableShipSlots();

            if(count <= 0)
            // no slots available
            {
                textLabel.text = LangUtils.Lang("ProfileMenu.NoSlotsAvailable");
                // The count text is cleared instead of showing 0 or a negative number next to the
                // no-slots message.
                slotsCountLabel.text = string.Empty;
                NGUITools.SetActive(buyButton.gameObject, true);
            }
            else
            // there are slots available
            {
                textLabel.text = LangUtils.Lang("ProfileMenu.AvailableSlotsCount");
                slotsCountLabel.text = count.ToString();
                NGUITools.SetActive(buyButton.gameObject, false);
            }
        }
    }
}
