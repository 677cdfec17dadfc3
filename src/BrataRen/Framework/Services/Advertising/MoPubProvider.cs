/*
 * Tracks ad state per MoPub ad unit id and tells listeners about MoPub's ad callbacks. A prepare
 * call marks the id as loading and requests the ad. The callbacks, subscribed in Awake, move the
 * id to loaded or clear it and then raise an AdEvent. Showing an ad removes it from loaded and can
 * mark it for reload, and its dismissal then requests the next ad. Interstitials and rewarded
 * videos share the same id sets, so only the ad unit decides which state is read.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// The game's ads over MoPub: loading/loaded state per ad unit, the banner's shown state (shown
    /// only while SettingsType.ADS_ENABLED is on), and AdEvents raised from MoPub's callbacks.
    /// </summary>
    public class MoPubProvider : IAdvertising<MoPubAdUnits>, IProvider
    {
        /// <summary>
        /// The banner id is kept out of _ids, so the banner never enters the loading or loaded
        /// sets.
        /// </summary>
        const string BANNER_ID = "banner-ad-unit-id";

        /// <summary>
        /// Maps each ad unit to its MoPub id; Raise looks units up again by id, so the ids must
        /// stay distinct, and any unit missing here throws KeyNotFoundException wherever it is
        /// indexed.
        /// </summary>
        static readonly Dictionary<MoPubAdUnits, string> _ids = new Dictionary<MoPubAdUnits, string>
        {
            { MoPubAdUnits.INTERSTITIAL, "interstitial-ad-unit-id" },
            { MoPubAdUnits.REWARDED_VID, "rewarded-video-ad-unit-id" }
        };

        class Listener
        {
            public AdEventHandler<MoPubAdUnits> handler;
            public bool once;
        }

        /// <summary>
        /// Ids with a request in flight; added by the prepare calls and cleared by the loaded or
        /// failed callback.
        /// </summary>
        readonly HashSet<string> _loading = new HashSet<string>();
        /// <summary>
        /// Ids whose ad has loaded and not yet been shown or failed.
        /// </summary>
        readonly HashSet<string> _loaded = new HashSet<string>();
        /// <summary>
        /// Ids shown with prepareNext; each is consumed by its next dismissal.
        /// </summary>
        readonly HashSet<string> _prepareNext = new HashSet<string>();
        readonly Dictionary<AdEvent, List<Listener>> _listeners = new Dictionary<AdEvent, List<Listener>>();
        /// <summary>
        /// Ensures CreateBanner is sent to MoPub at most once for the life of this provider.
        /// </summary>
        bool _bannerCreated;
        bool _bannerShown;

        public bool IsInterstitialLoaded(MoPubAdUnits adUnit)
        {
            return _loaded.Contains(_ids[adUnit]);
        }

        public bool IsInterstitialLoading(MoPubAdUnits adUnit)
        {
            return _loading.Contains(_ids[adUnit]);
        }

        public void PrepareInterstitial(MoPubAdUnits adUnit)
        {
            // Marked before the request, so IsInterstitialLoading stays true until MoPub reports
            // load or failure.
            _loading.Add(_ids[adUnit]);
            MoPub.RequestInterstitialAd(_ids[adUnit]);
        }

        public bool CanShowInterstitial(MoPubAdUnits adUnit)
        {
            return IsInterstitialLoaded(adUnit);
        }

        public void ShowInterstitial(MoPubAdUnits adUnit, bool prepareNext)
        {
            if (!CanShowInterstitial(adUnit))
            {
                return;
            }
            // Clears the loaded mark before showing, so a second show call returns early until a
            // new ad loads.
            Shown(_ids[adUnit], prepareNext);
            MoPub.ShowInterstitialAd(_ids[adUnit]);
        }

        public bool IsRewardedVideoLoaded(MoPubAdUnits adUnit)
        {
            return _loaded.Contains(_ids[adUnit]);
        }

        public bool IsRewardedVideoLoading(MoPubAdUnits adUnit)
        {
            return _loading.Contains(_ids[adUnit]);
        }

        public void PrepareRewardedVideo(MoPubAdUnits adUnit)
        {
            _loading.Add(_ids[adUnit]);
            MoPub.RequestRewardedVideo(_ids[adUnit]);
        }

        public bool CanShowRewardedVideo(MoPubAdUnits adUnit)
        {
            // Also asks the SDK, so a locally loaded video that MoPub no longer holds is not
            // shown.
            return IsRewardedVideoLoaded(adUnit) && MoPub.HasRewardedVideo(_ids[adUnit]);
        }

        public void ShowRewardedVideo(MoPubAdUnits adUnit, bool prepareNext)
        {
            if (!CanShowRewardedVideo(adUnit))
            {
                return;
            }
            Shown(_ids[adUnit], prepareNext);
            MoPub.ShowRewardedVideo(_ids[adUnit]);
        }

        public bool IsBannerShown()
        {
            return _bannerShown;
        }

        public void ShowBanner()
        {
            // An unset ADS_ENABLED counts as on; when it is off the call changes nothing,
            // including _bannerShown.
            if (!GameServices.GetDB().GetBool(SettingsType.ADS_ENABLED, true))
            {
                return;
            }
            if (!_bannerCreated)
            {
                MoPub.CreateBanner(BANNER_ID);
                _bannerCreated = true;
            }
            _bannerShown = true;
            MoPub.ShowBanner(BANNER_ID, true);
        }

        public void HideBanner()
        {
            // Hiding before any show skips the SDK call but still leaves the banner marked hidden.
            if (_bannerCreated)
            {
                MoPub.ShowBanner(BANNER_ID, false);
            }
            _bannerShown = false;
        }

        public void AddListener(AdEvent adEvent, AdEventHandler<MoPubAdUnits> handler, bool once)
        {
            List<Listener> list;
            if (!_listeners.TryGetValue(adEvent, out list))
            {
                list = new List<Listener>();
                _listeners.Add(adEvent, list);
            }
            // Adding the same handler twice makes two entries, and it is then called twice per
            // event.
            list.Add(new Listener { handler = handler, once = once });
        }

        public void RemoveListener(AdEvent adEvent, AdEventHandler<MoPubAdUnits> handler)
        {
            List<Listener> list;
            if (_listeners.TryGetValue(adEvent, out list))
            {
                // Removes every entry for the handler, whether it was added with once or not.
                list.RemoveAll(l => l.handler == handler);
            }
        }

        void Shown(string id, bool prepareNext)
        {
            _loaded.Remove(id);
            if (prepareNext)
            {
                _prepareNext.Add(id);
            }
        }

        void Raise(AdEvent adEvent, string id)
        {
            List<Listener> list;
            if (_listeners.TryGetValue(adEvent, out list))
            {
                var data = new AdEventData<MoPubAdUnits>();
                // Iterates over a copy so handlers may add or remove listeners; a once listener is
                // removed before its call, so a handler that re-adds itself stays registered.
                foreach (var listener in list.ToArray())
                {
                    if (listener.once)
                    {
                        list.Remove(listener);
                    }
                    listener.handler(adEvent, data);
                }
            }
            // Remove returns true only for an id marked in Shown, so each show with prepareNext
            // starts at most one new request, after the listeners have run.
            if ((adEvent == AdEvent.INTERSTITIAL_DISMISSED || adEvent == AdEvent.REWARDED_DISMISSED) && _prepareNext.Remove(id))
            {
                // The id was marked from _ids in Shown, so the reverse lookup finds its unit; with
                // ids as configured, the interstitial id gives INTERSTITIAL.
                MoPubAdUnits adUnit = _ids.First(pair => pair.Value == id).Key;
                if (adEvent == AdEvent.INTERSTITIAL_DISMISSED)
                {
                    PrepareInterstitial(adUnit);
                }
                else
                {
                    PrepareRewardedVideo(adUnit);
                }
            }
        }

        void Loaded(string id, AdEvent adEvent)
        {
            _loading.Remove(id);
            _loaded.Add(id);
            Raise(adEvent, id);
        }

        void Failed(string id, AdEvent adEvent)
        {
            _loading.Remove(id);
            // A failure also drops any loaded mark, so the unit reads as neither loaded nor
            // loading.
            _loaded.Remove(id);
            Raise(adEvent, id);
        }

        void OnInterstitialLoaded(string id) { Loaded(id, AdEvent.INTERSTITIAL_LOADED); }
        void OnInterstitialFailed(string id) { Failed(id, AdEvent.INTERSTITIAL_FAILED); }
        /// <summary>
        /// Dismissal changes no loading or loaded state; only Raise may start the reload.
        /// </summary>
        void OnInterstitialDismissed(string id) { Raise(AdEvent.INTERSTITIAL_DISMISSED, id); }
        void OnRewardedVideoLoaded(string id) { Loaded(id, AdEvent.REWARDED_LOADED); }
        void OnRewardedVideoFailed(string id) { Failed(id, AdEvent.REWARDED_FAILED); }
        void OnRewardedVideoClosed(string id) { Raise(AdEvent.REWARDED_DISMISSED, id); }

        /// <summary>
        /// Each call adds the handlers again, so calling Awake twice doubles every callback until
        /// Destroy removes them.
        /// </summary>
        public void Awake()
        {
            MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
            MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed;
            MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed;
            MoPubManager.onRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
            MoPubManager.onRewardedVideoFailedEvent += OnRewardedVideoFailed;
            MoPubManager.onRewardedVideoClosedEvent += OnRewardedVideoClosed;
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            MoPubManager.onInterstitialLoadedEvent -= OnInterstitialLoaded;
            MoPubManager.onInterstitialFailedEvent -= OnInterstitialFailed;
            MoPubManager.onInterstitialDismissedEvent -= OnInterstitialDismissed;
            MoPubManager.onRewardedVideoLoadedEvent -= OnRewardedVideoLoaded;
            MoPubManager.onRewardedVideoFailedEvent -= OnRewardedVideoFailed;
            MoPubManager.onRewardedVideoClosedEvent -= OnRewardedVideoClosed;
        }
    }
}
