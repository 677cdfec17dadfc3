/*
 * Shape of the server's verification reply; status and error type are read through custom
 * converters, and ParseResponse also builds instances directly for unreadable replies.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Verification
{
    internal sealed class VerificationResponse
    {
        [JsonConverter(typeof(VerificationStatusConverter))]
        public VerificationStatus status;
        [JsonConverter(typeof(VerificationErrorConverter))]
        public VerificationErrorType type;
        public string message;

        public VerificationResponse(VerificationStatus status, VerificationErrorType type, string message)
        {
            this.message = message;
            this.status = status;
            this.type = type;
        }
    }
}
