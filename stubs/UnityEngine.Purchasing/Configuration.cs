// Billing stand-in for Unity IAP's configuration types.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    /// <summary>
    /// The one module the game configures.
    /// </summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    /// <summary>
    /// Collects the products to sell.
    /// </summary>
    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The store knows no prices of its own, so the title is the id and the price is empty.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(id));
            return this;
        }

        /// <summary>
        /// Platform settings; only the Apple one (the app receipt) is asked for.
        /// </summary>
        public T Configure<T>()
        {
            return (T)(object)new Store(null, Products);
        }
    }

    public enum ProductType
    {
        Consumable
    }

    public interface IAppleConfiguration
    {
        string appReceipt { get; }
    }
}
