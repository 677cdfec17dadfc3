namespace BrataRen.Framework.Verification
{
    public interface IReceipt
    {
        string appId { get; }
        string appVersion { get; }
        string bundleId { get; }
        string productId { get; }
        string receipt { get; }
        string userId { get; }
    }

    public interface IVerifier
    {
    }

    public delegate void VerificationHandler(bool isSuccessful, VerificationError error);

    /// <summary>
    /// None (0) is what a response without a recognised type reads as.
    /// </summary>
    public enum VerificationErrorType
    {
        None,
        Timeout,
        Http,
        Unknown,
        Server,
        Service,
        InvalidReceipt,
        WrongBundleId,
        WrongProductId
    }

    /// <summary>
    /// Error is 0, so a response without a status never counts as success.
    /// </summary>
    public enum VerificationStatus
    {
        Error,
        Ok
    }
}
