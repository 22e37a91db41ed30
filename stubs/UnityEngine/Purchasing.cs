// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reachable here, so initialisation always fails
// with PurchasingUnavailable (on the next frame, as the real service answers later) and nothing is ever paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode { get; } = "";
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always false in this stub, while Unity IAP reports whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => false;
        public bool hasReceipt => false;
        public string receipt => null;
        public string transactionID => null;
    }

    public class ProductCollection
    {
        readonly Product[] m_All;
        internal ProductCollection(IEnumerable<Product> all) { m_All = all.ToArray(); }
        public Product[] all => m_All;
        public Product WithID(string id) => m_All.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IGooglePlayConfiguration : Extension.IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule : Extension.IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        sealed class GooglePlay : IGooglePlayConfiguration { public void SetPublicKey(string key) { } }
        readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// The modules passed in are ignored here.
        /// </summary>
        public static ConfigurationBuilder Instance(Extension.IPurchasingModule first, params Extension.IPurchasingModule[] rest) => new ConfigurationBuilder();
        public HashSet<ProductDefinition> products => m_Products;
        public T Configure<T>() where T : Extension.IStoreConfiguration => (T)(object)new GooglePlay();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("UnityPurchasing: no store is reachable, purchasing unavailable");
            Action step = null;
            step = () => { World.operationSteps.Remove(step); listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable); };
            World.operationSteps.Add(step);
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
}
