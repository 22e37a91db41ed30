/*
 * Shows one premium offer as a buyable tile. Set stores the offer, picks its sprite and shows the
 * gold price. Against the one-day offer it computes how much more time per gold this offer gives,
 * and shows that as a bonus percentage when it is positive. UpdateComponent restyles the price by
 * whether the wallet can pay. Hover and press fade the image tint toward the UIButton's colors.
 * HandleOnClick buys the offer when it is affordable and otherwise opens the gold purchase panel.
 */
using UnityEngine;
using TorriRex.Model.Config;
using UnityClient.Configs;
using Share = UnityClient.Share;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityEngine.UI;
using UnityClient.Managers;
using TMPro;
namespace UnityClient.GUI_Scripts.Garage
{
    internal class BuyPremiumComponent : MonoBehaviour
    {
        private const PremiumOffer _defaultPremiumOffer = PremiumOffer._1_Day;

        [SerializeField]
        private UISprite _image;

        [SerializeField]
        private TextMeshPro _priceValueLabel;

        [SerializeField]
        private LabelPreset _canPayPriceLabelPreset;

        [SerializeField]
        private LabelPreset _cantPayPriceLabelPreset;

        [SerializeField]
        private Utility.LabelCenterer _priceLabelCenterer;

        [SerializeField]
        private UISprite _profitLabelSubstrate;

        [SerializeField]
        private TextMeshPro _profitLabel;

        [SerializeField]
        private float _changeColorDuration;

        private PremiumOffer _offer;

        private LabelConfiguratorNGUI _priceLabelConfigurator;


        private void Awake()
        {
            _priceLabelConfigurator = _priceValueLabel.GetComponent<LabelConfiguratorNGUI>();
        }

        /// <summary>
        /// Fade coroutines stop when the object is deactivated, so the tint is reset here in case
        /// it was left part-way.
        /// </summary>
        private void OnEnable()
        {
            _image.color = Color.white;
        }

        private void OnHover(bool state)
        {
            Color color = state ? GetComponent<UIButton>().hover : Color.white;

            // Any running fade is stopped first so two fades never write the color in the same
            // frame.
            StopAllCoroutines();
            StartCoroutine(ChangeColor(color, _changeColorDuration));
        }

        private void OnPress(bool state)
        {

            Color color = state ? GetComponent<UIButton>().pressed : Color.white;

            StopAllCoroutines();
            StartCoroutine(ChangeColor(color, _changeColorDuration));
        }

        /// <summary>
        /// Fades from the current color rather than white, so a fade can reverse smoothly from
        /// mid-way. A duration of 0 skips the loop and sets the color at once.
        /// </summary>
        System.Collections.IEnumerator ChangeColor(Color color, float dur)
        {
            Color startColor = _image.color;
            float startTime = Time.time;
            while(Time.time < startTime + dur)
            {
                Color c = Color.Lerp(startColor, color, (Time.time - startTime) / dur);
                _image.color = c;

                yield return null;
            }

            _image.color = color;
        }

        public void Set(PremiumOffer offer)
        {
            _offer = offer;

            _image.spriteName = UnityConfigs.SpriteNames.GetPremiumOfferSpriteName(offer);

            double timeSpan = PaymentsConfig.GetPremiumTimeSpan(offer).TotalDays;
            int cost = PaymentsConfig.GetPremiumCost(offer)[Currency.Gold];
            double minTimeSpan = PaymentsConfig.GetPremiumTimeSpan(PremiumOffer._1_Day).TotalDays;
            int minCost = PaymentsConfig.GetPremiumCost(PremiumOffer._1_Day)[Currency.Gold];
            // Profit is days per gold relative to the one-day offer, minus 1. For example, if one
            // day costs 10 gold and four days cost 20, 4 × 10 / (1 × 20) − 1 = 1, shown as 100.
            // The one-day offer itself gives 0, so its bonus is hidden.
            var profit = (float)timeSpan * minCost / (float)(minTimeSpan * cost) - 1f;

            if(profit > 0)
            {
                GUIUtils.SetActive(true, _profitLabel, _profitLabelSubstrate);
                _profitLabel.text = LangUtils.Lang("Entries.Bonus", (int)(profit * 100));
            }
            else
            {
                GUIUtils.SetActive(false, _profitLabel, _profitLabelSubstrate);
            }

            _priceValueLabel.text = cost.ToString();
            // The text width has changed, so the centerer repositions the price label.
            _priceLabelCenterer.UpdatePos();
            UpdateComponent();
        }

        public void UpdateComponent()
        {
            Cost cost = PaymentsConfig.GetPremiumCost(_offer);
            bool canPay = Share.Client.User.Wallet.CanPay(cost);
            // The price label style tells the user in advance whether the click will buy the offer
            // or open the gold panel.
            _priceLabelConfigurator.SetPreset(canPay ? _canPayPriceLabelPreset : _cantPayPriceLabelPreset);
        }

        public void HandleOnClick()
        {
            Cost cost = PaymentsConfig.GetPremiumCost(_offer);
            // Checks affordability again at click time, because the wallet may have changed since
            // the label was styled.
            if(Share.Client.User.Wallet.CanPay(cost))
            {
                Share.Client.Garage.BuyPremium(_offer, true);
                Share.GarageScene.buyPremiumPanel.Close();
                Share.GarageScene.UpdateGUI();
            }
            else
            {
                Share.GarageScene.OpenBuyGoldPanel(GarageSceneManager.OpeningSource.WantToBuyPremium);
            }
        }
    }
}
