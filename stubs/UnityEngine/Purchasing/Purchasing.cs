// Stand-in for Unity IAP (UnityEngine.Purchasing; no store is available here): a billing service that answers unpaid.
// Initialization succeeds with the configured products, priced like Unity's own fake store, and every purchase fails
// with PaymentDeclined; both answers come at the end of the frame, as a store answers later.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored; in Unity they choose which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (m_products.All(p => p.id != id)) m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>
    /// Unity's ProductMetadata also carries localizedTitle, localizedDescription, isoCurrencyCode
    /// and localizedPrice, while only the price string exists here.
    /// </summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition d)
        {
            definition = d;
            metadata = new ProductMetadata { localizedPriceString = "$0.01" };
        }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here, whereas a real store can report a product as not available.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; }
    }

    /// <summary>
    /// Empty here, whereas Unity's IExtensionProvider offers GetExtension&lt;T&gt; for
    /// store-specific extensions.
    /// </summary>
    public interface IExtensionProvider { }
    /// <summary>
    /// Unity's IStoreController also has ConfirmPendingPurchase and FetchAdditionalProducts, which
    /// are absent here.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener m_listener;
            public ProductCollection products { get; internal set; }
            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
            public void InitiatePurchase(Product product)
            {
                // No payment can be taken here: the purchase is declined and nothing is granted.
                var reason = product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined;
                Debug.Log($"Purchasing: {product?.definition.id} failed, {reason}");
                Engine.s_endOfFrame.Add(() => m_listener.OnPurchaseFailed(product, reason));
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { m_listener = listener, products = new ProductCollection(builder.m_products.Select(d => new Product(d)).ToArray()) };
            Engine.s_endOfFrame.Add(() =>
            {
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }
}
