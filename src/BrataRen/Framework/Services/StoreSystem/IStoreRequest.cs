namespace BrataRen.Framework.Services.StoreSystem
{
    /// <summary>
    /// One store request run by IStore's queue; it reports its end through its callback, after which
    /// the store calls Destroy.
    /// </summary>
    public interface IStoreRequest
    {
        void Execute();
        void Destroy();
    }

    public delegate void OnPurchaseProductHandler(Product product);

    public enum StoreError
    {
        STORE_ERROR,
        PRODUCTS_NOT_FETCHED,
        PRODUCT_NOT_AVAILABLE,
        ALREADY_OWNED,
        PURCHASE_CANCELLED
    }
}
