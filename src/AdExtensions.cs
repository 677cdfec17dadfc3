/*
 * Extension methods on the MoPub advertising service that keep ads ready. Each call requests an
 * interstitial or rewarded video only if one is neither loaded nor loading, and shows the banner
 * when it is hidden, ads are on and Remove Ads was not bought.
 */
using BrataRen.Framework.Services.Advertising;

public static class AdExtensions
{
  public static void PersistAdStatus(this IAdvertising<MoPubAdUnits> adClass)
  {
    if (!adClass.IsInterstitialLoaded(MoPubAdUnits.INTERSTITIAL) && !adClass.IsInterstitialLoading(MoPubAdUnits.INTERSTITIAL))
    {
      adClass.PrepareInterstitial(MoPubAdUnits.INTERSTITIAL);
    }

    if (!adClass.IsRewardedVideoLoaded(MoPubAdUnits.REWARDED_VID) && !adClass.IsRewardedVideoLoading(MoPubAdUnits.REWARDED_VID))
    {
      adClass.PrepareRewardedVideo(MoPubAdUnits.REWARDED_VID);
    }

    if (!adClass.IsBannerShown() && Configuration.DefaultConfiguration.isAdOn && !GameServices.GetStoreManager().hasRemoveAds)
    {
      adClass.ShowBanner();
    }
  }

  public static void ResetRewarded(this IAdvertising<MoPubAdUnits> adClass)
  {
    // Unlike PersistAdStatus, this requests a rewarded video without checking whether one is
    // loaded or loading.
    adClass.PrepareRewardedVideo(MoPubAdUnits.REWARDED_VID);
  }
}
