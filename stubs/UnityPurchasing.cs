// Stand-in for Unity IAP and the app stores behind it: a billing stand-in that answers unpaid.
// Every purchase fails with PaymentDeclined unless a test's own call sets StandInStore.Paying.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
    }

    public enum AppleStorePromotionVisibility
    {
        Default,
        Hide,
        Show
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString = string.Empty;
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        public readonly ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public string receipt;

        public Product(string id, ProductType type)
        {
            definition = new ProductDefinition { id = id, storeSpecificId = id, type = type };
        }

        public override string ToString()
        {
            return definition.id;
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        void SetStorePromotionOrder(List<Product> products);
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Offline the store can't be reached and init fails; otherwise every added product is available.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInLog.Call("UnityPurchasing.Initialize", builder.products.all);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            StandInStore store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store, its Apple extensions and the receipts it made in this run.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>
        /// Off: every purchase is declined. Only a test's own call may switch it on.
        /// </summary>
        public static bool Paying;

        internal static readonly Dictionary<string, StandInReceipt> receipts = new Dictionary<string, StandInReceipt>();

        readonly IStoreListener listener;
        readonly List<Product> paidNonConsumables = new List<Product>();

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void InitiatePurchase(Product product)
        {
            StandInLog.Call("Store.InitiatePurchase", product, Paying ? "paid" : "declined");
            if (!Paying)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            StandInReceipt receipt = new StandInReceipt { productID = product.definition.id, purchaseDate = DateTime.UtcNow, transactionID = Guid.NewGuid().ToString() };
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + receipt.transactionID + "\"}";
            receipts[product.receipt] = receipt;
            if (product.definition.type == ProductType.NonConsumable)
            {
                paidNonConsumables.Add(product);
            }
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            StandInLog.Call("Store.RestoreTransactions", paidNonConsumables);
            paidNonConsumables.ForEach(p => listener.ProcessPurchase(new PurchaseEventArgs(p)));
            callback(true);
        }

        public void SetStorePromotionOrder(List<Product> products)
        {
            StandInLog.Call("Store.SetStorePromotionOrder", products);
        }

        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible)
        {
            StandInLog.Call("Store.SetStorePromotionVisibility", product, visible);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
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

    public class IAPSecurityException : Exception
    {
    }

    /// <summary>
    /// Accepts only the receipts that the stand-in store made.
    /// </summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt == null || !StandInStore.receipts.TryGetValue(unityIAPReceipt, out StandInReceipt receipt))
            {
                throw new IAPSecurityException();
            }
            return new IPurchaseReceipt[] { receipt };
        }
    }

    /// <summary>
    /// Blank placeholder for the store key data.
    /// </summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>
    /// Blank placeholder for the store key data.
    /// </summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
