/*
 * Upgrade button inside a parameter row. A click upgrades that parameter on the ship shown by the
 * garage upgrade panel. It pays directly when the wallet covers the cost; otherwise it passes the
 * cost and UpgradeParameter to NotEnoughMoneyButton for a gold purchase. Hovering toggles the
 * panel's tooltip, and SetButton widens the sprite to fit the price.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.GUI_Scripts.Animation;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
    public class UpgradeShipParameterButton : MonoBehaviour
    {
        internal UpgradeShipParameter ParameterController { get; set; }

        [SerializeField]
        private int _baseButtonWidth = 60;
	    [Tooltip("на столько будет расширяться кнопка за каждый символ в цене")]
        [SerializeField]
        private int _expandButtonWidth = 10;
        
        [SerializeField]
        private UISprite _sprite;

        public UISprite Sprite { get { return _sprite; } }

	    [SerializeField]
	    private ShineAnimation _shineAnimation;

        [SerializeField]
	    private TMPro.TextMeshPro _label;

	    public System.Action OnClickCallback;

		internal ShineAnimation ShineAnimation { get { return _shineAnimation; } }

	    /// <summary>
	    /// Reads ParameterController, which the owning row assigns in its Start.
	    /// </summary>
	    internal ShipParameterType ParamType { get { return ParameterController.ParamType; } }

	    void OnClick()
	    {
            var panel = Share.GarageScene.upgradeShipPanel;
            var ship = panel.Ship;
	        var shipCost = ship.GetUpgradeCost(ParamType);
	        // With no upgrade left the click does nothing, and OnClickCallback is not invoked
	        // either.
	        if (shipCost == null)
	        {
	            return;
	        }
	        if (Share.Client.User.Wallet.CanPay(shipCost.Value))
	        {
	           UpgradeParameter(false);
	        }
	        else
	        {
				NotEnoughMoneyButton.SetButton(gameObject, shipCost.Value, UpgradeParameter, null);
            }

	        // Runs after both the direct upgrade and the setup of the gold-purchase button.
	        if (OnClickCallback != null) OnClickCallback();
	    }

        void OnTooltip(bool state)
        {
            Share.GarageScene.upgradeShipPanel.ActivateTooltip(state ? this : null);
        }

	    void UpgradeParameter(bool buyForGold)
	    {
            var shipId = Share.GarageScene.upgradeShipPanel.ShipId;
            Share.Client.Garage.UpgradeShip(ParamType,shipId, buyForGold, true);
	        // After the upgrade request, the whole garage GUI and the upgrade panel are redrawn,
	        // which refreshes every row.
	        Share.GarageScene.UpdateGUI();
	        Share.GarageScene.upgradeShipPanel.UpdatePanel();
	    }

	    public void SetButton(Cost price)
	    {
	        var labelText = price[Currency.Money].ToString();
	        _label.text = labelText;
	        // The width grows with the digit count. Example: a price of 1500 has four characters,
	        // so with default values the width is 60+10*4=100.
	        _sprite.width = _baseButtonWidth + _expandButtonWidth * labelText.Length;
	    }
    }
}
