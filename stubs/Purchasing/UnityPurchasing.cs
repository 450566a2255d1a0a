// Stand-in for the in-app purchasing service's store, which always answers unpaid: products without receipts, every purchase declined, nothing to restore.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public class StandardPurchasingModule : IPurchasingModule {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// Unlike the service's builder, this one ignores the modules passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing {
        /// <summary>
        /// This calls back before returning, with every product available and none holding a
        /// receipt, whereas the service answers later, once the store replies.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            if (builder.products.Count == 0) {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            List<Product> products = new List<Product>();
            foreach (ProductDefinition d in builder.products) products.Add(new Product(d, true));
            listener.OnInitialized(new UnpaidStore(listener, new ProductCollection(products.ToArray())), new UnpaidExtensions());
        }
    }

    class UnpaidStore : IStoreController {
        readonly IStoreListener listener;

        public UnpaidStore(IStoreListener listener, ProductCollection products) {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        /// <summary>
        /// Every purchase fails at once as declined, so ProcessPurchase is never called.
        /// </summary>
        public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
    }

    class UnpaidExtensions : IExtensionProvider {
        readonly IStoreExtension[] extensions = { new UnpaidAppleExtensions() };

        public T GetExtension<T>() where T : IStoreExtension {
            foreach (IStoreExtension e in extensions) if (e is T t) return t;
            return default(T);
        }
    }

    class UnpaidAppleExtensions : IAppleExtensions {
        public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(true); }
    }
}
