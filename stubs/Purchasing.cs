// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing, .Security): a store that answers unpaid; only a test's StandInStore call delivers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : class; }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition { public string id { get; internal set; } public string storeSpecificId { get; internal set; } }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id || p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    // Store-specific ids: { storeId, storeName } entries.
    public class IDs : IEnumerable
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        public IEnumerator GetEnumerator() => byStore.GetEnumerator();
    }

    public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            storeIDs.byStore.TryGetValue(GooglePlay.Name, out string storeId);   // the stand-in store is an Android store
            products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = storeId ?? id }, availableToPurchase = true });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Initialisation succeeds on the next frame with the configured products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitializeFailed is never called in this stub, so initialization cannot fail,
            // while Unity IAP reports failures there, for example when purchasing is unavailable.
            var store = StandInStore.Open(listener, builder.products);
            StandInStore.Later("store ready: " + string.Join(", ", builder.products.all.Select(p => p.definition.id)), () => listener.OnInitialized(store, store));
        }
    }

    // Test API of the stand-in store. Every answer comes on the next frame (Host.Step), as a real store's.
    public static class StandInStore
    {
        static Store current;
        static StandInStore() => Host.Resetting += () => current = null;   // a fresh engine has no store
        internal static readonly byte[] Secret = RandomNumberGenerator.GetBytes(32);

        internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            /// <summary>
            /// In this stub a purchase the game starts always ends in OnPurchaseFailed with
            /// PaymentDeclined on the next frame, while Unity IAP hands it to the store's own
            /// purchase flow; ProcessPurchase comes only from StandInStore.Deliver or
            /// DeliverForged.
            /// </summary>
            public void InitiatePurchase(Product product) => Answer(product, PurchaseFailureReason.PaymentDeclined);
            internal void Answer(Product product, PurchaseFailureReason reason) =>
                Later(product.definition.id + " not bought: " + reason, () => listener.OnPurchaseFailed(product, reason));
            public T GetExtension<T>() where T : class => this as T;
            public void RestoreTransactions(Action<bool> callback) => Later("restore found nothing", () => callback(false));
        }

        internal static Store Open(IStoreListener listener, ProductCollection products)
        {
            return current = new Store { listener = listener, products = products };
        }

        static Store Current => current != null ? current
            : throw new InvalidOperationException("StandInStore: no store; UnityPurchasing.Initialize has not run since Host.Reset");

        // The store calls ProcessPurchase with a receipt that CrossPlatformValidator accepts.
        public static void Deliver(string productId) => Send(productId, Secret, "delivered");

        // The same with a receipt the store did not issue: Validate throws IAPSecurityException.
        public static void DeliverForged(string productId) => Send(productId, RandomNumberGenerator.GetBytes(32), "delivered with a forged receipt");

        // The store calls OnPurchaseFailed for the (first) configured product.
        public static void Fail(PurchaseFailureReason reason) => Current.Answer(Current.products.all[0], reason);

        internal static void Later(string report, Action answer) => Host.Later(() => { Host.Report("purchase", report); answer(); });

        static void Send(string productId, byte[] key, string what)
        {
            var store = Current;
            var product = new Product
            {
                definition = store.products.WithID(productId)?.definition ?? new ProductDefinition { id = productId, storeSpecificId = productId },
                availableToPurchase = true,
                receipt = Receipt(productId, key),
            };
            Later(productId + " " + what, () => store.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
        }

        // "StandInStore|product|bundle id|transaction|ticks|HMAC of the rest"
        static string Receipt(string productId, byte[] key)
        {
            // Unity IAP gives a JSON receipt with Store, TransactionID and Payload; this stub
            // gives this pipe-joined line instead, so code that reads the receipt text itself sees
            // a different format.
            string body = string.Join("|", "StandInStore", productId, Application.identifier, Guid.NewGuid().ToString("N"), DateTime.UtcNow.Ticks);
            return body + "|" + Sign(body, key);
        }

        internal static string Sign(string body, byte[] key) => Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(body)));
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    class StandInReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
        public string transactionID { get; set; }
    }

    // Accepts only receipts the stand-in store issued for this bundle id; the keys are not used.
    public class CrossPlatformValidator
    {
        readonly string bundleId;
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) => bundleId = appBundleId;

        public IPurchaseReceipt[] Validate(string receipt)
        {
            string[] f = (receipt ?? "").Split('|');
            // Unity IAP checks the store's signature with the keys passed in; this stub checks an
            // HMAC under StandInStore.Secret, which is drawn fresh when the type loads, so a
            // receipt kept from an earlier run throws here.
            if (f.Length != 6 || f[2] != bundleId || !long.TryParse(f[4], out long ticks) || !CryptographicOperations.FixedTimeEquals(
                Encoding.ASCII.GetBytes(StandInStore.Sign(string.Join("|", f, 0, 5), StandInStore.Secret)), Encoding.ASCII.GetBytes(f[5])))
                throw new IAPSecurityException("receipt not issued by the store for " + bundleId);
            return new IPurchaseReceipt[] { new StandInReceipt { productID = f[1], transactionID = f[3], purchaseDate = new DateTime(ticks, DateTimeKind.Utc) } };
        }
    }

    // The real generated classes hide the maker's keys; these hold none.
    public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
    public static class AppleTangle { public static byte[] Data() => new byte[0]; }
}
