// Stands in for Unity IAP (UnityEngine.Purchasing) and the store behind it (Google Play or the App Store).
// Only what IAPManager calls. The store answers every purchase unpaid unless a test has called
// StandInStore.ApproveNextPurchase(); it keeps the purchases it approved, by player, and the receipts it issued.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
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

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>
    /// Unity IAP also has Consumable and Subscription product types; this stub offers only
    /// NonConsumable.
    /// </summary>
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public static class GooglePlay
    {
        public static string Name { get { return "GooglePlay"; } }
    }

    public static class AppleAppStore
    {
        public static string Name { get { return "AppleAppStore"; } }
    }

    /// <summary>The store the app runs against: the App Store on Apple platforms, Google Play otherwise.</summary>
    public class StandardPurchasingModule
    {
        internal string storeName;

        public static StandardPurchasingModule Instance()
        {
            bool apple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
            return new StandardPurchasingModule { storeName = apple ? AppleAppStore.Name : GooglePlay.Name };
        }
    }

    /// <summary>Store-specific product IDs by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, string storeName)
        {
            byStore[storeName] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return byStore.GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal StandardPurchasingModule module;
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder { module = module };
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            if (!storeIDs.byStore.TryGetValue(module.storeName, out storeId))
            {
                storeId = id;
            }
            products.Add(new ProductDefinition { id = id, storeSpecificId = storeId, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
        public string receipt;
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: the listener gets a controller holding the configured products,
        /// those the store's records show as owned already carrying their receipt.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unity IAP initializes asynchronously and reports back later, but this stub calls
            // OnInitialized or OnInitializeFailed before returning. It fails only when no product
            // was configured.
            string storeName = builder.module.storeName;
            Console.WriteLine("[store] " + storeName + ": initialize with " + builder.products.Count + " product(s)");
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            StandInStoreController controller = new StandInStoreController { listener = listener, storeName = storeName };
            foreach (ProductDefinition definition in builder.products)
            {
                Product product = new Product { definition = definition, availableToPurchase = true };
                StandInStore.owned.TryGetValue(StandInStore.Key(storeName, definition.storeSpecificId), out product.receipt);
                controller.products.all.Add(product);
            }
            listener.OnInitialized(controller, controller);
        }
    }

    class StandInStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal IStoreListener listener;
        internal string storeName;
        ProductCollection productCollection = new ProductCollection();

        public ProductCollection products { get { return productCollection; } }

        /// <summary>
        /// Unity IAP answers a purchase on a later frame, but this stub calls OnPurchaseFailed or
        /// ProcessPurchase before returning. An owned product fails as DuplicateTransaction and an
        /// unapproved one as PaymentDeclined.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            string storeId = product.definition.storeSpecificId;
            Console.WriteLine("[store] " + storeName + ": asked to buy " + storeId);
            if (StandInStore.owned.ContainsKey(StandInStore.Key(storeName, storeId)))
            {
                Console.WriteLine("[store] " + storeId + " is owned already");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                return;
            }
            if (!StandInStore.approveNext)
            {
                Console.WriteLine("[store] " + storeId + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            StandInStore.approveNext = false;
            product.receipt = StandInStore.Issue(storeName, storeId);
            Console.WriteLine("[store] " + storeId + " paid, receipt " + product.receipt);
            // The returned result is ignored. Unity IAP keeps a transaction pending when
            // ProcessPurchase returns Pending, a value this stub's enum lacks.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Hands back the controller itself for any extension type it implements, such as
            // IAppleExtensions, and default (null) for others, whatever the store.
            return this is T extension ? extension : default(T);
        }

        /// <summary>Delivers again, through ProcessPurchase, every configured product the store's
        /// records show as owned.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            // Runs for either store, whereas Unity IAP's IAppleExtensions restores only on Apple
            // platforms. Each owned product reaches ProcessPurchase synchronously before the
            // callback gets true.
            Console.WriteLine("[store] " + storeName + ": asked to restore transactions");
            foreach (Product product in productCollection.all)
            {
                string receipt;
                if (StandInStore.owned.TryGetValue(StandInStore.Key(storeName, product.definition.storeSpecificId), out receipt))
                {
                    Console.WriteLine("[store] restoring " + product.definition.storeSpecificId);
                    product.receipt = receipt;
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
            }
            callback(true);
        }
    }

    /// <summary>The store's own records. Tests alone call ApproveNextPurchase.</summary>
    public static class StandInStore
    {
        internal static bool approveNext;
        /// <summary>Receipt text to what it records.</summary>
        internal static Dictionary<string, IssuedReceipt> issued = new Dictionary<string, IssuedReceipt>();
        /// <summary>The player's account (its PlayerPrefs file), store and store-specific product ID to
        /// the receipt of its purchase. Kept in memory across starts of the app.</summary>
        internal static Dictionary<string, string> owned = new Dictionary<string, string>();

        /// <summary>For tests only: the next purchase asked of the store is paid for.</summary>
        public static void ApproveNextPurchase()
        {
            Console.WriteLine("[store] the next purchase will be paid");
            approveNext = true;
        }

        internal static string Key(string storeName, string storeId)
        {
            return PlayerPrefs.FilePath + "/" + storeName + "/" + storeId;
        }

        internal static string Issue(string storeName, string storeId)
        {
            IssuedReceipt record = new IssuedReceipt
            {
                Store = storeName,
                TransactionID = storeName + "." + (issued.Count + 1),
                ProductID = storeId,
                AppID = Application.identifier,
                PurchaseDate = DateTime.UtcNow
            };
            string receipt = JsonConvert.SerializeObject(record);
            issued[receipt] = record;
            owned[Key(storeName, storeId)] = receipt;
            return receipt;
        }

        internal class IssuedReceipt
        {
            public string Store;
            public string TransactionID;
            public string ProductID;
            public string AppID;
            public DateTime PurchaseDate;
        }
    }
}
