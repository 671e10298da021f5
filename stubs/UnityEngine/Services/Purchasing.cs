// Stand-in for Unity IAP, UnityEngine.Purchasing (the billing service, not on these machines):
// initialization succeeds at once with the products the code adds, with plain titles and prices;
// nothing has a receipt and every purchase fails (PurchasingUnavailable), so the app stays unpaid.
// There is no public switch: only tests (code under tests/) may set the private static field
// UnityPurchasing.paid by reflection, which makes purchases succeed.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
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
        public string id { get; }
        public ProductType type { get; }

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; }
        public string localizedPriceString { get; }

        internal ProductMetadata(string title, string price)
        {
            localizedTitle = title;
            localizedPriceString = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
        /// <summary>
        /// Every product is purchasable, with a title made from its id (for example "extra_tools"
        /// gives "Extra tools") and a fixed price of "$0.99", unlike Unity IAP, where the store
        /// supplies all three.
        /// </summary>
        public bool availableToPurchase { get { return true; } }

        internal Product(string id, ProductType type)
        {
            definition = new ProductDefinition(id, type);
            string title = id.Replace('_', ' ');
            metadata = new ProductMetadata(char.ToUpperInvariant(title[0]) + title.Substring(1), "$0.99");
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all) { this.all = all; }

        public Product WithID(string id) { return System.Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Unpaid always; only tests set this by reflection.
        static bool paid;

        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            public void InitiatePurchase(Product product)
            {
                if (paid)
                {
                    Debug.Log("Purchasing: " + product.definition.id + " purchased");
                    product.hasReceipt = true;
                    // The returned Complete or Pending is ignored here, whereas in Unity IAP,
                    // Pending keeps the purchase open until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                    return;
                }
                Debug.Log("Purchasing: purchase of " + product.definition.id + " failed (PurchasingUnavailable)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener, products = new ProductCollection(builder.products.ToArray()) };
            Debug.Log("Purchasing: initialized with " + builder.products.Count + " products");
            // The listener is told before Initialize returns, unlike Unity IAP, which calls
            // OnInitialized later, once the store answers.
            listener.OnInitialized(store, store);
        }
    }
}
