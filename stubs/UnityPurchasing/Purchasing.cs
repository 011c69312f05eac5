// Stand-in for Unity IAP (UnityEngine.Purchasing). Billing is not rebuilt: the store initialises at once with
// the products added (no store price), every purchase is answered as declined (unpaid), and a restore restores
// nothing. Only a test's own call of IAPManager.ProcessPurchase stands for a paid purchase; nothing here calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    // A product's id in each store: new IDs { { id, storeName }, ... }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, string storeName) { idByStore[storeName] = id; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return idByStore.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The store IDs are ignored, so each product is known only by its own id, unlike Unity
        /// IAP, which uses the store-specific ids.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; } = "";
    }

    public class Product
    {
        public Product(string id, ProductType type) { definition = new ProductDefinition(id, type); }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; } = new ProductMetadata();

        public override string ToString() { return definition.id; }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }

        public Product[] all { get; private set; }

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IAppleExtensions : IStoreExtension { }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d.id, d.type)).ToArray();
            listener.OnInitialized(new StoreController(listener, products), new ExtensionProvider());
        }
    }

    class StoreController : IStoreController
    {
        readonly IStoreListener listener;

        public StoreController(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        // Billing is not rebuilt: the purchase is never paid.
        public void InitiatePurchase(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    class ExtensionProvider : IExtensionProvider
    {
        readonly GooglePlayStoreExtensions googlePlay = new GooglePlayStoreExtensions();

        public T GetExtension<T>() where T : IStoreExtension
        {
            return googlePlay is T extension ? extension : default(T);
        }
    }

    class GooglePlayStoreExtensions : IGooglePlayStoreExtensions
    {
        // Nothing was ever bought, so nothing comes back.
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
                callback(true);
        }
    }
}
