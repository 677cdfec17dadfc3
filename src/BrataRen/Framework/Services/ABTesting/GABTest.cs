using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.Framework.Services.ABTesting
{
    /// <summary>
    /// A joined A/B test: test and variant keys, end date and the variant's data. Round-trips through
    /// JSON.
    /// </summary>
    public struct GABTest
    {
        [JsonConstructor]
        public GABTest(string testKey, string variantKey, DateTime endDate, JObject variantData)
        {
            TestKey = testKey;
            VariantKey = variantKey;
            EndDate = endDate;
            VariantData = variantData;
        }

        public string TestKey { get; private set; }
        public string VariantKey { get; private set; }
        public DateTime EndDate { get; private set; }
        public JObject VariantData { get; private set; }

        [JsonIgnore]
        public bool IsActive
        {
            get { return EndDate.ToUniversalTime() > DateTime.UtcNow; }
        }

        /// <summary>
        /// Without a validator every variant is accepted.
        /// </summary>
        public bool Validate(VariantValidationHandler validator)
        {
            return validator == null || validator(VariantKey, VariantData);
        }

        public override string ToString()
        {
            return "GABTest(" + TestKey + ", " + VariantKey + ", ends " + EndDate.ToString("o") + ")";
        }
    }
}
