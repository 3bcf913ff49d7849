// Stand-in for Unity IAP (UnityEngine.Purchasing): there is no store on this machine, so every purchase
// answers unpaid (OnPurchaseFailed). Only a test's own call, StoreStandIn.PurchasesSucceed = true, lets
// InitiatePurchase complete through ProcessPurchase.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>Test hook: false (the default) makes every purchase fail; only tests set it.</summary>
    public static class StoreStandIn
    {
        public static bool PurchasesSucceed = false;
    }

    public interface IPurchasingModule { }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) storeIds[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return storeIds.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return storeIds.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        /// <summary>
        /// Always true in this stub; in Unity it depends on the product metadata the store
        /// returned.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;
        public ProductCollection(List<Product> list) { this.list = list; }
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { return list.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The IDs argument is ignored and the store-specific id is the product id, whereas
            // Unity takes the id mapped to the current store from IDs.
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> list = builder.products.ConvertAll(d => new Product(d));
            StandInStore store = new StandInStore(listener, new ProductCollection(list));
            // Called before Initialize returns, and it never fails. Unity initializes
            // asynchronously and may call OnInitializeFailed instead.
            listener.OnInitialized(store, store);
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (StoreStandIn.PurchasesSucceed)
            {
                // The listener's answer is not read; in Unity a Pending result keeps the purchase
                // open until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ext ? ext : default(T);
        }

        // Nothing was ever bought here, so a restore finds nothing to hand to ProcessPurchase.
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }
}
