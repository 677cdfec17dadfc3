// Stand-in for the Prime31 Google in-app billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo):
// billing is supported, the inventory lists the requested skus with no purchases, a consume succeeds, and every
// purchase fails with an error response (6, not a cancel) unless a test sets GoogleIAB.StandInApprove. Skus a test puts
// in GoogleIAB.StandInOwned are owned: listed as purchases, bought again they fail with 7 (already owned), a consume
// removes them.
// Answers are raised synchronously, but one raised while another is being handled waits until that handler returns,
// as the plugin's messages arrive one after another; the store's request queue allows a request to complete inside Execute.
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
            Purchased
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
        public static readonly List<string> StandInOwned = new List<string>();

        static GoogleIAB()
        {
            StandIn.Resetting += () =>
            {
                StandInApprove = false;
                StandInPurchases.Clear();
                StandInOwned.Clear();
            };
        }

        public static void init(string publicKey)
        {
            Raise(() => GoogleIABManager.billingSupportedEvent?.Invoke());
        }

        public static void unbindService()
        {
        }

        public static void queryInventory(string[] skus)
        {
            var infos = skus.Select(sku => new GoogleSkuInfo { productId = sku, price = string.Empty }).ToList();
            var owned = skus.Where(StandInOwned.Contains).Select(Bought).ToList();
            Raise(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(owned, infos));
        }

        public static void purchaseProduct(string sku)
        {
            StandInPurchases.Add(sku);
            if (StandInOwned.Contains(sku))
            {
                Raise(() => GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 7:Item Already Owned)", 7));
            }
            else if (StandInApprove)
            {
                Raise(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(Bought(sku)));
            }
            else
            {
                Raise(() => GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 6:Error)", StandInErrorResponse));
            }
        }

        public static void consumeProduct(string sku)
        {
            StandInOwned.Remove(sku);
            Raise(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(Bought(sku)));
        }

        static readonly Queue<Action> answers = new Queue<Action>();
        static bool raising;

        static void Raise(Action answer)
        {
            answers.Enqueue(answer);
            if (raising)
            {
                return;
            }
            raising = true;
            try
            {
                while (answers.Count > 0)
                {
                    answers.Dequeue()();
                }
            }
            finally
            {
                raising = false;
                answers.Clear();
            }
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
