using Newtonsoft.Json.Linq;

namespace BrataRen.Framework.Services.ABTesting
{
    /// <summary>
    /// Extra condition the caller sets for joining a test.
    /// </summary>
    public delegate bool TestEntryChecker();

    /// <summary>
    /// Decides whether a variant received from the server can be used.
    /// </summary>
    public delegate bool VariantValidationHandler(string variantKey, JObject variantData);

    public delegate void TestEntryHandler(GABTest test);

    public interface IABTesting
    {
    }
}
