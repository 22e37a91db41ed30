/*
 * Shows one purchasable gold pack in the shop and starts its purchase. Set maps the lot to its
 * first-purchase or further-purchase variant and loads the matching RealGood from the garage
 * config. It fills the price from the mobile store or from the config, then calls UpdateEntry to
 * lay out the amount, the first-purchase doubling and the bonus percentage. UpdateEntry can run
 * again later with only the first-purchase flag, reusing the good that Set stored. Press and hover
 * handlers fade the image tint through one coroutine at a time, and HandleOnClick sends the buy to
 * the mobile store, the social network or a test-build counter.
 */
using System.Collections;
using System.Collections.Generic;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Social;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.Purchasing;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class ShopEntry : MonoBehaviour
    {
        [SerializeField] private UISprite _image;
        [SerializeField] private UISprite _offerCurrency;
        [SerializeField] private TMPro.TextMeshPro _offerLabel;
        [SerializeField] private TMPro.TextMeshPro _strikeLabel;
        /// <summary>
        /// The currency icon sits at base X plus this per-letter offset times the length of the
        /// amount text, so it follows the end of the number.
        /// </summary>
        [SerializeField] private float _offerBasePosX;
        [SerializeField] private float _offerXOffsetForLetter;

        [SerializeField] private UISprite _bestOfferCurrency;
        [SerializeField] private TMPro.TextMeshPro _bestOfferLabel;
        [SerializeField] private float _bestOfferBasePosX;
        [SerializeField] private float _bestOfferXOffsetForLetter;
        /// <summary>
        /// Local Y for the best-offer icon: the top offset when it is the only amount, the second
        /// offset when the struck-through first-purchase amount sits above it.
        /// </summary>
        [SerializeField] private float _topOfferYOffset;
        [SerializeField] private float _secondOfferYOffset;

        [SerializeField] private TMPro.TextMeshPro _priceValueLabel;
        [SerializeField] private TMPro.TextMeshPro _priceLabel;
        [SerializeField] private float _priceBasePosX;
        [SerializeField] private float _priceXOffsetForLetter;

        [SerializeField] private UISprite _profitLabelSubstrate;
        [SerializeField] private TMPro.TextMeshPro _profitLabel;

        [SerializeField] private float _changeColorDuration;
        [SerializeField] private Color _imagePressedColor;

        /// <summary>
        /// This lot's amount-to-price ratio is the baseline for the bonus percentage. It is gold1
        /// except on mobile, where the Android lot is used.
        /// </summary>
        private static SocialBuyLot DefaultGoodId
        {
            get
            {
                return DevelopManager.IsWeb ? SocialBuyLot.gold1 : (DevelopManager.IsMobile ? SocialBuyLot.AndroidGold1 : SocialBuyLot.gold1);
            }
        }
        private RealGood DefaultGood { get { return GetRealGood(DefaultGoodId); } }

        private ShopPanel _shopPanel { get { return Share.GarageScene.ShopPanel; } }

        /// <summary>
        /// Store-side lot, already mapped to its first-purchase or further-purchase variant, while
        /// _good still comes from the unmapped lot passed to Set.
        /// </summary>
        private SocialBuyLot _socialBuyLot;
        private RealGood _good;

        private bool _isPressed;


        /// <summary>
        /// Disabling a behaviour halts its coroutines and could leave a fade halfway, so the tint
        /// is reset to white here.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();
            _image.color = Color.white;
        }

        /// <summary>
        /// Searches the configured goods one by one for the lot's string id. When nothing matches,
        /// it logs an error and returns a placeholder with zero price and amount, so callers never
        /// get null.
        /// </summary>
        private RealGood GetRealGood(SocialBuyLot lot)
        {
            foreach (var good in Share.Client.Garage.Config.RealGoods.Goods)
            {
                if (good.Id == SocialUtils.StringId(lot)) return good;
            }
            Debug.LogErrorFormat("not found read good for lot {0}", lot);
            return new RealGood
            {
                Id = "None",
                PhotoUrl = string.Empty,
                Title = "None",
                FirstTitle = "None",
                Price = 0,
                Currency = Currency.Gold,
                Amount = 0
            };
        }

        /// <summary>
        /// Stores the press state so a later hover-over fades back to the pressed tint, then
        /// restarts the fade toward the new target color.
        /// </summary>
        private void OnPress(bool state)
        {
            _isPressed = state;
            var color = state ? _imagePressedColor : Color.white;
            StopAllCoroutines();
            StartCoroutine(ChangeColor(color, _changeColorDuration));
        }

        /// <summary>
        /// Lerps from the current tint to the target over dur seconds, one step per frame. A dur of
        /// zero or less skips the loop. The final assignment reaches the exact target, because the
        /// last frame inside the loop stops short of t = 1.
        /// </summary>
        private IEnumerator ChangeColor(Color color, float dur)
        {
            var startColor = _image.color;
            var startTime = Time.time;
            while (Time.time < startTime + dur)
            {
                var c = Color.Lerp(startColor, color, (Time.time - startTime) / dur);
                _image.color = c;
                yield return null;
            }
            _image.color = color;
        }

        private void SetLabels(string valueLabelText, string priceLabelText)
        {
            _priceValueLabel.text = valueLabelText;
            _priceLabel.text = priceLabelText;
        }

        /// <summary>
        /// Only mobile checks the store, and on other platforms every lot counts as available. If
        /// the store has no product for the id, or the product cannot be bought, the lot is
        /// switched to its further-purchase variant and false is returned, so callers drop the
        /// first-purchase layout.
        /// </summary>
        private bool CheckLotAvailability()
        {
            if (!DevelopManager.IsMobile) return true;

            var id = SocialUtils.StringId(_socialBuyLot);
            var product = StoreManager.ProductInfo(id);
            if (product == null || !product.availableToPurchase)
            {
                if (product != null) MonoBehaviourUtils.LogInfo(this, "lot {0} (id {1}) is not available", _socialBuyLot, id);
                _socialBuyLot = SocialUtils.FurtherPurchaseLot(_socialBuyLot);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Relies on _good having been filled by Set. The lot is remapped from its current value,
        /// so calling this with a different flag moves between the two variants.
        /// </summary>
        public void UpdateEntry(bool isFirstPurchase)
        {
            _socialBuyLot = isFirstPurchase ? SocialUtils.FirstPurchaseLot(_socialBuyLot) : SocialUtils.FurtherPurchaseLot(_socialBuyLot);
            if (!CheckLotAvailability()) isFirstPurchase = false;
            // For a first purchase, the configured amount is shown struck through with twice that
            // amount below it, plus a fixed 100 percent bonus label. For example, Amount 300 gives
            // "300" over "___" and "600".
            if (isFirstPurchase)
            {
                GUIUtils.SetActive(true, _offerCurrency, _offerLabel, _strikeLabel, _profitLabel, _profitLabelSubstrate);
                GUIUtils.MoveToLocalY(_bestOfferCurrency.transform, _secondOfferYOffset);
                _offerLabel.text = _good.Amount.ToString();
                // One underscore per character of the amount draws the strike line across the old
                // amount.
                _strikeLabel.text = new string('_', _offerLabel.text.Length);
                GUIUtils.MoveToLocalX(_offerCurrency.transform, _offerBasePosX + _offerXOffsetForLetter * _offerLabel.text.Length);

                _bestOfferLabel.text = (_good.Amount * 2).ToString();
                GUIUtils.MoveToLocalX(_bestOfferCurrency.transform, _bestOfferBasePosX + _bestOfferXOffsetForLetter * _bestOfferLabel.text.Length);

                _profitLabel.text = LangUtils.Lang<string>("Entries.Bonus", "100");
            }
            else
            {
                GUIUtils.SetActive(false, _offerCurrency, _offerLabel, _strikeLabel);
                GUIUtils.MoveToLocalY(_bestOfferCurrency.transform, _topOfferYOffset);
                _bestOfferLabel.text = _good.Amount.ToString();
                GUIUtils.MoveToLocalX(_bestOfferCurrency.transform, _bestOfferBasePosX + _bestOfferXOffsetForLetter * _bestOfferLabel.text.Length);

                var def = DefaultGood;
                // Bonus relative to the default lot's amount-per-price rate. For example, a pack
                // of 500 for 40 against a default of 100 for 10 gives 500*10/(40*100) - 1 = 0.25,
                // shown as 25. Packs no better than the default hide the bonus.
                var profit = (_good.Amount * (float)def.Price) / (_good.Price * def.Amount) - 1;
                if (profit > 0)
                {
                    GUIUtils.SetActive(true, _profitLabel, _profitLabelSubstrate);
                    _profitLabel.text = LangUtils.Lang<int>("Entries.Bonus", (int)(profit * 100));
                }
                else
                {
                    GUIUtils.SetActive(false, _profitLabel, _profitLabelSubstrate);
                }
            }
        }
        /// <summary>
        /// Must run before UpdateEntry. On mobile, the price text comes from the store product when
        /// one exists. Otherwise the config price and the generic real-currency text are used.
        /// </summary>
        public void Set(SocialBuyLot lot, bool isFirstPurchase)
        {
            _socialBuyLot = isFirstPurchase ? SocialUtils.FirstPurchaseLot(lot) : SocialUtils.FurtherPurchaseLot(lot);
            if (!CheckLotAvailability()) isFirstPurchase = false;

            // The good is read for the lot as passed, not for the remapped store lot.
            _good = GetRealGood(lot);
            if (DevelopManager.IsMobile)
            {
                var id = SocialUtils.StringId(_socialBuyLot);
                var product = StoreManager.ProductInfo(id);
                if (product == null)
                {
                    if (StoreManager.IsInitialized()) MonoBehaviourUtils.LogWarn(this, "product with id {0} was not found", SocialUtils.StringId(_socialBuyLot));
                    else MonoBehaviourUtils.LogWarn(this, "store was not inited while product info was requested");
                    SetLabels(_good.Price.ToString(), ArenaUtils.GetRealCurrencyPriceText());
                }
                else
                {
                    // The currency name is looked up by ISO code in the localization table, with
                    // the raw ISO code used when no text is found.
                    var cur = Lang.Instance.TryGetText("Currency", product.metadata.isoCurrencyCode);
                    if (string.IsNullOrEmpty(cur)) cur = product.metadata.isoCurrencyCode;
                    SetLabels(product.metadata.localizedPrice.ToString(), cur);
                }
            }
            else
            {
                SetLabels(_good.Price.ToString(), ArenaUtils.GetRealCurrencyPriceText());
            }
            // Placed after the price text is final, because the offset scales with the text's
            // length.
            GUIUtils.MoveToLocalX(_priceValueLabel.transform, _priceBasePosX + _priceXOffsetForLetter * _priceValueLabel.text.Length);

            _image.spriteName = UnityConfigs.SpriteNames.GetRealGoodSpriteName(lot);
            UpdateEntry(isFirstPurchase);
        }

        public void HandleHoverOver()
        {
            StopAllCoroutines();
            StartCoroutine(ChangeColor(_isPressed ? _imagePressedColor : Color.white, _changeColorDuration));
        }
        public void HandleHoverOut()
        {
            StopAllCoroutines();
            StartCoroutine(ChangeColor(Color.white, _changeColorDuration));
        }
        /// <summary>
        /// On mobile, the buy goes through the store by the remapped id, and the click is counted
        /// by whichever scene's shop panel exists. With a social network, the result goes to
        /// ShopPanel.OnSuccess or OnError, and this path expects the garage scene. Test builds only
        /// increment the purchases counter.
        /// </summary>
        public void HandleOnClick()
        {
            if (DevelopManager.IsMobile)
            {
                var id = SocialUtils.StringId(_socialBuyLot);
                StoreManager.BuyProduct(id);
                if (Share.GarageScene != null)
                {
                    Share.GarageScene.ShopPanel.OnOpenShopEntry(_good);
                }
                else if (Share.GameScene != null)
                {
                    Share.GameScene.Gui.ShopPanel.OnOpenShopEntry(_good);
                }
            }
            else if (Share.Socnet != null)
            {
                Share.Socnet.BuyLot(_socialBuyLot, _shopPanel.OnSuccess, _shopPanel.OnError);
                Share.GarageScene.ShopPanel.OnOpenShopEntry(_good);
            }
            else if (DevelopManager.TestBuild)
            {
                Debug.LogFormat("handle purchase in test build");
                Share.Client.User.Journal.Inc(UserJournalCounter.PurchasesMade);
            }
            else
            {
                Debug.LogFormat("not found socnet, good: {0}", _good.ToString());
            }
        }
    }
}
