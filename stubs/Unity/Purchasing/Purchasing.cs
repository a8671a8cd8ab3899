// Stands in for Unity IAP (UnityEngine.Purchasing): a store that lists its products and answers every purchase unpaid unless a test marked it paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0 }
    public enum PurchaseProcessingResult { Complete = 0 }
    public enum InitializationFailureReason { NoProductsAvailable = 1 }
    public enum PurchaseFailureReason { ProductUnavailable = 2, PaymentDeclined = 5 }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "USD";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// availableToPurchase is fixed at true here, while in Unity IAP it reflects what the store
        /// reported for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        /// <summary>
        /// The title is the product id and the price strings are empty, in place of the localized
        /// metadata a real store supplies.
        /// </summary>
        internal Product(ProductDefinition definition) { this.definition = definition; metadata.localizedTitle = definition.id; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }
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

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        /// <summary>
        /// The product type is ignored, so every product is made the same way.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id)); return this; }
    }

    public static class UnityPurchasing
    {
        static readonly List<string> paid = new List<string>();
        static UnityPurchasing() { EngineLoop.ResetHooks += () => { paid.Clear(); }; }

        // Test hook: the next purchase of this product is paid (no run can mark it otherwise).
        public static void MarkPaid(string productId) { paid.Add(productId); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var d in builder.products) store.products.list.Add(new Product(d));
            Console.Out.WriteLine("Store products: " + string.Join(" ", store.products.list.Select(p => p.definition.id)));
            // Initialize calls the listener back before it returns, while Unity IAP reports back
            // asynchronously once the store answers.
            if (store.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else listener.OnInitialized(store, new Store(null));
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }
            public void InitiatePurchase(Product product)
            {
                if (product == null || !products.list.Contains(product)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
                if (!paid.Remove(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                // The receipt the store would hold: a paid transaction id, kept where the game server's stand-in checks it.
                product.transactionID = Guid.NewGuid().ToString("N");
                System.IO.File.AppendAllText(Environment.GetEnvironmentVariable("IAP_RECEIPTS") ?? "receipts.txt", product.transactionID + "\n");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
