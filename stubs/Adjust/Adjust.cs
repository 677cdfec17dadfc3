// Stand-in for the Adjust attribution SDK (com.adjust.sdk): keeps the started config and the tracked events; the
// config's session success delegate fires only when a test calls StandInRaiseSessionSuccess.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Production
    }

    public enum AdjustLogLevel
    {
        Info
    }

    public class AdjustSessionSuccess
    {
        public string Adid { get; set; }
    }

    public class AdjustEventSuccess
    {
        public string Adid { get; set; }
    }

    public class AdjustSessionFailure
    {
    }

    public class AdjustEventFailure
    {
    }

    public class AdjustConfig
    {
        internal Action<AdjustSessionSuccess> sessionSuccess;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }

        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> sessionSuccessDelegate, string sceneName = "Adjust")
        {
            sessionSuccess = sessionSuccessDelegate;
        }

        /// <summary>
        /// The failure and event delegates are dropped here, so they never fire, whereas the Adjust
        /// SDK calls them after its server replies.
        /// </summary>
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> sessionFailureDelegate, string sceneName = "Adjust")
        {
        }

        public void setEventSuccessDelegate(Action<AdjustEventSuccess> eventSuccessDelegate, string sceneName = "Adjust")
        {
        }

        public void setEventFailureDelegate(Action<AdjustEventFailure> eventFailureDelegate, string sceneName = "Adjust")
        {
        }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        /// <summary>
        /// Revenue is ignored in this stub; the Adjust SDK attaches it to the tracked event.
        /// </summary>
        public void setRevenue(double amount, string currency)
        {
        }
    }

    public static class Adjust
    {
        public static AdjustConfig StandInConfig { get; private set; }
        public static readonly List<AdjustEvent> StandInEvents = new List<AdjustEvent>();

        static Adjust()
        {
            StandIn.Resetting += () =>
            {
                StandInConfig = null;
                StandInEvents.Clear();
            };
        }

        public static void start(AdjustConfig adjustConfig)
        {
            StandInConfig = adjustConfig;
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            StandInEvents.Add(adjustEvent);
        }

        public static void StandInRaiseSessionSuccess(string adid)
        {
            StandInConfig?.sessionSuccess?.Invoke(new AdjustSessionSuccess { Adid = adid });
        }
    }
}
