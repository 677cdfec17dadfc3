/*
 * Checks menu and progress rules by driving the game scene with Session.Do commands, then reading
 * menus, saved data and the calls recorded by the service libraries. Most tests start from
 * SceneAccess.Returning. It runs the scene once on a fresh prefs file, marks the tutorial done and
 * applies a setup action. It then starts a second run on the same file, so whatever the setup
 * saved is loaded at startup. Assertions read live state: the active MenuType, UI text, the star
 * pool value, saved challenge data, and what Adjust, PlayGamesPlatform and AndroidNotifications
 * recorded.
 */
using System;
using System.Linq;
using System.Threading;
using Area730.Notifications;
using BrataRen.Six.Util;
using com.adjust.sdk;
using GooglePlayGames;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rules the menu and service jobs rest on: challenge and daily progress, rewards, retention, notifications, menus.</summary>
    public class MenuRulesTests
    {
        /// <summary>
        /// The save holds 31 entries at 3 stars, but the generator lists 30 levels, so the ratio
        /// must stop at the level count; 31/30 would mean the extra key was counted.
        /// </summary>
        [Fact]
        public void ChallengeRatio_CountsLevelsWonInOrderUpToAll()
        {
            var s = SceneAccess.Returning(() =>
            {
                // A save from a longer challenge file keeps a level that this one lacks.
                GameServices.GetChallengeManager().GetSavedChallengeData().data["challenge31"] = 3;
                // This runs inside the setup action, so the second run loads all 30 wins from the
                // prefs file rather than from memory.
                for (int id = 1; id <= 30; id++) GameServices.GetChallengeManager().SetChallengeData(id, 3);
            });
            s.Do("click ChallengeButton");
            Assert.Equal("30/30", SceneAccess.Menu<ChallengeMenu>().LevelRatioText.text);
        }

        /// <summary>
        /// With 60 levels, a scroll to 0 leaves slot 44 empty while slot 59 holds level 60, and a
        /// scroll to 1 fills slot 0 and empties slot 15. Buttons therefore cover at most 15 slots
        /// at either end, and one scroll replaces that whole span.
        /// </summary>
        [Fact]
        public void ChallengeGrid_AFlickOfMoreThanAWindowSwapsTheWholeWindow()
        {
            var s = SceneAccess.Returning();
            var levels = GameServices.GetChallengeManager().GetChallengeGenerator().challengeData;
            // The new ids 31..60 borrow the first level's pattern, so each has data the grid can
            // build a button from.
            for (int id = 31; id <= 60; id++) levels.Add(new ChallengeData { id = id, challengePatternData = levels[0].challengePatternData });
            s.Do("click ChallengeButton");
            var grid = SceneAccess.Menu<ChallengeMenu>().GridLayout;
            s.Do("scroll ScrollView 0");
            Assert.Null(SceneAccess.Slot(grid, 44));
            Assert.Equal("60", SceneAccess.Slot(grid, 59).GetComponentInChildren<Text>().text);
            s.Do("scroll ScrollView 1");
            Assert.NotNull(SceneAccess.Slot(grid, 0));
            Assert.Null(SceneAccess.Slot(grid, 15));
            Play.NoExceptions();
        }

        [Theory]
        [InlineData(10)]
        [InlineData(25)]
        [InlineData(60)]
        public void SkinGrid_EverySkinGetsAButtonWhateverTheirCount(int count)
        {
            var s = SceneAccess.Returning();
            var generator = GameServices.GetSkinManager().GetSkinGenerator();
            // The skins are rebuilt with count entries; i % 30 reuses the first 30 original
            // sprites, e.g. skin 45 takes sprite 15, so the original array needs at least 30
            // entries for the 60 case.
            generator.skinData = Enumerable.Range(0, count).Select(i => new SkinGenerator.SkinData { id = i, sprite = generator.skinData[i % 30].sprite, price = 50 }).ToArray();
            s.Do("click SkinShopButton");
            var grid = SceneAccess.Menu<SkinShopMenu>().GridLayout;
            s.Do("scroll ScrollView 0");
            // The last slot (e.g. 59 for 60 skins) must hold a button after scrolling to 0, and
            // the first after scrolling back to 1.
            Assert.NotNull(SceneAccess.Slot(grid, count - 1));
            s.Do("scroll ScrollView 1");
            Assert.NotNull(SceneAccess.Slot(grid, 0));
            Play.NoExceptions();
        }

        /// <summary>
        /// Level 1 is preset to 3 stars in both the normal and daily saves, so either button
        /// replays a won level.
        /// </summary>
        [Theory]
        [InlineData("Button Component0")]
        [InlineData("DailyButton1")]
        public void ReplayingAWonLevel_PaysNoStarsOrBonusAndKeepsThree(string level)
        {
            var s = SceneAccess.Returning(() =>
            {
                GameServices.GetChallengeManager().SetChallengeData(1, 3);
                GameServices.GetDailyChallengeManager().SetDailyChallengeData(1, 3);
            });
            s.Do("click ChallengeButton");
            s.Do("click " + level);
            Assert.Equal(MenuType.ChallengeInGame, SceneAccess.Active);
            // This waits in 0.1 s steps, up to 300 of them, until play ends and the challenge menu
            // is back; the extra second lets any payout finish before the pool is read.
            SceneAccess.Until(s, () => SceneAccess.Active == MenuType.Challenge);
            s.Do("wait 1");
            // Zero stars in the pool means the replay paid neither the win nor a bonus, and both
            // saves must still show 3 rather than being overwritten.
            Assert.Equal(0, Pools.ui.star.value);
            Assert.Equal(3, GameServices.GetChallengeManager().GetSavedChallengeData().data["challenge1"]);
            Assert.Equal(3, GameServices.GetDailyChallengeManager().GetDailySavedChallengeData().data["challenge1"]);
        }

        /// <summary>
        /// Days before the given level are preset as won, so it is the next playable one. Level 2
        /// pays a bonus of 3 and leaves the achievement unset; level 3 pays 6 and sets it.
        /// </summary>
        [Theory]
        [InlineData(2, 3, false)]
        [InlineData(3, 6, true)]
        public void DailyWin_PaysItsBonusAndTheThirdCountsForTheAchievement(int level, int bonus, bool achieved)
        {
            var s = SceneAccess.Returning(() =>
            {
                for (int id = 1; id < level; id++) GameServices.GetDailyChallengeManager().SetDailyChallengeData(id, 3);
            });
            // Sign-in is allowed and the leaderboard button pressed first, so the player is signed
            // in when the achievement is reported.
            PlayGamesPlatform.StandInAllowSignIn = true;
            s.Do("click LeaderBoardButton");
            s.Do("click ChallengeButton");
            s.Do("click DailyButton" + level);
            SceneAccess.Until(s, () => SceneAccess.Active == MenuType.Challenge);
            // The wait grows with the bonus: 1 + 3 × 0.6 = 2.8 s for level 2 and 1 + 6 × 0.6 = 4.6
            // s for level 3.
            s.Do("wait " + (1 + bonus * 0.6f));
            // Three stars for the win plus the bonus: 6 for level 2, 9 for level 3.
            Assert.Equal(3 + bonus, Pools.ui.star.value);
            Assert.Equal(achieved, PlayGamesPlatform.StandInAchievements.ContainsKey("achievement_daily_challenge"));
            Play.NoExceptions();
        }

        [Fact]
        public void DailySetExpiringWhileTheMenuIsOpen_ShowsTheNewSet()
        {
            // The saved daily state started a day before this expiry and lasts a day, so the
            // current set ends 1.5 s into the test while the menu is open.
            var expiry = DateTime.UtcNow.AddSeconds(1.5);
            var s = SceneAccess.Returning(() =>
            {
                GameServices.GetDailyChallengeManager().SetDailyChallengeData(1, 3);
                GameServices.GetDB().SetString("dailystate", Json.Serialize(new DailyChallengeState(expiry.AddDays(-1), TimeSpan.FromDays(1))), true);
            });
            s.Do("click ChallengeButton");
            var menu = SceneAccess.Menu<ChallengeMenu>();
            // Day 1 is won, so the day 2 button starts out unlocked, and no notification is
            // scheduled yet.
            Assert.True(menu.DailyChallengeButtons[1].interactable);
            Assert.Empty(AndroidNotifications.StandInScheduled);
            while (DateTime.UtcNow < expiry) Thread.Sleep(20);
            // After the real expiry passes, 1.1 s of game time lets the menu notice the new set.
            s.Do("wait 1.1");
            // The new set schedules notification id 100, resets day 1 to 0 stars and relocks day
            // 2.
            Assert.Contains(100, AndroidNotifications.StandInScheduled.Keys);
            Assert.Equal(0, GameServices.GetDailyChallengeManager().GetDailySavedChallengeData().data["challenge1"]);
            // A fresh day's countdown reads 23:59; 23:58 is also accepted as slack for a minute
            // boundary.
            Assert.Matches("^23:5[89]$", menu.DailyChallengeText.text);
            Assert.Equal(0, SceneAccess.Stars(menu.DailyChallengeButtons[0]));
            Assert.False(menu.DailyChallengeButtons[1].interactable);
        }

        [Fact]
        public void RewardedReward_ExpiredIsDroppedAtStartValidIsRestoredThenExpires()
        {
            var path = Play.NewPrefsPath();
            Play.Game(path);
            // The state starts 900 s before end and lasts 900 s with multiplier 2, so it ends
            // exactly at end.
            Func<DateTime, string> reward = end => Json.Serialize(new RewardedVideoState(end.AddSeconds(-900), TimeSpan.FromSeconds(900), 2));
            GameServices.GetDB().SetString("reward_key", reward(DateTime.UtcNow.AddSeconds(-1)), true);
            // Restarting with a reward that ended a second ago must drop it and delete its key.
            Play.Game(path);
            Assert.False(GameServices.GetRewardedVideoManager().hasActiveRerward);
            Assert.False(GameServices.GetDB().HasKey("reward_key"));

            var end = DateTime.UtcNow.AddSeconds(1);
            GameServices.GetDB().SetString("reward_key", reward(end), true);
            // A reward ending a second from now is restored on the next run, multiplier included.
            var s = Play.Game(path);
            Assert.Equal(2, GameServices.GetRewardedVideoManager().activeReward.Value.multiplier);
            while (DateTime.UtcNow < end) Thread.Sleep(20);
            // The key survives 59 s of game time past the real end and is gone after 61 s, so the
            // expiry is picked up within that span, not at the exact moment.
            s.Do("wait 59");
            Assert.True(GameServices.GetDB().HasKey("reward_key"));
            s.Do("wait 2");
            Assert.False(GameServices.GetRewardedVideoManager().hasActiveRerward);
            Assert.False(GameServices.GetDB().HasKey("reward_key"));
        }

        [Fact]
        public void Retention_NothingForAShortAbsenceEachDayOnceWhenOldEnough()
        {
            var s = Play.Game();
            var db = GameServices.GetDB();
            // An install 8 days old qualifies for days 1 and 7; a short pause and resume must send
            // nothing.
            db.SetString("install_date_key", Json.Serialize(DateTime.UtcNow.AddDays(-8)), true);
            s.Do("pause");
            s.Do("resume");
            Assert.Empty(Adjust.StandInEvents);
            SceneAccess.LongAbsence(s);
            Assert.Equal(2, Adjust.StandInEvents.Count);
            // At 30 days, a further long absence adds only day 30, so days 1 and 7 are not sent
            // twice.
            db.SetString("install_date_key", Json.Serialize(DateTime.UtcNow.AddDays(-30)), true);
            SceneAccess.LongAbsence(s);
            // Token parts split on '_' put the day at index 3, e.g.
            // YOUR_ANDROID_DAY_30_EVENT_TOKEN gives "30".
            Assert.Equal(new[] { "1", "7", "30" }, Adjust.StandInEvents.Select(e => e.eventToken.Split('_')[3]));
        }

        [Fact]
        public void Notifications_DisabledStayOffNextRunAndBackgroundAndQuitScheduleNone()
        {
            var path = Play.NewPrefsPath();
            Play.Game(path);
            ((NotificationProvider)GameServices.GetNotifications()).isEnabled = false;
            // The second run on the same prefs must keep the disabled flag, so neither pause nor
            // quit schedules reminders.
            var s = Play.Game(path);
            s.Do("pause");
            Assert.Empty(SceneAccess.Reminders());
            s.Do("quit");
            Assert.Empty(SceneAccess.Reminders());
        }

        [Fact]
        public void MenuManager_SwitchesAFrameLaterRefusesTheActiveMenuAndIgnoresBackMeanwhile()
        {
            var s = Play.Game();
            var manager = SceneAccess.Manager;
            var main = manager.activeMenu;
            // PresentMenu makes the new menu active at once, but shows it only a frame later.
            var challenge = manager.PresentMenu(MenuType.Challenge);
            Assert.Same(challenge, manager.activeMenu);
            // Presenting the menu that is already active returns null, and the back button is
            // refused while the switch is pending.
            Assert.Null(manager.PresentMenu(MenuType.Challenge));
            Assert.True(manager.isPresenting);
            Assert.False(manager.HandleBackButton());
            Assert.False(challenge.gameObject.activeSelf);
            // Once a frame has run, the switch is done: the new menu is shown, main is hidden, and
            // the new menu points back to main.
            s.Do("wait 0.05");
            Assert.False(manager.isPresenting);
            Assert.True(challenge.gameObject.activeSelf);
            Assert.False(main.gameObject.activeSelf);
            Assert.Same(main, challenge.presentingMenu);
            Play.NoExceptions();
        }

        [Fact]
        public void MenuManager_OverlaysKeepTheMenuBeneathAndPopToRootUnwinds()
        {
            var s = Play.Game();
            var manager = SceneAccess.Manager;
            s.Do("click PlayButton");
            s.Do("click PauseButton");
            s.Do("click AboutUsButton");
            // Pause and Credits open as overlays, so all three menus stay shown and each links to
            // the one beneath it.
            var chain = new[] { manager.activeMenu, manager.activeMenu.presentingMenu, manager.activeMenu.presentingMenu.presentingMenu };
            Assert.Equal(new[] { MenuType.Credits, MenuType.Pause, MenuType.InGame }, chain.Select(m => m.type));
            Assert.All(chain, m => Assert.True(m.gameObject.activeSelf));
            // PopToRoot must hide every menu in the chain and clear both links, show the root
            // again and restore the time scale to 1 after the pause.
            manager.PopToRoot();
            Assert.Same(manager.rootMenu, manager.activeMenu);
            Assert.All(chain, m => Assert.False(m.gameObject.activeSelf || m.presentingMenu != null || m.presentedMenu != null));
            Assert.True(manager.rootMenu.gameObject.activeSelf);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void Popup_FinishesPresentingSoTheBackKeyClosesIt()
        {
            var s = Play.Game();
            s.Do("click RemoveAdsButton");
            Assert.Equal(MenuType.CustomPopup, SceneAccess.Active);
            // The popup must have finished presenting, or the Escape key would be refused as in
            // the manager test above.
            Assert.False(SceneAccess.Manager.isPresenting);
            s.Do("key Escape");
            Assert.Equal(MenuType.Main, SceneAccess.Active);
            Assert.False(SceneAccess.Menu<CustomPopupMenu>().gameObject.activeSelf);
        }
    }
}
