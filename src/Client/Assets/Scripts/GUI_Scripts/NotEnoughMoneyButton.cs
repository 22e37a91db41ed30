/*
 * Holds a cost and callbacks given by SetButton. On click, it passes them to the buy-for-gold
 * panel in the garage scene.
 */
using TorriRex.Model.Types;
using System;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class NotEnoughMoneyButton : MonoBehaviour
    {
        private Cost? costToPay;
        private Action<bool> buyAction;
        private Action closeAction;
        #region Unity lifecycle

        private void Start()
        {
        }

        public void SetButton(Cost costToPay, Action<bool> buyAction, Action closeAction)
        {
            this.costToPay = costToPay;
            this.buyAction = buyAction;
            this.closeAction = closeAction;
        }

        void OnClick()
        {
            // The panel opens only once SetButton has supplied a cost and a non-null buy action,
            // and the wallet cannot cover that cost. Otherwise the click does nothing.
            if (costToPay.HasValue && buyAction != null && !Share.Client.User.Wallet.CanPay(costToPay.Value))
            {
                Share.GarageScene.buyForGoldPanel.Activate(costToPay.Value, buyAction, closeAction);
            }
        }

        #endregion
        /// <summary>
        /// Looks up the component on buttonObj and forwards the arguments to the instance
        /// SetButton.
        /// </summary>
        public static void SetButton(GameObject buttonObj, Cost cost, Action<bool> buyAction, Action closeAction)
        {
            buttonObj.GetComponent<NotEnoughMoneyButton>().SetButton(cost, buyAction, closeAction);
        }
    }
}
