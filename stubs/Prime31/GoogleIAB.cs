// Stand-in for the Prime31 Google in-app billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo):
// billing is supported, the inventory lists the requested skus with no purchases, a consume succeeds, and every
// purchase fails with an error response (6, not a cancel) unless a test sets GoogleIAB.StandInApprove.
// Answers are raised synchronously; the store's request queue allows a request to complete inside Execute.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased, Canceled, Refunded
        }

        public string productId { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; internal set; }
        public string price { get; internal set; }

        public override string ToString()
        {
            return "<GoogleSkuInfo> productId: " + productId + ", price: " + price;
        }
    }

    public static class GoogleIAB
    {
        public const int StandInErrorResponse = 6;
        public static bool StandInApprove;
        public static readonly List<string> StandInPurchases = new List<string>();

        static GoogleIAB()
        {
            StandIn.Resetting += () =>
            {
                StandInApprove = false;
                StandInPurchases.Clear();
            };
        }

        public static void init(string publicKey)
        {
            GoogleIABManager.billingSupportedEvent?.Invoke();
        }

        public static void unbindService()
        {
        }

        public static void queryInventory(string[] skus)
        {
            var infos = skus.Select(sku => new GoogleSkuInfo { productId = sku, price = string.Empty }).ToList();
            GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), infos);
        }

        public static void purchaseProduct(string sku)
        {
            StandInPurchases.Add(sku);
            if (StandInApprove)
            {
                GoogleIABManager.purchaseSucceededEvent?.Invoke(Bought(sku));
            }
            else
            {
                GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 6:Error)", StandInErrorResponse);
            }
        }

        public static void consumeProduct(string sku)
        {
            GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(Bought(sku));
        }

        static GooglePurchase Bought(string sku)
        {
            return new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
        }
    }

    public static class GoogleIABManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<GooglePurchase> purchaseSucceededEvent;
        public static Action<string, int> purchaseFailedEvent;
        public static Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;
    }
}
