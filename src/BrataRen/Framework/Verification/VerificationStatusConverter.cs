/*
 * Read-only Json.NET converter for the reply's status field, where only the exact string "OK"
 * yields Ok and writing is disabled.
 */
using System;
using Newtonsoft.Json;

namespace BrataRen.Framework.Verification
{
    internal class VerificationStatusConverter : JsonConverter
    {
        private const string STATUS_OK = "OK";
        private const string STATUS_ERROR = "ERROR";

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(VerificationStatus);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string status = (reader.Value as string);
            // The comparison is case-sensitive, so "ok", null or a non-string token all yield
            // Error.
            if(status == STATUS_OK)
            {
                return VerificationStatus.Ok;
            }
            return VerificationStatus.Error;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
