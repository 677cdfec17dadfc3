// Stand-in for the MoPub ads SDK (MoPub, MoPubManager): a requested ad loads at once; a shown interstitial or
// rewarded video is dismissed/closed a frame later (StandIn.Ticked); ShowBanner(true) raises onAdLoadedEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ads here load at once with no network, and a shown interstitial or rewarded video closes by
/// itself with no user action: Show puts its close into showing, the first tick moves it to due,
/// and the second tick raises it.
/// </summary>
public static class MoPub
{
    public static readonly List<string> StandInShown = new List<string>();
    public static bool StandInNoVideo;
    static readonly HashSet<string> videos = new HashSet<string>();
    static List<Action> showing = new List<Action>(), due = new List<Action>();

    static MoPub()
    {
        StandIn.Ticked += dt =>
        {
            var closing = due;
            due = showing;
            showing = new List<Action>();
            foreach (var close in closing)
            {
                close();
            }
        };
        StandIn.Resetting += () =>
        {
            StandInShown.Clear();
            StandInNoVideo = false;
            videos.Clear();
            showing.Clear();
            due.Clear();
        };
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        MoPubManager.Raise(MoPubManager.Kind.InterstitialLoaded, adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        StandInShown.Add(adUnitId);
        showing.Add(() => MoPubManager.Raise(MoPubManager.Kind.InterstitialDismissed, adUnitId));
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        if (StandInNoVideo)
        {
            MoPubManager.Raise(MoPubManager.Kind.RewardedVideoFailed, adUnitId);
            return;
        }
        videos.Add(adUnitId);
        MoPubManager.Raise(MoPubManager.Kind.RewardedVideoLoaded, adUnitId);
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return videos.Contains(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        videos.Remove(adUnitId);
        StandInShown.Add(adUnitId);
        showing.Add(() => MoPubManager.Raise(MoPubManager.Kind.RewardedVideoClosed, adUnitId));
    }

    public static void CreateBanner(string adUnitId)
    {
    }

    /// <summary>
    /// Passing false does nothing here, while the SDK hides the banner.
    /// </summary>
    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        if (shouldShow)
        {
            StandInShown.Add(adUnitId);
            MoPubManager.Raise(MoPubManager.Kind.BannerLoaded, adUnitId);
        }
    }
}

public class MoPubManager
{
    public class AdInfoData
    {
    }

    internal enum Kind
    {
        InterstitialLoaded, InterstitialDismissed, RewardedVideoLoaded, RewardedVideoFailed, RewardedVideoClosed, BannerLoaded
    }

    public static event Action<string> onInterstitialLoadedEvent;
    public static event Action<string> onInterstitialFailedEvent;
    public static event Action<string> onInterstitialDismissedEvent;
    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onRewardedVideoClosedEvent;
    public static event Action<AdInfoData> onAdLoadedEvent;

    internal static void Raise(Kind kind, string adUnitId)
    {
        switch (kind)
        {
            case Kind.InterstitialLoaded: onInterstitialLoadedEvent?.Invoke(adUnitId); break;
            case Kind.InterstitialDismissed: onInterstitialDismissedEvent?.Invoke(adUnitId); break;
            case Kind.RewardedVideoLoaded: onRewardedVideoLoadedEvent?.Invoke(adUnitId); break;
            case Kind.RewardedVideoFailed: onRewardedVideoFailedEvent?.Invoke(adUnitId); break;
            case Kind.RewardedVideoClosed: onRewardedVideoClosedEvent?.Invoke(adUnitId); break;
            case Kind.BannerLoaded: onAdLoadedEvent?.Invoke(new AdInfoData()); break;
        }
    }
}
