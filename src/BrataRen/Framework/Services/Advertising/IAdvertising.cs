namespace BrataRen.Framework.Services.Advertising
{
    public enum AdEvent
    {
        INTERSTITIAL_LOADED,
        INTERSTITIAL_FAILED,
        INTERSTITIAL_DISMISSED,
        REWARDED_LOADED,
        REWARDED_FAILED,
        REWARDED_DISMISSED
    }

    public class AdEventData<TAdUnit>
    {
    }

    public delegate void AdEventHandler<TAdUnit>(AdEvent adEvent, AdEventData<TAdUnit> eventData);

    /// <summary>
    /// Interstitials, rewarded videos and a banner, by ad unit. prepareNext asks for the next ad of
    /// the unit once the shown one closes; a listener added with once is removed after its first call.
    /// </summary>
    public interface IAdvertising<TAdUnit>
    {
        bool IsInterstitialLoaded(TAdUnit adUnit);
        bool IsInterstitialLoading(TAdUnit adUnit);
        void PrepareInterstitial(TAdUnit adUnit);
        bool CanShowInterstitial(TAdUnit adUnit);
        void ShowInterstitial(TAdUnit adUnit, bool prepareNext);

        bool IsRewardedVideoLoaded(TAdUnit adUnit);
        bool IsRewardedVideoLoading(TAdUnit adUnit);
        void PrepareRewardedVideo(TAdUnit adUnit);
        bool CanShowRewardedVideo(TAdUnit adUnit);
        void ShowRewardedVideo(TAdUnit adUnit, bool prepareNext);

        bool IsBannerShown();
        void ShowBanner();
        void HideBanner();

        void AddListener(AdEvent adEvent, AdEventHandler<TAdUnit> handler, bool once);
        void RemoveListener(AdEvent adEvent, AdEventHandler<TAdUnit> handler);
    }
}
