/*
 * Immutable error holding a type and message, passed to verification callbacks on failure.
 */
namespace BrataRen.Framework.Verification
{
    public sealed class VerificationError
    {
        public readonly VerificationErrorType type;
        public readonly string message;
        public VerificationError(VerificationErrorType type, string message)
        {
            this.type = type;
            this.message = message;
        }
    }
}
