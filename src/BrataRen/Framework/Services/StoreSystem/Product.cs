/*
 * Value type describing one store product: its id, type, reward, default price and display texts.
 * It is built either from config defaults or by merging a Google SKU listing with the matching
 * default. It reports revenue to analytics and orders products by their parsed price text.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.Services.StoreSystem
{
    public struct Product : IComparable
    {
        public static class ProductTypes
        {
            public const int NON_CONSUMABLE = 0;
        }

        public int type;
        public string id;
        public int reward;
        public float defaultPrice;
        public string priceText;
        public string currencyText;
        public bool isConsumable;

        public Product(string id, int type, float defaultPrice, string currencyText, int reward, bool isConsumable)
        {
            this.id = id;
            this.type = type;
            this.reward = reward;
            // The display text starts as the plain number, so CompareTo can parse it back later.
            this.priceText = defaultPrice.ToString();
            this.defaultPrice = defaultPrice;
            this.currencyText = currencyText;
            this.isConsumable = isConsumable;
        }

        /// <summary>
        /// Id and price text come from the store listing, while type, reward, defaultPrice and the
        /// consumable flag come from the config default; currencyText is left empty.
        /// </summary>
        public Product(Prime31.GoogleSkuInfo androidSKU, Product defaultProduct)
        {
            id = androidSKU.productId;
            priceText = androidSKU.price;
            currencyText = string.Empty;
            type = defaultProduct.type;
            reward = defaultProduct.reward;
            defaultPrice = defaultProduct.defaultPrice;
            isConsumable = defaultProduct.isConsumable;
        }

        /// <summary>
        /// For example, 1.99f times 100 is about 198.99998 as a float, which rounds to 199; only
        /// defaultPrice is used, never the store's price text.
        /// </summary>
        public void TrackPurchase()
        {
            // Revenue is tracked in hundredths of the price
            GameServices.GetAnalytics().TrackRevenue(Mathf.RoundToInt(defaultPrice * 100f));
        }

        public int CompareTo(object obj)
        {
            // A null argument orders this product after it.
            if (obj == null)
            {
                return 1;
            }
            else if (obj is Product)
            {
                Product objProduct = (Product)obj;
                float thisPrice = 0, othrPrice = 0;
                // Price text that fails to parse counts as 0, so such a product sorts as cheapest.
                float.TryParse(this.priceText, out thisPrice);
                float.TryParse(objProduct.priceText, out othrPrice);
                return thisPrice.CompareTo(othrPrice);
            }
            else
            {
                throw new ArgumentException("IComparable: Object is not a Product");
            }


        }

    }
}
