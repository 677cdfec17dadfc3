using System;

using UnityEngine;

using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.UserService;

namespace BrataRen.Framework.Services.StoreSystem
{
    class MockStoreProvider : IStore
    {

        public MockStoreProvider(Config config) : base(config)
        {
        }

        public override Product[] products
        {
            get { return config.defaultProducts; }
        }

        public override bool canMakePurchase
        {
            get { return true; }
        }

        public override event OnPurchaseProductHandler OnPurchaseProduct;

        public override void FetchProducts(Action<bool> callback)
        {
            callback(true);
        }

        public override void RestorePurchases(Action<bool, Product[]> callback)
        {
            callback(true, null);
        }

        public override void PurchaseProductWithType(int productType, Func<Product, bool> confirmCallback, Action<StoreError> failureCallback)
        {
            Product? productWithType = config.GetProductWithType(productType);
            // Value throws InvalidOperationException when no configured product has the requested
            // type; the failure callback is not used here.
            Product product = productWithType.Value;

            UnityEngine.Debug.Log("MOCK PurchaseItem (" + productType + ") with price (" + product.priceText + ")");
            confirmCallback(product);
        }
    }
}
