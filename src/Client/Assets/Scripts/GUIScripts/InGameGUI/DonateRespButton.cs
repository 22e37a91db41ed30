/*
 * A force-respawn button. Each frame it shows the gold price of a respawn in the current battle
 * and switches label styles depending on whether the wallet can pay it. Execute requests the
 * respawn when it is affordable, hiding the stat panel if the request succeeds, and opens the shop
 * otherwise.
 */
using TorriRex.Model.Types;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    class DonateRespButton : MonoBehaviour
    {
        [SerializeField] public TextMeshPro _label;
        [SerializeField] private UISprite _currencyImage;
        [SerializeField] private TextMeshPro _priceValueLabel;

        [SerializeField] private LabelPreset _availableLabelPreset = LabelPreset.GreenButton;
        [SerializeField] private LabelPreset _unavailableLabelPreset = LabelPreset.GreenButtonUnavailable;

        [SerializeField] private LabelPreset _availablePricePreset = LabelPreset.CurrencyHL;
        [SerializeField] private LabelPreset _unavailablePricePreset = LabelPreset.CurrencyUnavailableHL;

        private static Cost RespCost
        {
            // Outside a battle the cost is a new, empty Cost.
            get { return Share.CurrentBattle != null ? Share.CurrentBattle.ForceRespawnCost : new Cost(); }
        }

        protected void Start()
        {
            GUIUtils.SetActive(true, _label, _currencyImage);
        }

        private void Update()
        {
            // Affordability is checked every frame, so the styles follow changes in the wallet.
            var isEnough = Share.Client.User.Wallet.CanPay(RespCost);

            // Only the gold part of the cost is displayed.
            _priceValueLabel.text = RespCost[Currency.Gold].ToString();
            _label.GetComponent<LabelConfiguratorNGUI>().SetPreset(isEnough ? _availableLabelPreset : _unavailableLabelPreset);
            _priceValueLabel.GetComponent<LabelConfiguratorNGUI>().SetPreset(isEnough ? _availablePricePreset : _unavailablePricePreset);
        }

        public void Execute()
        {
            var isEnough = Share.Client.User.Wallet.CanPay(RespCost);
            if (isEnough)
            {
                if (Share.Client.Rooms.ForceRespawn())
                {
                    GUIUtils.SetActive(false, Share.GameScene.Gui.StatPanel);
                }
            }
            else
            {
                GUIUtils.SetActive(true, Share.GameScene.Gui.ShopPanel);
            }
        }
    }
}
