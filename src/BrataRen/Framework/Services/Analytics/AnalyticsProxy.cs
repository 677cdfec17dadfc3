/*
 * Sends each event and revenue amount to GA first and then to every back end in the order given,
 * and passes each lifecycle call on to the back ends in that order. Back ends report to the proxy
 * through PublishEvent, where an Adjust attribution event becomes a GA attribution call.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// The game's analytics service: sends every event and revenue to GA and to each back end, and
    /// turns what the back ends publish (Adjust's attribution) into GA calls.
    /// </summary>
    public class AnalyticsProxy : IAnalytics, IProvider
    {
        readonly AnalyticsImplementationAbstract[] _implementations;

        public AnalyticsProxy(params AnalyticsImplementationAbstract[] implementations)
        {
            // The array is stored as given; each back end gets this proxy as its parent so its
            // PublishEvent calls return here.
            _implementations = implementations;
            foreach (var implementation in _implementations)
            {
                implementation.SetParent(this);
            }
        }

        public AnalyticsImplementationAbstract GetImplementationById(string id)
        {
            foreach (var implementation in _implementations)
            {
                if (implementation.GetImplementationId() == id)
                {
                    return implementation;
                }
            }
            // No back end has that id; callers get null rather than an exception.
            return null;
        }

        public void PublishEvent(AnalyticsImplementationEvent ev)
        {
            // Only the Adjust attribution type is handled; other event types are ignored.
            if (ev.type == AdjustAttributionEvent.TYPE)
            {
                GA.TrackAttribution(((AdjustAttributionEvent)ev).adId);
            }
        }

        /// <summary>
        /// GA receives the event even when no back ends were passed in.
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            GA.TrackEvent(eventName, eventData);
            foreach (var implementation in _implementations)
            {
                implementation.TrackEvent(eventName, eventData);
            }
        }

        public void TrackRevenue(int amount)
        {
            GA.TrackRevenue(amount);
            foreach (var implementation in _implementations)
            {
                implementation.TrackRevenue(amount);
            }
        }

        public void Awake()
        {
            foreach (var implementation in _implementations)
            {
                implementation.Awake();
            }
        }

        public void Start()
        {
            foreach (var implementation in _implementations)
            {
                implementation.Start();
            }
        }

        public void Destroy()
        {
            foreach (var implementation in _implementations)
            {
                implementation.Destroy();
            }
        }
    }
}
