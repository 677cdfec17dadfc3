using System;
using Newtonsoft.Json;

namespace BrataRen.Six.Util
{
    /// <summary>
    /// JSON over Newtonsoft. Deserialize answers default(T) for empty or unreadable text, so callers can
    /// regenerate the data.
    /// </summary>
    public static class Json
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
