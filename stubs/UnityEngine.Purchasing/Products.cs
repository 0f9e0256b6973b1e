// Billing stand-in for Unity IAP's product, store and listener types.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product the store sells; receipt and transactionID are set when it is paid for.
    /// </summary>
    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition { id = id };
            // The title is the id, the price string is empty, localizedPrice stays zero and the
            // currency code is fixed, whereas Unity IAP fills this metadata from the store.
            metadata = new ProductMetadata { localizedTitle = id, localizedPriceString = string.Empty, isoCurrencyCode = "TRY" };
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase
        {
            // Always true in this stub, whereas Unity IAP reports whether the store actually
            // offers the product.
            get { return true; }
        }

        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }

        public string localizedTitle { get; internal set; }

        public decimal localizedPrice { get; internal set; }

        public string isoCurrencyCode { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    /// <summary>
    /// This store always opens, so it never names a reason.
    /// </summary>
    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Pending
    }
}
