/*
 * Contract for tracking named events with optional string data, and for revenue amounts.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    public interface IAnalytics
    {
        void TrackEvent(string eventName, Dictionary<string, string> eventData = null);

        /// <summary>
        /// Amount in cents.
        /// </summary>
        void TrackRevenue(int amount);
    }
}
