/*
 * Fills the shop with seven gold lots and keeps them in line with whether the user has bought
 * anything yet. Awake picks the Android or web lot set and hands each lot to a ShopEntry with the
 * current first-purchase flag. Update checks that flag every frame and calls UpdatePanel when it
 * changes, which relays out every entry, the first-purchase banner and the border height. While
 * the panel is open, clicks are counted per good. When it closes under a social network, these
 * counts and the open duration are sent to the garage.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Social;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class ShopPanel : ItemsPanel<SocialBuyLot, ShopEntry>
    {
        [SerializeField] private UISprite _borders;
        [SerializeField] private UISprite _firstPurchaseBanner;
        [SerializeField] private TMPro.TextMeshPro _firstPurchaseLabel;
        [SerializeField] private int _expandedStateHeight;
        [SerializeField] private int _compressedStateHeight;

        private DateTime _openTime;
        private bool _wasFirstPurchase;
        /// <summary>
        /// First-purchase mode holds while the user journal records no purchases.
        /// </summary>
        private static bool IsFirstPurchase { get { return !Share.Client.User.Journal.HasPurchases; } }
        /// <summary>
        /// Click counts per good id for the current opening; cleared in OnEnable.
        /// </summary>
        private readonly Dictionary<string, int> _interests = new Dictionary<string, int>();

        private UIWidget[] _widgets;

        protected override void Awake()
        {
            base.Awake();

            _wasFirstPurchase = IsFirstPurchase;
            MonoBehaviourUtils.LogInfo(this, "num of purchases: {0}, is first {1}", Share.Client.User.Journal.Counter(UserJournalCounter.PurchasesMade), _wasFirstPurchase);
            if (DevelopManager.IsMobile)
            {
                SetEntries(_wasFirstPurchase, SocialBuyLot.AndroidGold1, SocialBuyLot.AndroidGold2, SocialBuyLot.AndroidGold3, SocialBuyLot.AndroidGold4,
                    SocialBuyLot.AndroidGold5, SocialBuyLot.AndroidGold6, SocialBuyLot.AndroidGold7);
            }
            else
            {
                SetEntries(_wasFirstPurchase, SocialBuyLot.gold1, SocialBuyLot.gold2, SocialBuyLot.gold3, SocialBuyLot.gold4,
                    SocialBuyLot.gold5, SocialBuyLot.gold6, SocialBuyLot.gold7);
            }

           // Collected once so that UpdatePanel can re-anchor every child widget after the border
           // height changes.
           _widgets = GetComponentsInChildren<UIWidget>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _interests.Clear();
            _openTime = DateTime.UtcNow;
        }

        private void Update()
        {
            // Comparing against the cached flag means a purchase that completes while the panel is
            // open switches the layout once, not on every frame.
            if (_wasFirstPurchase != IsFirstPurchase) UpdatePanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Share.Socnet != null)
            {
                Share.Client.Garage.CloseShop(DateTime.UtcNow - _openTime, _interests);
                if (Share.GarageScene != null)
                {
                    Share.GarageScene.UpdateGUI();
                }
            }
            StatManager.OnClosePanel(StatManager.PanelType.ShopPanel);
        }

        private void SetEntries(bool isFirstPurchase, params SocialBuyLot[] lots)
        {
            // Extra lots or extra entries are ignored, and only the first min(lots, entries) pairs
            // are set.
            var len = Math.Min(lots.Length, _entries.Length);
            for (var i = 0; i < len; i++) _entries[i].Set(lots[i], isFirstPurchase);
        }

        public void OnError()
        {
        }

        public void OnSuccess()
        {
            // A successful purchase closes the panel, which also runs OnDisable and its close
            // reporting.
            gameObject.SetActive(false);
            if (Share.GarageScene) Share.GarageScene.UpdateGUI();
        }

        public void OnOpenShopEntry(RealGood good)
        {
            if (_interests.ContainsKey(good.Id)) _interests[good.Id]++;
            else _interests[good.Id] = 1;
        }

        public override void UpdatePanel()
        {
            _wasFirstPurchase = IsFirstPurchase;
            GUIUtils.SetActive(_wasFirstPurchase, _firstPurchaseBanner, _firstPurchaseLabel);
            _borders.height = _wasFirstPurchase ? _expandedStateHeight : _compressedStateHeight;
            foreach (var entry in _entries)
            {
                entry.UpdateEntry(_wasFirstPurchase);
            }

            foreach (var widget in _widgets)
            {
                widget.ResetAndUpdateAnchors();
            }
        }
    }
}
