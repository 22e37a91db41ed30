/*
 * Runs the confirmation panel for selling a ship. SendShipIDToSell must come first: it stores the
 * ship id, shows the ship's Money sell price and sprite, then refreshes the panel.
 * SellButtonPressed hides the panel and asks the garage to sell that id. On success it closes the
 * upgrade panel and updates the garage's ship view.
 */
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TMPro;
using UnityClient.Configs;
using UnityEngine;
using Unity.Localization;

namespace UnityClient.GUI_Scripts {
    public class SellShipPanel : MonoBehaviour {
        [SerializeField]
        private UISprite _shipSprite;

        [SerializeField]
        private TextMeshPro _sellPriceLabel;

        [SerializeField]
        private TextMeshPro _description;

        private ShipId shipId;
        [SerializeField]
        private float _shipSize = 1.0f;


        private void Awake() {
            _description.text = "Entries.SellShipDescr".Lang();
        }

        private void ShowShipIcon() {
            _shipSprite.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(shipId);
            _shipSprite.MakePixelPerfect();
            // MakePixelPerfect resets the sprite to its native size before _shipSize is applied to
            // it.
            GUIUtils.SetSpriteSize(ref _shipSprite, _shipSize);
        }

        private void SetSellPrice() {
            int price = GetShipPrice();
            if (price >= 0) {
                _sellPriceLabel.text = price.ToString();
            }
            else {
                Debug.LogError("wrong price for sell ship: " + price);
                _sellPriceLabel.text = "Error";
            }
        }

        /// <summary>
        /// Returns -1 when the ships lookup gives null, which SetSellPrice shows as "Error".
        /// </summary>
        private int GetShipPrice() {            
            Ship ship = Share.Client.User.Ships[shipId];
            return ship != null ? ship.GetSellCost()[Currency.Money] : -1;
        }

        #region Events

        public void SendShipIDToSell(ShipId id) {
            shipId = id;
            SetSellPrice();
            ShowShipIcon();
            transform.GetComponent<UIPanel>().Refresh();
        }

        public void SellButtonPressed() {
            // The panel closes before the request, whether or not the sale succeeds.
            NGUITools.SetActive(gameObject, false);
            if (Share.Client.Garage.SellShip(shipId)) {
                Share.GarageScene.upgradeShipPanel.Close();
                Share.GarageScene.UpdateShip();
            }
        }

        public void Deactivate() {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
