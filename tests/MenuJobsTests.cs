/*
 * Plays the game's menus end to end: challenges, daily challenges, the skin shop, score sharing,
 * the sound toggle and the back key. Most tests start through SceneAccess.Returning, which takes
 * an optional action that seeds saved data such as stars, scores or challenge state. Steps are
 * driven by s.Do commands (click, scroll, push, key, wait) and checked through SceneAccess and the
 * Pools values. SceneAccess.Until keeps the game running until a condition holds, calling an
 * optional action each step so that states passing in mid-play can be recorded. Analytics are
 * captured with a Loopback opened around the steps that send them, and each test ends by asserting
 * that no exceptions were logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Six.Util;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menu jobs, played through the host's game scene: challenges, daily challenges, skins, sharing, sound, back key.</summary>
    public class MenuJobsTests
    {
        [Fact]
        public void ChallengesMenu_ShowsLevelsUnlockedByThreeStarsScrollsAndGoesBack()
        {
            // Seeds level 1 as finished with 3 stars before the menus open.
            var s = SceneAccess.Returning(() => GameServices.GetChallengeManager().SetChallengeData(1, 3));
            s.Do("click ChallengeButton");
            var menu = SceneAccess.Menu<ChallengeMenu>();
            Assert.Equal(MenuType.Challenge, SceneAccess.Active);
            // Shows one of 30 levels finished.
            Assert.Equal("1/30", menu.LevelRatioText.text);
            var first = Enumerable.Range(0, 3).Select(i => SceneAccess.Slot(menu.GridLayout, i)).ToList();
            // Three stars on level 1 unlock level 2, and level 3 stays locked. Labels are 1-based,
            // so slot 1 reads "2".
            Assert.Equal(new[] { true, true, false }, first.Select(b => b.interactable));
            Assert.Equal(new[] { 3, 0, 0 }, first.Select(SceneAccess.Stars));
            Assert.Equal("2", first[1].GetComponentInChildren<Text>().text);

            // Scrolled to position 0, the grid shows the last levels: slot 0 is gone and slot 29,
            // labelled 30, is present.
            s.Do("scroll ScrollView 0");
            Assert.Null(SceneAccess.Slot(menu.GridLayout, 0));
            Assert.Equal("30", SceneAccess.Slot(menu.GridLayout, 29).GetComponentInChildren<Text>().text);
            s.Do("click BackToHome");
            Assert.Equal(MenuType.Main, SceneAccess.Active);
            Play.NoExceptions();
        }

        [Fact]
        public void PlayChallenge_StarsAtThirdsGroundCompletesAndUnlocksFallingOutFails()
        {
            var s = SceneAccess.Returning();
            // A live view of saved stars per level, read while level 1 is played.
            var saved = GameServices.GetChallengeManager().GetSavedChallengeData().data;
            s.Do("click ChallengeButton");
            s.Do("click Button Component0");
            Assert.Equal(MenuType.ChallengeInGame, SceneAccess.Active);
            // Level 1 places its star rulers at depths 5, 9 and 13.
            Assert.Equal(new[] { 5, 9, 13 }, Pools.core.GetGroup(CoreMatcher.ChallengeStarRuler).GetEntities().Select(e => e.challengeStarRuler.depth).OrderBy(d => d));
            var info = SceneAccess.Menu<ChallengeInGameMenu>().ChallengeInfoText;
            var shown = new List<string>();
            var stars = new List<int>();
            // Records each distinct info text while it is visible, so the order of messages shown
            // during play is kept.
            Action note = () => { if (info.gameObject.activeSelf && !shown.Contains(info.text)) shown.Add(info.text); };
            SceneAccess.Until(s, () => SceneAccess.Active == MenuType.Challenge, () =>
            {
                note();
                if (!stars.Contains(saved["challenge1"])) stars.Add(saved["challenge1"]);
            });
            // Stars were saved one at a time as the rulers were passed, never jumping past a
            // count.
            Assert.Equal(new[] { 0, 1, 2, 3 }, stars);
            Assert.Equal(new[] { "Level Completed" }, shown);
            Assert.Equal(3, Pools.ui.star.value);
            Assert.True(SceneAccess.Slot(SceneAccess.Menu<ChallengeMenu>().GridLayout, 1).interactable);

            // Level 2 is now open. The push input sends the player out of the level, which must
            // end it as failed without saving stars.
            s.Do("click Button Component1");
            s.Do("push 12 0");
            SceneAccess.Until(s, () => SceneAccess.Active == MenuType.Challenge, note);
            Assert.Equal("Level Failed", shown.Last());
            Assert.Equal(0, saved["challenge2"]);
            Play.NoExceptions();
        }

        [Fact]
        public void DailyChallenges_NewSetOnExpiryCountdownUnlockInTurnAndBonus()
        {
            var s = SceneAccess.Returning(() =>
            {
                GameServices.GetDailyChallengeManager().SetDailyChallengeData(1, 3);
                // The saved daily set started two days ago and lasts one day, so it has expired
                // and a new set must be made when the game starts.
                var old = new DailyChallengeState(DateTime.UtcNow.AddDays(-2), TimeSpan.FromDays(1));
                GameServices.GetDB().SetString("dailystate", Json.Serialize(old), true);
            });
            // Starting the new set schedules a reminder for when it runs out, about 24 hours
            // ahead.
            var reminder = Area730.Notifications.AndroidNotifications.StandInScheduled[100];
            Assert.Equal("New Levels are available", reminder.body);
            Assert.InRange(reminder.delay.TotalHours, 23.9, 24);
            s.Do("click ChallengeButton");
            var menu = SceneAccess.Menu<ChallengeMenu>();
            // The countdown shows hours and minutes left; 23:58 or 23:59 allows for the time taken
            // to start.
            Assert.Matches("^23:5[89]$", menu.DailyChallengeText.text);
            // Only the first daily level is open at first; each one unlocks the next.
            Assert.Equal(new[] { true, false, false }, menu.DailyChallengeButtons.Select(b => b.interactable));

            using (var ga = new Loopback())
            {
                s.Do("click DailyButton1");
                Assert.Equal(MenuType.ChallengeInGame, SceneAccess.Active);
                SceneAccess.Until(s, () => SceneAccess.Active == MenuType.Challenge);
                // The star counter must reach 4: the three stars earned plus one.
                SceneAccess.Until(s, () => Pools.ui.star.value == 3 + 1);
                // The end-game event for the daily level, marked game_t "dch", carries the 3 stars
                // earned.
                Assert.Equal("3", (string)ga.Events(GameConfig.ANALYTICS__ENDGAME, 1).Single(p => (string)p["game_t"] == "dch")["star_count"]);
            }
            Assert.Equal(new[] { true, true, false }, menu.DailyChallengeButtons.Select(b => b.interactable));
            Assert.Equal(3, SceneAccess.Stars(menu.DailyChallengeButtons[0]));
            Play.NoExceptions();
        }

        [Fact]
        public void SkinShop_BuysWithEnoughStarsSelectsOwnedAndDressesTheTarget()
        {
            // Seeds 60 stars, enough for skin 1 but not skin 4.
            var s = SceneAccess.Returning(() => GameServices.GetDB().SetInt(GameConfig.STAR_KEY, 60, true));
            using (var ga = new Loopback())
            {
                var skins = GameServices.GetSkinManager();
                s.Do("click SkinShopButton");
                Assert.Equal(MenuType.SkinShop, SceneAccess.Active);
                s.Do("click Button Component4");
                Assert.Contains("Not enough stars", SceneAccess.Floating);
                Assert.False(skins.GetSavedSkinData().savedData[4]);

                s.Do("click Button Component1");
                Assert.Contains("Skin purchased", SceneAccess.Floating);
                // Skin 1 costs 50, so 60 - 50 leaves 10, both in the UI pool and in storage.
                Assert.Equal(10, Pools.ui.star.value);
                Assert.Equal(10, GameServices.GetDB().GetInt(GameConfig.STAR_KEY));
                Assert.True(skins.GetSavedSkinData().savedData[1]);
                Assert.Equal(1, GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY));
                var bought = ga.Events(GameConfig.ANALYTICS__SKIN, 1).Single();
                Assert.Equal(new[] { "1", "50" }, new[] { (string)bought["id"], (string)bought["price"] });

                s.Do("click Button Component0");
                Assert.Contains("Skin selected", SceneAccess.Floating);
                Assert.Equal(0, GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY));
                // Selecting a skin already owned switches to it again without charging, so stars
                // stay at 10.
                s.Do("click Button Component1");
                Assert.Equal(1, GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY));
                Assert.Equal(10, Pools.ui.star.value);

                var grid = SceneAccess.Menu<SkinShopMenu>().GridLayout;
                s.Do("scroll ScrollView 0");
                Assert.Null(SceneAccess.Slot(grid, 0));
                Assert.NotNull(SceneAccess.Slot(grid, 29));
                s.Do("click BackToHome");
                s.Do("click PlayButton");
                var skin1 = skins.GetSkinGenerator().skinData[1].sprite;
                // Starting a game dresses the target with the sprite of the selected skin.
                Assert.Same(skin1, Pools.core.targetEntity.view.gameObject.GetComponent<SpriteRenderer>().sprite);
            }
            Play.NoExceptions();
        }

        [Fact]
        public void Share_RendersScoreOrHighScoreWithSkinSharesAndCloses()
        {
            var s = SceneAccess.Returning(() =>
            {
                // Seeds a high score of 120 and a last score of 35 so the two share buttons show
                // different numbers.
                GameServices.GetDB().SetInt(GameConfig.HIGH_SCORE_KEY, 120, true);
                GameServices.GetDB().SetInt(GameConfig.TEMP_SCORE_KEY, 35, true);
            });
            var menu = SceneAccess.Menu<ShareScreenMenu>();
            // Each entry is a button name and the score its share screen must show.
            foreach (var share in new[] { "ScoreShareButton 35", "HighScoreShareButton 120" })
            {
                s.Do("click " + share.Split(' ')[0]);
                Assert.Equal(MenuType.ShareScreen, SceneAccess.Active);
                var canvas = StandIn.Roots.Last(r => r.name == "ShareScreenManager").GetComponentInChildren<ShareCanvas>();
                Assert.Equal(share.Split(' ')[1], canvas.ScoreText.text);
                Assert.Same(GameServices.GetSkinManager().GetSkin(), canvas.Skin.sprite);
                // The rendered share image must be the texture that is handed to the share call.
                var image = menu.shareImage.sprite.texture;
                Assert.Equal(926, image.width);
                s.Do("click ShareButton");
                Assert.Same(image, NativeShare.StandInShared.Last());
                s.Do("click CloseButton");
                Assert.Equal(MenuType.Main, SceneAccess.Active);
            }
            Assert.Equal(2, NativeShare.StandInShared.Count);
            Play.NoExceptions();
        }

        [Fact]
        public void SoundToggle_FlipsSettingIconAndSoundsOnMainAndPauseMenus()
        {
            var s = Play.Game();
            var played = DarkTonic.MasterAudio.MasterAudio.StandInPlayed;
            var main = SceneAccess.Menu<MainMenu>();
            s.Do("click SoundButton");
            // SFX is read with true as the default, so false here means the click stored off.
            Assert.False(GameServices.GetDB().GetBool(SettingsType.SFX, true));
            Assert.Same(main.SoundSprites.offSprite, main.SoundButton.transform.GetChild(0).GetComponent<Image>().sprite);
            s.Do("click PlayButton");
            s.Do("click PauseButton");
            // No sound has played so far because the toggle turned it off on the first click.
            Assert.Empty(played);
            var pause = SceneAccess.Menu<PauseMenu>();
            // The pause menu reads the same setting, so it shows the off icon too.
            Assert.Same(pause.SoundSprites.offSprite, pause.SoundButton.transform.GetChild(0).GetComponent<Image>().sprite);

            s.Do("click SoundButton");
            Assert.True(GameServices.GetDB().GetBool(SettingsType.SFX, true));
            Assert.Same(pause.SoundSprites.onSprite, pause.SoundButton.transform.GetChild(0).GetComponent<Image>().sprite);
            // With sound back on, the toggle's own tap is the first sound played.
            Assert.Equal(new[] { "UI_TAP" }, played);
            s.Do("click ResumeButton");
            // Resuming plays one more sound.
            Assert.Equal(2, played.Count);
            Play.NoExceptions();
        }

        [Fact]
        public void BackKey_FollowsEachMenusRule()
        {
            var s = SceneAccess.Returning();
            s.Do("key Escape");
            Assert.Equal(MenuType.Main, SceneAccess.Active);
            // On the main menu the back key keeps the menu and sends the Android task to the
            // background.
            Assert.Contains(AndroidJavaObject.StandInCalls, c => c.EndsWith("moveTaskToBack(True)"));
            foreach (var button in new[] { "ChallengeButton", "HighScoreShareButton" })
            {
                s.Do("click " + button);
                s.Do("key Escape");
                Assert.Equal(MenuType.Main, SceneAccess.Active);
            }
            s.Do("click PlayButton");
            s.Do("key Escape");
            Assert.Equal(MenuType.Pause, SceneAccess.Active);
            // Back in play opens the pause menu and stops time; from About it returns to pause,
            // and from pause it resumes play with time restored to 1.
            Assert.Equal(0, Time.timeScale);
            s.Do("click AboutUsButton");
            s.Do("key Escape");
            Assert.Equal(MenuType.Pause, SceneAccess.Active);
            s.Do("key Escape");
            Assert.Equal(MenuType.InGame, SceneAccess.Active);
            Assert.Equal(1, Time.timeScale);
            Play.NoExceptions();
        }
    }
}
