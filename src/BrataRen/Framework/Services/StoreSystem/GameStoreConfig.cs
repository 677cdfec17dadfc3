namespace BrataRen.Framework.Services.StoreSystem
{
    /// <summary>
    /// The game's catalogue: one non-consumable product, Remove Ads (type 0, handled by StoreManager).
    /// </summary>
    public class GameStoreConfig : Config
    {
        public const string REMOVE_ADS_ID = "remove_ads";

        private static readonly Product[] _products =
        {
            new Product(REMOVE_ADS_ID, Product.ProductTypes.NON_CONSUMABLE, 1.99f, "USD", 0, false)
        };

        public override string GOOGLE_STOREKEY
        {
            get { return "YOUR_GOOGLE_PLAY_LICENSE_KEY"; }
        }

        public override Product[] defaultProducts
        {
            get { return _products; }
        }
    }
}
