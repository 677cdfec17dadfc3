/*
 * Sends analytics as fire-and-forget HTTP posts. Each Track method builds a fresh payload from the
 * config through Payload, adds its own fields and hands it to Post. Post serialises the payload to
 * UTF-8 JSON and starts a WWW request without keeping it. Events and revenue go to the analytics
 * endpoint, and attribution goes to the attribution endpoint. The config is read on every call, so
 * a change to it shows in the next payload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// As the first member, DEBUG is also the value of any Mode field left unset.
    /// </summary>
    public enum Mode
    {
        DEBUG,
        PROD
    }

    /// <summary>
    /// The GA client behind GA.cs: posts each event, revenue and attribution as JSON through WWW. The
    /// payload holds the config's fields, the values of its PayloadAdditions taken at send time, and
    /// "test": true in DEBUG mode.
    /// </summary>
    public class GAnalytics
    {
        public GAnalytics(GAConfig config)
        {
            this.config = config;
        }

        public GAConfig config { get; private set; }

        public void TrackEvent(string eventType, Dictionary<string, string> parameters)
        {
            var payload = Payload();
            // These keys are set after Payload, so they replace any PayloadAdditions entry with
            // the same name.
            payload["event_type"] = eventType;
            payload["parameters"] = parameters;
            Post(config.AnalyticsEndpoint, payload);
        }

        public void TrackRevenue(int amount, Dictionary<string, string> parameters)
        {
            var payload = Payload();
            payload["event_type"] = "revenue";
            payload["amount"] = amount;
            // The currency is fixed to USD whatever the caller puts in parameters.
            payload["currency"] = "USD";
            payload["parameters"] = parameters;
            Post(config.AnalyticsEndpoint, payload);
        }

        public void TrackAttribution(string attributionId, string idfa, string userId)
        {
            var payload = Payload();
            payload["attribution_id"] = attributionId;
            // These overwrite the idfa and user_id that Payload took from the config, so the
            // arguments win.
            payload["idfa"] = idfa;
            payload["user_id"] = userId;
            Post(config.AttributionEndPoint, payload);
        }

        Dictionary<string, object> Payload()
        {
            var payload = new Dictionary<string, object>
            {
                { "app_id", config.ApplicationId },
                { "app_v", config.ApplicationVersion },
                { "user_id", config.UserUniqueId },
                { "idfa", config.IDFA },
                { "device", config.Device },
                { "os", config.OS },
                { "timezone", config.Timezone },
                { "sdk_v", config.SDKVersion },
                { "test", config.Mode == Mode.DEBUG },
                { "timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
            };
            // Additions run after the fixed fields, so an addition named app_id or test replaces
            // that field. Each delegate is invoked once per payload, at send time.
            foreach (var addition in config.PayloadAdditions)
            {
                payload[addition.Key] = addition.Value();
            }
            return payload;
        }

        void Post(string url, Dictionary<string, object> payload)
        {
            // Nested dictionaries serialise as JSON objects, and a null parameters value is
            // written as null.
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload));
            // The request starts when the object is constructed; the object is not kept, so
            // nothing here waits for or inspects the reply.
            new WWW(url, body);
        }
    }
}
