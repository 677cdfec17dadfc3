/*
 * Settable holder for the six receipt fields the verifier requires to be non-empty before sending.
 */
namespace BrataRen.Framework.Verification
{
    public class AppStoreReceipt : IReceipt
    {
        public string appId { get; set; }
        public string appVersion { get; set; }
        public string bundleId { get; set; }
        public string productId { get; set; }
        public string receipt { get; set; }
        public string userId { get; set; }
    }
}
