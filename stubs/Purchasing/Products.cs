// Stand-in for the in-app purchasing service's products: definitions, the store's view of each product (receipt, availability) and the purchase event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public class ProductDefinition {
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>
    /// Unlike the purchasing service's Product, this one has no metadata or transaction ID, and its
    /// availability and receipt are fixed by the constructor.
    /// </summary>
    public class Product {
        public Product(ProductDefinition definition, bool availableToPurchase, string receipt = null) {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
            this.receipt = receipt;
        }

        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all { get { return (Product[])products.Clone(); } }

        public Product WithID(string id) {
            foreach (Product p in products) if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }
}
