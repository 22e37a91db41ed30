/*
 * Mobile ship list that places a slot-purchase element after the ships and hides it once all slots
 * are bought.
 */
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    class MobileShipsListPanel : ShipsListPanelBase
    {
        //Ship Creation Panel
        [SerializeField] ShipSlotElement _slot;

        private static bool AllSlotsBought
        {
            get
            {
                // All slots count as bought once the slot count reaches one below
                // ShipConfig.MaxCount.
                return Share.Client.User.Ships.ShipSlotsCount >= ShipConfig.MaxCount - 1;
            }
        }

        protected override void RelocateElements()
        {
            base.RelocateElements();
            // Example: LeftPos -300, 3 ships and Offset 150 place the slot at x = 150.
            _slot.transform.localPosition = AllSlotsBought ? Vector3.zero : new Vector3(LeftPos + ShipsNum * Offset, 0);
        }

        internal override void UpdatePanel(bool rebuildPanel)
        {
            base.UpdatePanel(rebuildPanel);

            if (AllSlotsBought)
            {
                GUIUtils.SetActive(false, _slot);
            }
            else
            {

                _slot.UpdateElement();
            }
        }
    }
}
