using System;

namespace BrataRen.Framework
{
    /// <summary>
    /// Time helpers; both methods answer in Unix seconds (UTC).
    /// </summary>
    public static class Util
    {
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static long GetTimestampFromDateTime(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
