/*
 * Wraps Unity IAP in a single persistent instance that initializes purchasing from the default
 * product catalog, validates receipts and forwards purchase results to callers. Awake starts
 * UnityPurchasing.Initialize; until OnInitialized stores the store controller, Initialized is
 * false and product lookups return nothing. BuyProduct keeps the caller's callbacks in static
 * fields, and the IStoreListener handlers invoke them when the store reports back. Receipts that
 * pass validation are cached per product. Steam purchases are checked when the app resumes or
 * regains focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Handelabra.OneDeckDungeon.View
{
    public class DLCManager : MonoBehaviour, IStoreListener
    {
        [NonSerialized]
        private static DLCManager s_instance;

        /// <summary>
        /// Set only by OnInitialized; its presence is what Initialized reports.
        /// </summary>
        private static IStoreController _controller;
        /// <summary>
        /// Obtained only on iPhone; restores and deferred-purchase notices depend on it.
        /// </summary>
        private static IAppleExtensions _appleExtension;

        /// <summary>
        /// Only one set of purchase callbacks is held: a second BuyProduct call replaces the first
        /// call's callbacks.
        /// </summary>
        private static Action<PurchaseEventArgs, bool> _purchaseSuccessCallback;
        private static Action<Product, PurchaseFailureReason> _purchaseFailureCallback;
        private static Action<Product> _purchaseDeferredCallback;

        public static bool Initialized
        {
            get { return _controller != null; }
        }

        /// <summary>
        /// Null until initialization fails; PurchasePanel reads it with Initialized to tell loading
        /// apart from failure.
        /// </summary>
        public static InitializationFailureReason? InitializationFailureReason { get; private set; }

        private static DLCManager Instance
        {
            get
            {
                // With no instance yet, a new GameObject gets the component, and its Awake sets
                // s_instance.
                return s_instance ?? (new GameObject("DLCManager")).AddComponent<DLCManager>();
            }
        }

        void Awake()
        {
            // A second DLCManager destroys its own GameObject and starts no initialization, so
            // purchasing is set up once.
            if (s_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            s_instance = this;
            DontDestroyOnLoad(gameObject);

            // KeyChain is initialized before purchasing starts; the payout cache reads and writes
            // through it.
            KeyChain.Initialize();

            StandardPurchasingModule module = StandardPurchasingModule.Instance();

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
            ProductCatalog productCatalog = ProductCatalog.LoadDefaultCatalog();

            IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, productCatalog);
            // The result arrives later through OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public static IEnumerable<Product> PurchasedProducts
        {
            get
            {
                if (_controller != null)
                {
                    // The filter is lazy, so each enumeration runs HasValidReceipt again, which
                    // answers from its cache for products already validated.
                    return _controller.products.all.Where(HasValidReceipt);
                }
                else
                {
                    return new List<Product>();
                }
            }
        }

        private static IEnumerable<string> GetKeyChainPayoutCache()
        {
            string cache = KeyChain.GetString(PayoutCacheKey, string.Empty);
            string[] split = cache.Split(',');
            return split;
        }

        private static void UpdateKeyChainPayoutCache(Product product)
        {
            // Existing and new payout data are merged in a set, so each entry is stored once in
            // the comma-separated string.
            IEnumerable<string> existing = GetKeyChainPayoutCache();
            HashSet<string> set = new HashSet<string>(existing);

            foreach (var payout in product.definition.payouts)
            {
                set.Add(payout.data);
            }

            KeyChain.SetString(PayoutCacheKey, set.ToRecursiveString(","));
        }

        /// <summary>
        /// Returns the first product without a receipt that has a payout matching both subtype and
        /// identifier, or null before initialization or when none matches.
        /// </summary>
        public static Product FindProductToPurchase(string subtype, string identifier)
        {
            Product product = null;

            if (_controller != null)
            {
                bool hasReceipt(Product p) { return !p.hasReceipt; }
                var results1 = _controller.products.all.Where(hasReceipt);

                bool containsPayout(Product p) { return p.definition.payouts.Any(x => x.subtype == subtype && x.data == identifier); }
                var results2 = results1.Where(containsPayout);

                product = results2.FirstOrDefault();
            }

            return product;
        }

        private const string PayoutCacheKey = "PayoutCache";
        /// <summary>
        /// Holds products that passed validation; failed checks are not stored, so those products
        /// are validated again on each call.
        /// </summary>
        private static HashSet<Product> _validProducts = new HashSet<Product>();

        public static void BuyProduct(Product product, Action<PurchaseEventArgs, bool> successCallback, Action<Product, PurchaseFailureReason> failureCallback, Action<Product> deferredCallback)
        {
            _purchaseSuccessCallback = successCallback;
            _purchaseFailureCallback = failureCallback;
            _purchaseDeferredCallback = deferredCallback;

            _controller.InitiatePurchase(product);
        }

        public static bool HasValidReceipt(Product product)
        {
            if (_validProducts.Contains(product))
            {
                return true;
            }

            bool isValid = false;

            if (product.hasReceipt)
            {
                // The validator checks the receipt against the Google Play and Apple tangle data
                // and this app's identifier.
                var validator = new CrossPlatformValidator(
                    GooglePlayTangle.Data(),
                    AppleTangle.Data(),
                    Application.identifier);

                try
                {
                    // Validate throws IAPSecurityException for a receipt it rejects, which the
                    // catch below turns into false.
                    IPurchaseReceipt[] receipts = validator.Validate(product.receipt);
                    Debug.Log("Receipt is valid. Contents:");

                    foreach (var receipt in receipts)
                    {
                        Debug.Log(receipt.productID);
                        Debug.Log(receipt.purchaseDate);
                        Debug.Log(receipt.transactionID);

                        // A receipt that validates still counts only if one of its entries names
                        // this product's store-specific ID.
                        if (receipt.productID == product.definition.storeSpecificId)
                        {
                            Debug.Log("Found matching product ID");
                            isValid = true;
                        }
                    }
                }
                catch (IAPSecurityException ex)
                {
                    Debug.LogWarning("Invalid receipt, not unlocking content");
                    Debug.LogException(ex);
                    isValid = false;
                }
            }

            if (isValid)
            {
                _validProducts.Add(product);
            }

            return isValid;
        }

        /// <summary>
        /// Restoring goes only through the Apple extension; without it the callback is never
        /// called.
        /// </summary>
        public static void RestorePurchases(Action<bool> callback)
        {
            if (_appleExtension != null)
            {
                _appleExtension.RestoreTransactions(callback);
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // On resume (pauseStatus false), the Steam store, if present, is asked to check for
            // purchases.
            if (!pauseStatus && SteamStore.Instance != null)
            {
                SteamStore.Instance.CheckForPurchase();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus && SteamStore.Instance != null)
            {
                SteamStore.Instance.CheckForPurchase();
            }
        }

        //
        // --- IStoreListener
        // 

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Storing the controller is what makes Initialized true; PurchasePanel polls that in
            // Update.
            Debug.Log("DLCManager.OnInitialized");

            _controller = controller;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _appleExtension = extensions.GetExtension<IAppleExtensions>();

                if (_appleExtension != null)
                {
                    // Deferred purchases reach the caller's deferred callback, which is not
                    // cleared after use.
                    _appleExtension.RegisterPurchaseDeferredListener(product => {

                        if (_purchaseDeferredCallback != null)
                        {
                            _purchaseDeferredCallback(product);
                        }
                    });
                }
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("OnInitializeFailed: " + error);
            InitializationFailureReason = error;
        }

        /// <summary>
        /// The failure callback fires once and is cleared; the success callback from the same
        /// purchase stays set until replaced.
        /// </summary>
        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogWarning("OnPurchaseFailed: " + p);

            if (_purchaseFailureCallback != null)
            {
                _purchaseFailureCallback(i, p);
                _purchaseFailureCallback = null;
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("DLCManager.ProcessPurchase");

            // The product is validated before the caller hears of it, and the caller receives the
            // result as a bool.
            bool success = HasValidReceipt(e.purchasedProduct);

            if (_purchaseSuccessCallback != null)
            {
                _purchaseSuccessCallback(e, success);
                _purchaseSuccessCallback = null;
            }

            // Complete is returned whether validation passed or not, so the store treats the
            // transaction as finished.
            return PurchaseProcessingResult.Complete;
        }
    }
}
