/*
 * Popup offering to repair a broken ship for gold. SetPanel picks the ship and sets its sprite,
 * then UpdatePanel shows the remaining repair time and current gold price and binds the buy
 * button. The panel hides itself when the ship is not broken, and after a purchase.
 */
namespace UnityClient.GUI_Scripts.Garage
{
    using UnityEngine;
    
    using Configs = UnityClient.Configs;
    using TimeUtils = Unity.Localization.TimeUtils;
    using Types = TorriRex.Model.Types;
    using UnityConfigs = UnityClient.Configs.UnityConfigs;

    public class RepairShipPanel : MonoBehaviour
    {
        [SerializeField] private UISprite _shipSprite;
        [SerializeField] private TMPro.TextMeshPro _description;
        [SerializeField] private TMPro.TextMeshPro _timeLabel;
        [SerializeField] private TMPro.TextMeshPro _priceLabel;
        [SerializeField] private float _shipSpriteResizeCoef = 0.8f;
        
        [SerializeField]
        private ActionButton buyButton;
        [SerializeField]
        private ActionButton closeButton;
        
        private TorriRex.Model.Config.ShipId shipId;
        
        private void Awake()
        {
            SetTextLabels();

            closeButton.SetButton(() => gameObject.SetActive(false));
        }
        
        private void SetTextLabels()
        {
            _description.text = Unity.Localization.LangUtils.Lang("Entries.ShipDamagedDescr");
        }
        
        /// <summary>
        /// Passes true to BuyRepair, then closes the popup and refreshes the garage GUI.
        /// </summary>
        private void Buy()
        {
            Share.Client.Garage.BuyRepair(shipId, true);
            gameObject.SetActive(false);
            Share.GarageScene.UpdateGUI();
        }
        
        /// <summary>
        /// Must run before UpdatePanel, which reads the stored shipId.
        /// </summary>
        public void SetPanel(TorriRex.Model.Config.ShipId shipId)
        {
            _shipSprite.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(shipId);
			GUIUtils.SetSpriteSize(ref _shipSprite, _shipSpriteResizeCoef);
			
            this.shipId = shipId;
            UpdatePanel();
        }
        
        public void UpdatePanel()
        {
            if (!Share.Client.User.Ships[shipId].IsBroken())
            {
                GUIUtils.SetActive(false, this);
                return;
            }
            
            System.DateTime now = System.DateTime.UtcNow; 
            var span = Share.Client.User.Ships[shipId].RepairTime - now;
						
			// Only the Gold part of the cost, computed for the current instant, is shown.
			int cost = Share.Client.User.Ships[shipId].RepairCost(now)[Types.Currency.Gold];
						
			_priceLabel.text = Unity.Localization.LangUtils.Lang("Entries.Price2", cost);
						
			// Minutes are the whole total minutes and seconds are the seconds component: a span of
			// 1 h 5 min 30 s shows 65 and 30.
			_timeLabel.text = Unity.Localization.LangUtils.Lang("Entries.Repair", (int) span.TotalMinutes, (int) span.Seconds);
            
			buyButton.SetButton(Buy);
        }
    }
}
