// Billing stand-in for Unity IAP's entry point: every purchase answers unpaid unless a test says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Opens the stand-in store with the products the builder holds and reports to the listener,
    /// inside each call.
    /// </summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.Products);
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// FOR TESTS ONLY. Makes the stand-in store take payment (true) or refuse it (false, the
        /// default). Nothing in the game, the player or its settings calls this.
        /// </summary>
        public static void SetPaidForTests(bool paid)
        {
            Store.Pays = paid;
        }
    }

    /// <summary>
    /// The store the listener talks to. Unpaid, a purchase ends in OnPurchaseFailed
    /// (PaymentDeclined); paid, the product gets a new transaction id and receipt and goes to
    /// ProcessPurchase.
    /// </summary>
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
    {
        internal static bool Pays;
        private static int lastTransaction;
        private static string lastReceipt = string.Empty;
        private readonly IStoreListener listener;

        internal Store(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products.ToArray());
        }

        public ProductCollection products { get; private set; }

        public string appReceipt
        {
            get { return Convert.ToBase64String(Encoding.UTF8.GetBytes(lastReceipt)); }
        }

        public void InitiatePurchase(Product product)
        {
            if (!Pays)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string transaction = "standin." + (++lastTransaction) + "." + Guid.NewGuid().ToString("N");
            string json = "{\"orderId\":" + Json(transaction) + ",\"productId\":" + Json(product.definition.id)
                + ",\"purchaseToken\":" + Json(Guid.NewGuid().ToString("N")) + "}";
            string payload = "{\"json\":" + Json(json) + ",\"signature\":\"\"}";
            product.transactionID = transaction;
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":" + Json(transaction) + ",\"Payload\":" + Json(payload) + "}";
            lastReceipt = product.receipt;
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// Ends the transaction; this store keeps nothing pending across starts, so nothing is left
        /// to do.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        /// <summary>
        /// Every product is consumable, so there is nothing to restore.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }

        private static string Json(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
