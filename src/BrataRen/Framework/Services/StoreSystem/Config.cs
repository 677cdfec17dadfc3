/*
 * Abstract per-game store configuration. Subclasses supply a Google store key and the default
 * product list, which the lookup helpers search by id or type, returning null when nothing
 * matches. A static helper uses a flag persisted in the game database to report a first purchase
 * exactly once.
 */
using System;
using System.Linq;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.StoreSystem
{
    public abstract class Config
    {
        //
        // Abstract methods/properties
        //
        public abstract string GOOGLE_STOREKEY { get; }
        public abstract Product[] defaultProducts { get; }
        //
        // Constants
        //
        private const string IS_FIRST_PURCHASE_KEY = "purchase_is_first_purchase";

        internal Product? GetProductWithID(string id)
        {
            // Only the first match is returned when several products share an id; an empty product
            // list gives null.
            var products = defaultProducts.Where(pd => pd.id == id);
            if (products.Count() > 0)
            {
                return products.First();
            }
            else
            {
                return null;
            }
        }

        internal Product? GetProductWithType(int type)
        {
            var products = defaultProducts.Where(pd => pd.type == type);
            if (products.Count() > 0)
            {
                return products.First();
            }
            else
            {
                return null;
            }
        }

        internal string[] GetProductIDs()
        {
            return defaultProducts.Select(p => p.id).ToArray();
        }

        internal static bool CheckAndFireFirstPurchase()
        {
            // The flag is written before returning true, so every later call returns false until
            // the stored value is cleared.
            if(!GameServices.GetDB().GetBool(IS_FIRST_PURCHASE_KEY))
            {
                GameServices.GetDB().SetBool(IS_FIRST_PURCHASE_KEY, true);
                return true;
            }
            return false;
        }
    }
}
