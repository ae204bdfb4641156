/*
 * Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt here.
 * Initialisation gives each product asked for a price (0.99 USD, 1.99 USD, ... in the order added)
 * and reports to the listener on the next HostLoop frame. It takes no payment: every purchase,
 * promoted ones included, fails as unpaid (PaymentDeclined). Only the members the project calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum AppleStorePromotionVisibility { Default, Hide, Show }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IStoreConfiguration { }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback);
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
        void ContinuePromotionalPurchases();
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; set; }
        public string receipt { get; set; }
        public AppleStorePromotionVisibility promotionVisibility { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;
        internal ProductCollection(List<Product> products) { _products = products; }
        public Product[] all => _products.ToArray();
        public Product WithID(string id) => _products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder : IAppleConfiguration
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        internal Action<Product> PromotionInterceptor;

        /// <summary>
        /// The module arguments are ignored here and a fresh, empty builder is returned; in Unity
        /// IAP the module picks the store that the products are sent to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) => new ConfigurationBuilder();

        /// <summary>
        /// This stub hands back the builder itself for any requested type, so only
        /// IAppleConfiguration can be obtained; in Unity IAP the purchasing module supplies each
        /// store's configuration.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration => (T)(object)this;

        public void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback) => PromotionInterceptor = callback;

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store of the last initialisation (host hook: PromotePurchase).</summary>
        public static StandInStore Store { get; private set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder);
            NextFrame(() =>
            {
                if (builder.Products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                Store = store;
                listener.OnInitialized(store, store);
            });
        }

        internal static void NextFrame(Action action)
        {
            Action once = null;
            once = () => { HostLoop.OnFrame -= once; action(); };
            HostLoop.OnFrame += once;
        }
    }

    /// <summary>The store's controller and its Apple extensions; takes no payment.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;
        private readonly Action<Product> _interceptor;
        private readonly List<Product> _held = new List<Product>();

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            _interceptor = builder.PromotionInterceptor;
            products = new ProductCollection(builder.Products.Select((d, i) => new Product
            {
                definition = d,
                availableToPurchase = true,
                metadata = new ProductMetadata
                {
                    localizedPrice = 0.99m + i,
                    localizedPriceString = (0.99m + i).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " USD",
                    isoCurrencyCode = "USD"
                }
            }).ToList());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            UnityPurchasing.NextFrame(() =>
            {
                if (product == null) Debug.LogError("Purchasing stand-in: unknown product " + productId);
                _listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
            });
        }

        /// <summary>
        /// The body is empty here; in Unity IAP this call completes a pending transaction with the
        /// store.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        /// <summary>
        /// The stub only records the visibility on the product; Unity IAP passes it on to the App
        /// Store.
        /// </summary>
        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible) => product.promotionVisibility = visible;

        /// <summary>Host hook: the store promotes a product, as a store page purchase would.</summary>
        public void PromotePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (_interceptor == null) { InitiatePurchase(productId); return; }
            _held.Add(product);
            _interceptor(product);
        }

        public void ContinuePromotionalPurchases()
        {
            foreach (var product in _held) InitiatePurchase(product.definition.id);
            _held.Clear();
        }
    }
}
