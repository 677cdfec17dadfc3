/*
 * Plays each service job through the game scene and checks both the UI outcome and what reached
 * the ad, billing, game service, notification, attribution and analytics libraries. Those calls
 * are read from what MoPub, GoogleIAB, PlayGamesPlatform, AndroidNotifications and Adjust
 * recorded. GA traffic is caught by a Loopback server, which points the analytics and attribution
 * endpoints at itself until disposed, so GA assertions sit inside its using block. Runs that must
 * survive a restart reuse one prefs path across Play.Game calls.
 */
using System;
using System.Linq;
using Area730.Notifications;
using BrataRen.Six.Util;
using com.adjust.sdk;
using GooglePlayGames;
using MenuSystem;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The service jobs, played through the host's game scene: rewarded video, remove ads, game service, notifications, retention, analytics, ads.</summary>
    public class ServiceJobsTests
    {
        [Fact]
        public void RewardedVideo_PaysBonusStoresRewardHidesButtonOrShowsNoVideoPopup()
        {
            var s = Play.Game();
            var main = SceneAccess.Menu<MainMenu>();
            var button = main.RewardedVideoButton.gameObject;
            s.Do("click RewardedVideoButton");
            // Watching the video pays REWARDED_BONUS stars and plays the RewardedVidStar
            // animation. It also starts a reward lasting the configured rewarded_duration, saved
            // under reward_key with the same activation time.
            Assert.Contains("rewarded-video-ad-unit-id", MoPub.StandInShown);
            Assert.Equal(GameConfig.REWARDED_BONUS, Pools.ui.star.value);
            Assert.Equal("RewardedVidStar", main.GetComponent<Animator>().StandInState);
            var reward = GameServices.GetRewardedVideoManager().activeReward.Value;
            Assert.Equal(TimeSpan.FromSeconds(Configuration.DefaultConfiguration.rewarded_duration), reward.duration);
            Assert.Equal(reward.activationTime, Json.Deserialize<RewardedVideoState>(GameServices.GetDB().GetString("reward_key")).activationTime);
            // Two seconds later the button is hidden and the animator is back to Idle.
            s.Do("wait 2");
            Assert.False(button.activeSelf);
            Assert.Equal("Idle", main.GetComponent<Animator>().StandInState);

            // Leaving for the skin shop and coming back shows the button again.
            s.Do("click SkinShopButton");
            s.Do("click BackToHome");
            Assert.True(button.activeSelf);
            // With no video available, the click opens the NoVideoAvailable popup, which stops
            // time and hides the button. Closing it restores time, and the star count shows no
            // second bonus was paid.
            MoPub.StandInNoVideo = true;
            s.Do("pause");
            s.Do("resume");
            s.Do("click RewardedVideoButton");
            Assert.Equal(MenuType.NoVideoAvailable, SceneAccess.Active);
            Assert.Equal(0, Time.timeScale);
            Assert.False(button.activeSelf);
            s.Do("click CloseButton");
            Assert.Equal(MenuType.Main, SceneAccess.Active);
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(GameConfig.REWARDED_BONUS, Pools.ui.star.value);
            Play.NoExceptions();
        }

        [Fact]
        public void RemoveAds_FailsUnpaidThenApprovedTurnsAdsOffAndStaysOffNextRun()
        {
            var path = Play.NewPrefsPath();
            var s = Play.Game(path);
            var main = SceneAccess.Menu<MainMenu>();
            // Without approval the purchase fails: the popup shows the failure text and icon, and
            // the loading circle is hidden again.
            s.Do("click RemoveAdsButton");
            Assert.Equal(MenuType.CustomPopup, SceneAccess.Active);
            Assert.StartsWith("There was a problem while purchasing", main.label.text);
            Assert.True(main.failIcon.gameObject.activeSelf && !main.successIcon.gameObject.activeSelf);
            Assert.False(LoadingCircle.isVisible);
            s.Do("click CloseButton");
            Assert.Equal(MenuType.Main, SceneAccess.Active);

            using (var ga = new Loopback())
            {
                // With approval, the button is hidden, the title is shown, the banner is turned
                // off and the store reports remove ads. Both attempts reach billing, and GA gets
                // one iap event marked as a first purchase.
                GoogleIAB.StandInApprove = true;
                s.Do("click RemoveAdsButton");
                Assert.Equal(MenuType.CustomPopup, SceneAccess.Active);
                Assert.Equal("You successfully bought Remove Ads", main.label.text);
                Assert.True(main.successIcon.gameObject.activeSelf && !main.failIcon.gameObject.activeSelf);
                Assert.False(main.RemoveAdsButton.gameObject.activeSelf);
                Assert.True(main.GameName.activeSelf);
                Assert.True(GameServices.GetStoreManager().hasRemoveAds);
                Assert.False(GameServices.GetAdvertising().IsBannerShown());
                Assert.Equal(new[] { "remove_ads", "remove_ads" }, GoogleIAB.StandInPurchases);
                var iap = ga.Events("iap", 1).Single();
                Assert.Equal(new[] { "remove_ads", "true" }, new[] { (string)iap["item"], (string)iap["isFirst"] });
            }

            // A new run on the same prefs keeps ads removed: no button, title shown, and the
            // banner unit never shown.
            Play.Game(path);
            main = SceneAccess.Menu<MainMenu>();
            Assert.False(main.RemoveAdsButton.gameObject.activeSelf);
            Assert.True(main.GameName.activeSelf);
            Assert.DoesNotContain("banner-ad-unit-id", MoPub.StandInShown);
            Play.NoExceptions();
        }

        [Fact]
        public void GameServiceButtons_AskSignInThenOpenLeaderboardAndAchievementsAndPostBest()
        {
            // The best score is preset to 40, so signing in has a score to post.
            var s = SceneAccess.Returning(() => GameServices.GetDB().SetInt(GameConfig.HIGH_SCORE_KEY, 40, true));
            // With sign-in refused, the click leaves the player signed out and opens nothing.
            s.Do("click LeaderBoardButton");
            Assert.False(Social.localUser.authenticated);
            Assert.Empty(PlayGamesPlatform.StandInOpened);

            PlayGamesPlatform.StandInAllowSignIn = true;
            // Once sign-in is allowed, the click signs in and posts 40 as the only score. Only the
            // two later clicks open screens: the leaderboard, then achievements from RateButton.
            s.Do("click LeaderBoardButton");
            Assert.True(GameServices.GetGameService().isAuthenticated);
            Assert.Equal(40, PlayGamesPlatform.StandInScores.Values.Single());
            s.Do("click LeaderBoardButton");
            s.Do("click RateButton");
            Assert.Equal(2, PlayGamesPlatform.StandInOpened.Count);
            Assert.StartsWith("leaderboard", PlayGamesPlatform.StandInOpened[0]);
            Assert.Equal("achievements", PlayGamesPlatform.StandInOpened[1]);
            Play.NoExceptions();
        }

        [Fact]
        public void Notifications_BackgroundSchedulesRemindersReturnCancelsQuitSchedules()
        {
            var s = Play.Game();
            Assert.Empty(SceneAccess.Reminders());
            s.Do("pause");
            // Going to the background schedules reminders 1, 3 and 7, delayed by 24, 72 and 168
            // hours. Returning cancels them, and quitting schedules them again.
            Assert.Equal(new[] { 1, 3, 7 }, SceneAccess.Reminders());
            Assert.Equal(new[] { 24, 72, 168 }, SceneAccess.Reminders().Select(id => (int)Math.Round(AndroidNotifications.StandInScheduled[id].delay.TotalHours)));
            s.Do("resume");
            Assert.Empty(SceneAccess.Reminders());
            s.Do("quit");
            Assert.Equal(new[] { 1, 3, 7 }, SceneAccess.Reminders());
        }

        [Fact]
        public void Retention_ReturnAfterFiveMinutesSendsDays1_7_30OnceThroughAdjust()
        {
            var s = Play.Game();
            // At 31 days old, the first long absence sends days 1, 7 and 30. The second sends
            // nothing, so each token appears once.
            GameServices.GetDB().SetString("install_date_key", Json.Serialize(DateTime.UtcNow.AddDays(-31)), true);
            SceneAccess.LongAbsence(s);
            SceneAccess.LongAbsence(s);
            Assert.Equal(new[] { "YOUR_ANDROID_DAY_1_EVENT_TOKEN", "YOUR_ANDROID_DAY_7_EVENT_TOKEN", "YOUR_ANDROID_DAY_30_EVENT_TOKEN" },
                Adjust.StandInEvents.Select(e => e.eventToken));
            Play.NoExceptions();
        }

        [Fact]
        public void Analytics_EventsAndAdjustAttributionArePostedToGA()
        {
            var s = Play.Game();
            using (var ga = new Loopback())
            {
                // The sound toggle sends a UI event of type sound_off. Its raw post carries the
                // player's user id, a non-empty app id and the test flag.
                s.Do("click SoundButton");
                Assert.Contains(ga.Events(GameConfig.ANALYTICS__UI, 1), p => (string)p["type"] == "sound_off");
                var e = ga.Posted("/ga").First(j => (string)j["event_type"] == GameConfig.ANALYTICS__UI && (string)j["parameters"]["type"] == "sound_off");
                Assert.Equal(GameServices.GetUserService().GetUserID(), (string)e["user_id"]);
                Assert.False(string.IsNullOrEmpty((string)e["app_id"]));
                Assert.True((bool)e["test"]);

                // An Adjust session success with an adid triggers one attribution post carrying
                // that id and the user id; frames of zero length run until it arrives.
                Adjust.StandInRaiseSessionSuccess("adid-42");
                Loopback.Until(() => ga.Posted("/ga/attribution").Count == 1);
                var a = ga.Posted("/ga/attribution")[0];
                Assert.Equal("adid-42", (string)a["attribution_id"]);
                Assert.Equal(GameServices.GetUserService().GetUserID(), (string)a["user_id"]);
            }
            Play.NoExceptions();
        }

        [Fact]
        public void Ads_BannerHidesTitleAndAdsArePreparedAgainOnMenuChange()
        {
            var s = Play.Game();
            var ads = GameServices.GetAdvertising();
            // At startup the banner is shown and the title hidden behind it.
            Assert.True(ads.IsBannerShown());
            Assert.Contains("banner-ad-unit-id", MoPub.StandInShown);
            Assert.False(SceneAccess.Menu<MainMenu>().GameName.activeSelf);
            s.Do("click SkinShopButton");
            // Showing an interstitial and a rewarded video uses up both ads, and returning to the
            // main menu makes both showable again.
            Assert.True(ads.CanShowInterstitial(MoPubAdUnits.INTERSTITIAL) && ads.CanShowRewardedVideo(MoPubAdUnits.REWARDED_VID));
            ads.ShowInterstitial(MoPubAdUnits.INTERSTITIAL, false);
            ads.ShowRewardedVideo(MoPubAdUnits.REWARDED_VID, false);
            Assert.False(ads.CanShowInterstitial(MoPubAdUnits.INTERSTITIAL) || ads.CanShowRewardedVideo(MoPubAdUnits.REWARDED_VID));
            s.Do("click BackToHome");
            Assert.True(ads.CanShowInterstitial(MoPubAdUnits.INTERSTITIAL) && ads.CanShowRewardedVideo(MoPubAdUnits.REWARDED_VID));
            Play.NoExceptions();
        }
    }
}
