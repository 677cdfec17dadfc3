/*
 * Read-only Json.NET converter that turns the service's error code strings into
 * VerificationErrorType values. Known codes are looked up in a fixed table, and any other string
 * becomes Unknown. Writing is disabled, so this converter is only used to read.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Verification
{
    internal class VerificationErrorConverter : JsonConverter
    {
        /// <summary>
        /// The generic "ERROR" code maps to the same Unknown value as unlisted codes.
        /// </summary>
        private static Dictionary<string, VerificationErrorType> errorMap = new Dictionary<string, VerificationErrorType>
        {
            { "ERROR", VerificationErrorType.Unknown },
            { "SERVER_ERROR", VerificationErrorType.Server }, 
            { "SERVICE_ERROR", VerificationErrorType.Service }, 
            { "INVALID_RECEIPT", VerificationErrorType.InvalidReceipt }, 
            { "WRONG_BUNDLE_ID", VerificationErrorType.WrongBundleId }, 
            { "WRONG_PRODUCT_ID", VerificationErrorType.WrongProductId }
        };

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(VerificationErrorType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null or non-string token gives a null key, and TryGetValue then throws
            // ArgumentNullException, which ParseResponse catches as invalid JSON.
            string type = (reader.Value as string);
            VerificationErrorType value;
            if (errorMap.TryGetValue(type, out value))
            {
                return value;
            }
            return VerificationErrorType.Unknown;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
