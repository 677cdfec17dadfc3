// Stand-in for the Adjust attribution SDK (com.adjust.sdk): keeps the started config and the tracked events; the
// config's delegates fire only when a test calls one of the StandInRaise* methods.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox, Production
    }

    public enum AdjustLogLevel
    {
        Verbose, Debug, Info, Warn, Error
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
        public readonly string appToken;
        public readonly AdjustEnvironment environment;
        public AdjustLogLevel logLevel;
        internal Action<AdjustSessionSuccess> sessionSuccess;
        internal Action<AdjustSessionFailure> sessionFailure;
        internal Action<AdjustEventSuccess> eventSuccess;
        internal Action<AdjustEventFailure> eventFailure;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }

        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> sessionSuccessDelegate, string sceneName = "Adjust")
        {
            sessionSuccess = sessionSuccessDelegate;
        }

        public void setSessionFailureDelegate(Action<AdjustSessionFailure> sessionFailureDelegate, string sceneName = "Adjust")
        {
            sessionFailure = sessionFailureDelegate;
        }

        public void setEventSuccessDelegate(Action<AdjustEventSuccess> eventSuccessDelegate, string sceneName = "Adjust")
        {
            eventSuccess = eventSuccessDelegate;
        }

        public void setEventFailureDelegate(Action<AdjustEventFailure> eventFailureDelegate, string sceneName = "Adjust")
        {
            eventFailure = eventFailureDelegate;
        }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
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

        public static void StandInRaiseSessionFailure()
        {
            StandInConfig?.sessionFailure?.Invoke(new AdjustSessionFailure());
        }

        public static void StandInRaiseEventSuccess(string adid)
        {
            StandInConfig?.eventSuccess?.Invoke(new AdjustEventSuccess { Adid = adid });
        }

        public static void StandInRaiseEventFailure()
        {
            StandInConfig?.eventFailure?.Invoke(new AdjustEventFailure());
        }
    }
}
