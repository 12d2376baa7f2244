// Stand-in for the Unity engine's IAP service (UnityEngine.Purchasing, Unity IAP 1.x): only the
// members the project uses. There is no store on this machine: billing answers unpaid.
// UnityPurchasing.Initialize reports OnInitializeFailed(PurchasingUnavailable), and a purchase
// never succeeds on its own. A test's own call can change that through the stand-in-only
// UnityPurchasing.StandInBillingAvailable (Initialize then reports OnInitialized with the
// configured products) and UnityPurchasing.StandInPurchasesSucceed (InitiatePurchase then calls
// ProcessPurchase with a receipt naming its transaction and product instead of OnPurchaseFailed).
// Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3,
        UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7
    }

    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        /// <summary>
        /// Always true in this stub, whereas Unity IAP's ProductDefinition reports the enabled
        /// value it was constructed with.
        /// </summary>
        public bool enabled { get { return true; } }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public ProductMetadata() : this(string.Empty, string.Empty, string.Empty, string.Empty, 0m) { }

        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public override string ToString() { return definition.id; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(IEnumerable<Product> products) { _products = new List<Product>(products); }

        public Product[] all { get { return _products.ToArray(); } }
        public HashSet<Product> set { get { return new HashSet<Product>(_products); } }

        public Product WithID(string id) { return _products.FirstOrDefault(p => p.definition.id == id); }

        public Product WithStoreSpecificID(string id) { return _products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RefreshAppReceipt(Action<string> successCallback, Action errorCallback);
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IMicrosoftConfiguration : IStoreConfiguration
    {
        bool useMockBillingSystem { get; set; }
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
        bool canMakePayments { get; }
    }

    // Every store's configuration and extension in one plain object.
    internal sealed class StandInStore : IGooglePlayConfiguration, IMicrosoftConfiguration, IAppleConfiguration, IAppleExtensions
    {
        public string PublicKey;
        public Action<Product> DeferredListener;

        public void SetPublicKey(string key) { PublicKey = key; }
        public bool useMockBillingSystem { get; set; }
        /// <summary>
        /// In this stub appReceipt is always empty and RefreshAppReceipt always takes the error
        /// callback. RestoreTransactions only reports StandInBillingAvailable and replays no
        /// purchase, whereas Unity's Apple extension sends restored transactions to
        /// ProcessPurchase.
        /// </summary>
        public string appReceipt { get { return string.Empty; } }
        public bool canMakePayments { get { return UnityPurchasing.StandInBillingAvailable; } }
        public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback) { if (errorCallback != null) errorCallback(); }
        public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(UnityPurchasing.StandInBillingAvailable); }
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { DeferredListener = callback; }
    }

    public class ConfigurationBuilder
    {
        internal readonly StandInStore Store = new StandInStore();
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module) { this.module = module; }

        internal IPurchasingModule module { get; private set; }

        public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(_products); } }

        /// <summary>
        /// Only the first module is kept and the modules in rest are ignored, unlike Unity IAP,
        /// which takes every module passed.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (Store is T) return (T)(object)Store;
            throw new ArgumentException("No binding for configuration type " + typeof(T));
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string specific = storeIDs != null ? storeIDs.First() : null;
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, specific ?? id, type));
            return this;
        }

        internal List<ProductDefinition> Definitions { get { return _products; } }
    }

    // Store-specific product ids (the stand-in uses the first one given).
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) _ids[store] = id;
        }

        internal string First() { return _ids.Values.FirstOrDefault(); }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _ids.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null) _instance = new StandardPurchasingModule();
            return _instance;
        }

        public bool useFakeStoreUIMode { get; set; }

        /// <summary>
        /// Empty in this stub, so no store is bound. Unity's StandardPurchasingModule registers the
        /// platform's stores here.
        /// </summary>
        public override void Configure() { }
    }

    public static class UnityPurchasing
    {
        // Stand-in only: set by a test's own call. Whether a store answers at all (false: Initialize
        // reports PurchasingUnavailable) ...
        public static bool StandInBillingAvailable { get; set; }

        // ... and whether a purchase goes through (false: OnPurchaseFailed with PaymentDeclined).
        public static bool StandInPurchasesSucceed { get; set; }

        public static void StandInReset()
        {
            StandInBillingAvailable = false;
            StandInPurchasesSucceed = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            if (builder == null) throw new ArgumentNullException("builder");
            if (!StandInBillingAvailable)
            {
                Debug.Log("[IAP stand-in] No store on this machine: purchasing unavailable.");
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            if (builder.Definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInController controller = new StandInController(listener, builder);
            listener.OnInitialized(controller, controller);
        }

        private sealed class StandInController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;
            private readonly StandInStore _store;
            private readonly ProductCollection _products;
            private static int _transactions;

            public StandInController(IStoreListener listener, ConfigurationBuilder builder)
            {
                _listener = listener;
                _store = builder.Store;
                // Every product gets the same fixed price, currency and description, with its id
                // as the title, and is always available to purchase. Unity IAP fills this metadata
                // from the store's catalogue.
                _products = new ProductCollection(builder.Definitions.Select(d =>
                    new Product(d, new ProductMetadata("$0.99", d.id, string.Empty, "USD", 0.99m), true)));
            }

            public ProductCollection products { get { return _products; } }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (_store is T) return (T)(object)_store;
                throw new ArgumentException("No extension of type " + typeof(T));
            }

            public void InitiatePurchase(Product product, string payload)
            {
                if (product == null) return;
                if (!product.availableToPurchase || _products.WithID(product.definition.id) == null)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!StandInBillingAvailable || !StandInPurchasesSucceed)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                _transactions++;
                product.transactionID = "stand-in-" + _transactions;
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"ProductId\":\"" + product.definition.storeSpecificId + "\",\"Payload\":\"" + (payload ?? string.Empty) + "\"}";
                PurchaseProcessingResult result = _listener.ProcessPurchase(new PurchaseEventArgs(product));
                // A Pending result is not remembered: a later Initialize redelivers nothing, as
                // Unity IAP would for unfinished transactions, and ConfirmPendingPurchase below
                // only clears the receipt.
                if (result == PurchaseProcessingResult.Complete) product.receipt = null;
            }

            public void InitiatePurchase(string productId, string payload)
            {
                Product product = _products.WithID(productId) ?? _products.WithStoreSpecificID(productId);
                if (product == null)
                {
                    product = new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata(), false);
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                InitiatePurchase(product, payload);
            }

            public void InitiatePurchase(Product product) { InitiatePurchase(product, string.Empty); }

            public void InitiatePurchase(string productId) { InitiatePurchase(productId, string.Empty); }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) product.receipt = null;
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
        void Configure();
    }

    public interface IStoreConfiguration { }

    public interface IStoreExtension { }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
        public abstract void Configure();
    }
}
