#if UNITY_5
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Nexus.MiniJSON;
using UnityClient.Configs;
using UnityClient.Social;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace UnityClient.Managers
{
    public class StoreManager : IStoreListener
    {
        public static StoreManager Instance { get; private set; }

        private const string GooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;
        private static bool _purchaseProcessing;
        private Dictionary<string, string> _pending;

        private static readonly SocialBuyLot[] ConsumableGooglePlayLots =
        {
            SocialBuyLot.AndroidGold1,
            SocialBuyLot.AndroidGold2,
            SocialBuyLot.AndroidGold3,
            SocialBuyLot.AndroidGold4,
            SocialBuyLot.AndroidGold5,
            SocialBuyLot.AndroidGold6,
            SocialBuyLot.AndroidGold7,
            SocialBuyLot.AndroidGoldFirst1,
            SocialBuyLot.AndroidGoldFirst2,
            SocialBuyLot.AndroidGoldFirst3,
            SocialBuyLot.AndroidGoldFirst4,
            SocialBuyLot.AndroidGoldFirst5,
            SocialBuyLot.AndroidGoldFirst6, 
            SocialBuyLot.AndroidGoldFirst7
        };

        private StoreManager()
        {
            Share.Client.Garage.PurchaseProcessed += PurchaseProcessed;
        }

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            var sb = new StringBuilder();
            foreach (var product in controller.products.all)
                sb.AppendLine(product.definition.id);
            GameManager.Instance.LogInfo("Store initialized, available products:\n{0}", sb.ToString());
            _storeController = controller;
            _storeExtensionProvider = extensions;
            ConfirmPendingPurchases();
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            GameManager.Instance.LogWarn("Store initialized failed, error {0}", error);
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    GameManager.Instance.LogError("App not known initialize store failure");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    break;
                default:
                    GameManager.Instance.LogError("Unexpected error received on store initialization: {0}", error);
                    break;
            }
        }

        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
        {
            if (Share.Client.User == null)
            {
                GameManager.Instance.LogInfo("Try to process purchase with receipt {0} while user is null", e.purchasedProduct.receipt);
                return PurchaseProcessingResult.Complete;
            }

            GameManager.Instance.LogInfo("ProcessPurchase, item {0}, receipt {1}", e.purchasedProduct.definition.id, e.purchasedProduct.receipt);

            _purchaseProcessing = false;
            if (_pending == null)
                _pending = new Dictionary<string, string>();

            var orderId = e.purchasedProduct.transactionID;
            if (orderId == string.Empty && DevelopManager.TestPurchasesAllowed)
            {
                GameManager.Instance.LogInfo("Fixing orderId for the test purchase");
                try
                {
                    var receipt = (IDictionary<string, object>)Json.Deserialize(e.purchasedProduct.receipt);
                    var payload = (IDictionary<string, object>)Json.Deserialize((string)receipt["Payload"]);
                    var json = (IDictionary<string, object>)Json.Deserialize((string)payload["json"]);
                    orderId = (string)json["purchaseToken"];

                    var x = Json.Deserialize((string)json["developerPayload"]);
                    var developerPayload = (IDictionary<string, object>)x;
                    var purchaseId = (string)developerPayload["id"];
                    GameManager.Instance.LogDebug("parsed developer payload {0}, count entries {1}, id {2}", x, developerPayload.Count, purchaseId);
                }
                catch (Exception exc)
                {
                    GameManager.Instance.LogError("Exception while getting order id for test purchase, receipt: {0}, exc: {1}",
                        e.purchasedProduct.hasReceipt ? e.purchasedProduct.receipt : "none", exc);
                }
            }
            else if (orderId == string.Empty)
                GameManager.Instance.LogWarn("Processing purchase without orderId, but test purchases not allowed");

            GameManager.Instance.LogDebug("Set pending for purchase {0}, product id {1}", orderId, e.purchasedProduct.definition.id);
            _pending[orderId] = e.purchasedProduct.definition.id;

            if (DevelopManager.CurrentPlatform == TargetPlatform.Android)
                Share.Client.Purchase(Common.Net.UserCredentialsType.Android, e.purchasedProduct.receipt);
            return PurchaseProcessingResult.Pending;
        }

        void IStoreListener.OnPurchaseFailed(Product item, PurchaseFailureReason reason)
        {
            if (reason == PurchaseFailureReason.UserCancelled)
                GameManager.Instance.LogInfo("Purchase failed for item {0}, reason {1}", item.definition.id, reason);
            else
                GameManager.Instance.LogWarn("Purchase failed for item {0}, reason {1}", item.definition.id, reason);
            _purchaseProcessing = false;

            var productId = item.definition.id;
            if (_pending != null && _pending.ContainsValue(productId))
            {
                var kvp = _pending.FirstOrDefault(e => e.Value == productId);
                var key = kvp.Key;
                var result = !string.IsNullOrEmpty(key) && _pending.Remove(key);
                GameManager.Instance.LogWarn("Remove failed purchase for item {0} from pending, is success {1}", productId, result);
            }

            ConfirmPendingPurchases();
        }

        private static ConfigurationBuilder GooglePlayConfigurationBuilder()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.Configure<IGooglePlayConfiguration>()
                .SetPublicKey(GooglePlayPublicKey);

            foreach (var lot in ConsumableGooglePlayLots)
                builder.AddProduct(SocialUtils.StringId(lot), ProductType.Consumable);

            return builder;
        }

        private static ConfigurationBuilder GetConfigurationBuilder()
        {
            if (DevelopManager.IsEditor)
                return GooglePlayConfigurationBuilder();

            switch (DevelopManager.CurrentPlatform)
            {
                case TargetPlatform.Android:
                    return GooglePlayConfigurationBuilder();

                case TargetPlatform.Unknown:
                case TargetPlatform.WebPlayerStreamed:
                case TargetPlatform.WebGL:
                default:
                    GameManager.Instance.LogError("unexpected platform to get mobile goods: {0}",
                        DevelopManager.CurrentPlatform);
                    return null;
            }
        }

        public static void Init()
        {
            if (IsInitialized())
                return;

            Instance = new StoreManager();

            var builder = GetConfigurationBuilder();
            GameManager.Instance.LogDebug("init store with products:");
            foreach (var product in builder.products)
                GameManager.Instance.LogDebug("id: {0}", product.id);

            UnityPurchasing.Initialize(Instance, builder);
        }

        public static bool IsInitialized()
        {
            return Instance != null && _storeController != null && _storeExtensionProvider != null;
        }

        public static void BuyProduct(string productId)
        {
            if (IsInitialized())
            {
                if (_purchaseProcessing)
                    GameManager.Instance.LogWarn("Buy product while previous purchasing in progress");

                var product = _storeController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    var developerPayloadDict = new Dictionary<string, object> {{"id", Share.Client.User.Id.ToString()}};
                    var developerPayload = Json.Serialize(developerPayloadDict);
                    GameManager.Instance.LogInfo("Purchasing product {0}, payload {1}", product.definition.id, developerPayload);
                    _storeController.InitiatePurchase(product, developerPayload);
                    _purchaseProcessing = true;
                }
                else
                    GameManager.Instance.LogWarn("BuyProduct fail. Is null: {0}, is available for purchase: {1}", 
                        product == null, product == null ? "-" : product.availableToPurchase.ToString());
            }
            else
                GameManager.Instance.LogWarn("BuyProduct fail: not initialized");
        }

        public static Product ProductInfo(string productId)
        {
            return IsInitialized() ? _storeController.products.WithID(productId) : null;
        }

        private static void ConfirmPendingPurchases()
        {
            GameManager.Instance.LogInfo("Confirm pendings");
            foreach (var product in _storeController.products.all)
                _storeController.ConfirmPendingPurchase(product);
        }

        private void PurchaseProcessed(string order)
        {
            GameManager.Instance.LogInfo("PurchaseProcessed({0})", order);
            string productId;
            if (_pending != null && _pending.TryGetValue(order, out productId))
            {
                var product = _storeController.products.WithID(productId);
                GameManager.Instance.LogDebug("Confirm pending for product id {0}, product {1}", productId, product);
                _storeController.ConfirmPendingPurchase(product);

                _pending.Remove(order);
            }
        }
    }
}
#endif
