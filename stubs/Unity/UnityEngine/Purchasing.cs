// Stand-in for Unity IAP (UnityEngine.Purchasing, .Extension, .Security): no store is reached; products come from the builder, none has a receipt, every purchase fails.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class PayoutDefinition
    {
        /// <summary>
        /// Keeps only subtype and data. Unity's PayoutDefinition also exposes the type and quantity
        /// given here.
        /// </summary>
        public PayoutDefinition(string typeString, string subtype, double quantity, string data)
        {
            this.subtype = subtype;
            this.data = data;
        }

        public string subtype { get; }
        public string data { get; }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// Drops type and enabled. Unity's ProductDefinition exposes both.
        /// </summary>
        public ProductDefinition(string id, string storeSpecificId, ProductType type, bool enabled = true, IEnumerable<PayoutDefinition> payouts = null)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.payouts = (payouts ?? new PayoutDefinition[0]).ToList();
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public IEnumerable<PayoutDefinition> payouts { get; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Drops currencyCode and localizedPrice. Unity's metadata also exposes the ISO currency
        /// code and the decimal price.
        /// </summary>
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // The metadata is made up: the title is the product id, the price string, description
            // and currency are empty, and the price is 0. Unity fills these from the store.
            metadata = new ProductMetadata("", definition.id, "", "", 0);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt => null;
        public bool hasReceipt => false;
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product[] all => products;
    }

    public class PurchaseEventArgs
    {
        /// <summary>
        /// Has no setter, so the purchased product is always null here. Unity sets it to the
        /// product being bought.
        /// </summary>
        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();

        public void Configure(IPurchasingBinder binder)
        {
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly HashSet<ProductDefinition> definitions = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IEnumerable<PayoutDefinition> payouts)
        {
            definitions.Add(new ProductDefinition(id, id, type, true, payouts));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The controller lists the builder's products; no product has a receipt and a purchase fails as unavailable.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized runs before Initialize returns. Unity reports initialization later,
            // once the store has answered.
            listener.OnInitialized(new NoStoreController(listener, builder.definitions), new NoExtensions());
        }

        class NoStoreController : IStoreController
        {
            readonly IStoreListener listener;

            public NoStoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions.Select(d => new Product(d)));
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
        }

        class NoExtensions : IExtensionProvider
        {
            /// <summary>
            /// Gives null for any extension interface, so a caller asking for IAppleExtensions gets
            /// null. Unity returns the active store's extension.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => default(T);
        }
    }

    public class LocalizedProductDescription
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class ProductCatalogPayout
    {
        public string typeString { get; set; }
        public string subtype { get; set; }
        public double quantity { get; set; }
        public string data { get; set; }
    }

    public class ProductCatalogItem
    {
        public string id { get; set; }
        public ProductType type { get; set; }
        public LocalizedProductDescription defaultDescription { get; set; } = new LocalizedProductDescription();
        public IList<ProductCatalogPayout> Payouts { get; set; } = new List<ProductCatalogPayout>();
    }

    // The default catalog is the front end's Resources/IAPProductCatalog.json, embedded in its assembly.
    public class ProductCatalog
    {
        public ICollection<ProductCatalogItem> allProducts { get; set; } = new List<ProductCatalogItem>();

        public static ProductCatalog LoadDefaultCatalog()
        {
            using (var stream = typeof(ProductCatalog).Assembly.GetManifestResourceStream("IAPProductCatalog.json"))
            {
                var options = new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                options.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
                return System.Text.Json.JsonSerializer.Deserialize<ProductCatalog>(stream, options);
            }
        }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (ProductCatalogItem item in catalog.allProducts)
            {
                builder.AddProduct(item.id, item.type, item.Payouts.Select(p => new PayoutDefinition(p.typeString, p.subtype, p.quantity, p.data)));
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public class ProductDescription
    {
        public ProductDescription(string id, ProductMetadata metadata, string receipt, string transactionId)
        {
        }
    }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
        }
    }

    public interface IStoreCallback
    {
        void OnProductsRetrieved(List<ProductDescription> products);
        void OnPurchaseSucceeded(string storeSpecificId, string receipt, string transactionIdentifier);
        void OnPurchaseFailed(PurchaseFailureDescription desc);
    }

    public interface IStore
    {
        void Initialize(IStoreCallback callback);
        void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
        void Purchase(ProductDefinition product, string developerPayload);
        void FinishTransaction(ProductDefinition product, string transactionId);
    }

    public interface ICatalogProvider
    {
        void FetchProducts(Action<HashSet<ProductDefinition>> callback);
    }

    public interface IPurchasingBinder
    {
        void RegisterStore(string name, IStore store);
        void SetCatalogProvider(ICatalogProvider provider);
    }

    public interface IPurchasingModule
    {
        void Configure(IPurchasingBinder binder);
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message = "Invalid receipt") : base(message)
        {
        }
    }

    // Without store keys every receipt is rejected.
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException();
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
