using System;
using System.IO;
using System.Linq;
using Entitas;
using Host;
using MenuSystem;
using UnityEngine;
using Xunit;
using Played = DarkTonic.MasterAudio.MasterAudio;

namespace Game.Tests
{
    /// <summary>Starts the game scene on stored values and reaches the endless board.</summary>
    static class Endless
    {
        /// <summary>
        /// A JSON fragment that marks the tutorial done; tests join it to other fragments with a
        /// comma, as in "\"highscore\":\"3\"," + Veteran.
        /// </summary>
        public const string Veteran = "\"tutorial_done\":\"1\"";

        /// <summary>
        /// With strings such as "\"star\":\"7\"" the file reads {"strings":{"star":"7"}}; with null
        /// nothing is written to the new path before the game starts.
        /// </summary>
        public static Session Game(string strings = null)
        {
            var path = Play.NewPrefsPath();
            if (strings != null)
            {
                File.WriteAllText(path, "{\"strings\":{" + strings + "}}");
            }
            return Play.Game(path);
        }

        public static Entity[] Pieces(bool clickable = false)
        {
            // Clickable mode matches the Clickable group; otherwise every entity with both Gravity
            // and View is taken, and the target entity is left out in both cases.
            var m = clickable ? CoreMatcher.Clickable : Matcher.AllOf(CoreMatcher.Gravity, CoreMatcher.View);
            return Pools.core.GetGroup(m).GetEntities().Where(e => !e.isTarget).ToArray();
        }

        /// <summary>
        /// Uses the view game object's world position, which can differ from the entity's own
        /// transform component that other checks read.
        /// </summary>
        public static Vector3 At(Entity e) { return e.view.gameObject.transform.position; }

        public static string Tap(Session s, Entity e)
        {
            var p = At(e);
            // Invariant formatting keeps a dot as the decimal separator whatever the current
            // culture is.
            return s.Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
        }

        public static Entity Step()
        {
            // The one tutorial piece whose step equals the current tutorial step; Single throws if
            // there is none or more than one.
            return Pools.core.GetGroup(CoreMatcher.TutorialPiece).GetEntities().Single(e => e.tutorialPiece.step == Pools.core.tutorial.step);
        }

        public static string Loss(Session s)
        {
            // Pushes the target and waits 7 seconds, which covers the last call and return to the
            // menu (2 plus 3.6 seconds in the game-over test); both command outputs are returned
            // together.
            return s.Do("push 12 0") + s.Do("wait 7");
        }

        public static Entity Top()
        {
            // The highest clickable piece by view y; First throws when no piece is clickable.
            return Pieces(true).OrderByDescending(e => At(e).y).First();
        }

        public static int Sounds(string name) { return Played.StandInPlayed.Count(p => p == name); }

        /// <summary>
        /// A default of -1 tells a missing key apart from a stored zero.
        /// </summary>
        public static int Stored(string key) { return GameServices.GetDB().GetInt(key, -1); }
    }

    /// <summary>The endless jobs, one test each, played through the host's game scene.</summary>
    public class EndlessGameTests
    {
        [Fact]
        public void Start_ShowsStoredTotalsAndStartsTheServices()
        {
            // ScoreText shows the stored temp_score of 15, not a fresh zero.
            var s = Endless.Game("\"star\":\"7\",\"highscore\":\"40\",\"temp_score\":\"15\"");
            var look = s.Do("look");
            Assert.Equal(MenuType.Main, SceneAccess.Active);
            Assert.Contains("texts: HighScoreText \"40\", ScoreText \"15\", StarText \"7\"", look);
            // The lookup defaults to true, so reading false proves the services stored
            // GPGSInitialAuth at start.
            Assert.False(GameServices.GetDB().GetBool("GPGSInitialAuth", true));
            Assert.Equal(3, GameServices.GetDailyChallengeManager().GetDailyChallenge().challengeData.Count);
            Play.NoExceptions();
        }

        [Fact]
        public void PlayEndless_BuildsTheBoardAndTeachesThreeTaps()
        {
            var s = Endless.Game();
            s.Do("click PlayButton");
            Assert.Equal(MenuType.InGame, SceneAccess.Active);
            Assert.True(Pools.core.targetEntity.hasView);
            // The board starts with three loaded levels, and its only star ruler sits at depth 10.
            Assert.Equal(3, Pools.core.gameState.data.numberOfLoadedLevels);
            var board = Endless.Pieces();
            Assert.Equal(10, Pools.core.GetGroup(CoreMatcher.StarRuler).GetEntities().Single().starRuler.depth);
            // Averages the blue channel of the piece colours inside a y band; pieces above 0 must
            // be bluer than those below -4, so colour shifts with depth.
            Func<Func<float, bool>, double> blue = level => Endless.Pieces().Where(e => level(e.transform.position.y))
                .Average(e => e.view.gameObject.GetComponent<SpriteRenderer>().color.b);
            Assert.True(blue(y => y > 0) > blue(y => y < -4));

            // The true argument includes inactive objects, so the hand is found even in states
            // where it is hidden.
            var hand = StandIn.Roots.First(r => r.name == "EndlessGame").GetComponentsInChildren<PooledObject>(true)
                .First(p => p.objectKey == "tutorialHand").gameObject;
            Assert.True(hand.activeSelf);
            // The Tap! text may show in either the wait output or the look output, so both are
            // searched together.
            Assert.Contains("\"Tap!\"", s.Do("wait 0.6") + s.Do("look"));
            // Each step leaves exactly one clickable piece whose tutorial step matches the loop
            // counter, and the tutorial flag stays false until the third tap.
            for (int step = 1; step <= 3; step++)
            {
                Assert.False(GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY));
                var open = board.Where(e => e.isClickable).ToList();
                Assert.Equal(step, open.Single().tutorialPiece.step);
                Endless.Tap(s, open[0]);
            }
            // After the third tap the tutorial is stored as done, every piece becomes clickable
            // and the hand is hidden.
            Assert.True(GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY));
            Assert.All(Endless.Pieces(), e => Assert.True(e.isClickable));
            Assert.False(hand.activeSelf);
            Play.NoExceptions();
        }

        [Fact]
        public void TapPiece_ScoresFiveAndBeatsTheHighScoreOnce()
        {
            // A stored high score of 3 makes the first 5-point tap a new high score.
            var s = Endless.Game("\"highscore\":\"3\"," + Endless.Veteran);
            s.Do("click PlayButton");
            var piece = Endless.Top();
            int id = piece.view.gameObject.GetComponent<Piece>().PieceId;
            Endless.Tap(s, piece);
            var look = s.Do("look");
            Assert.False(piece.hasView);
            Assert.Equal(5, Pools.ui.score.value);
            Assert.Equal(5, Pools.core.gameState.data.score);
            Assert.Contains("floating: \"5\"", look);
            Assert.Equal(1, Endless.Sounds("REMOVE_BLOCK"));
            // The explosion particles sit under a parent named after the piece id, such as
            // Piece7Explosion.
            Assert.Contains(Main.GetInstance().GetComponentsInChildren<ParticleSystem>(false), p => p.transform.parent.name.StartsWith("Piece" + id + "Explosion"));
            Assert.Equal(5, Pools.ui.highScore.value);
            Assert.Equal(5, Endless.Stored(GameConfig.HIGH_SCORE_KEY));
            Assert.Contains("EndlessHighScoreInfoText \"New high score!\"", look);
            Assert.Equal(1, Endless.Sounds("NEW_HIGHSCORE"));

            // The second tap raises the high score to 10, but the sound count stays at 1: the
            // new-high-score sound plays once per round.
            Endless.Tap(s, Endless.Top());
            Assert.Equal(10, Pools.ui.highScore.value);
            Assert.Equal(1, Endless.Sounds("NEW_HIGHSCORE"));
            Play.NoExceptions();
        }

        [Fact]
        public void Descend_CameraFollowsLevelsLoadAndRulersPayStars()
        {
            var s = Endless.Game(Endless.Veteran);
            s.Do("click PlayButton");
            // Pieces that start kinematic must all have become dynamic two seconds later if they
            // still have a view, while newly loaded pieces are kinematic.
            var resting = Endless.Pieces().Where(e => e.view.gameObject.GetComponent<Rigidbody2D>().isKinematic).ToList();
            Assert.NotEmpty(resting);
            s.Do("wait 2");
            float y = Endless.At(Pools.core.targetEntity).y;
            Assert.InRange(y, -30, -5);
            // The camera follows the target, staying CAMERA_TRACKING_POINT above it to within 0.5.
            Assert.Equal(y - GameConfig.CAMERA_TRACKING_POINT, Camera.main.transform.position.y, 0.5);
            Assert.True(Pools.core.gameState.data.numberOfLoadedLevels > 5);
            Assert.All(resting.Where(e => e.hasView), e => Assert.False(e.view.gameObject.GetComponent<Rigidbody2D>().isKinematic));
            Assert.Contains(Endless.Pieces(), e => e.view.gameObject.GetComponent<Rigidbody2D>().isKinematic);
            Assert.Contains(Pools.core.GetGroup(CoreMatcher.StarRuler).GetEntities(), e => e.starRuler.depth == 30);
            // Passing rulers down to depth 30 pays between 1 and 3 stars, and the stored value
            // matches.
            Assert.InRange(Pools.ui.star.value, 1, 3);
            Assert.Equal(Pools.ui.star.value, Endless.Stored(GameConfig.STAR_KEY));
            Play.NoExceptions();
        }

        [Fact]
        public void StarBooster_SpendsFiftyAndClearsTheTopBands()
        {
            var s = Endless.Game("\"star\":\"60\"," + Endless.Veteran);
            s.Do("click PlayButton");
            // Counts the pieces in the top band before the booster so the score can be checked as
            // 5 per cleared piece.
            int top = Endless.Pieces().Count(e => e.transform.position.y > -GameConfig.ITERATION_SIZE);
            Assert.Contains("BoosterStarButton", s.Do("look"));
            s.Do("click BoosterStarButton");
            // 60 stored stars minus the booster's 50 leaves 10, both shown and stored.
            Assert.Equal(10, Pools.ui.star.value);
            Assert.Equal(10, Endless.Stored(GameConfig.STAR_KEY));
            Assert.Equal(5 * top, Pools.ui.score.value);
            Assert.DoesNotContain(Endless.Pieces(), e => e.transform.position.y > -GameConfig.ITERATION_SIZE);
            // Right after the click the booster's iteration is 4, and its button is no longer
            // offered.
            Assert.Equal(4, Pools.core.startBoosterEntity.startBooster.iteration);
            Assert.DoesNotContain("BoosterStarButton", s.Do("look"));
            Play.NoExceptions();
        }

        [Fact]
        public void Pause_FreezesTheGameFromButtonBackKeyAndBackground()
        {
            var s = Endless.Game(Endless.Veteran);
            s.Do("click PlayButton");
            // The Escape key, the host's background pause and the pause button must each set
            // timeScale to 0, and resuming must bring it back to 1 before the next round of the
            // loop.
            foreach (var open in new[] { "key Escape", "pause", "click PauseButton" })
            {
                Assert.Equal(1, Time.timeScale);
                s.Do(open);
                Assert.Equal(MenuType.Pause, SceneAccess.Active);
                Assert.Equal(0, Time.timeScale);
                s.Do("click ResumeButton");
                Assert.Equal(MenuType.InGame, SceneAccess.Active);
            }
            s.Do("click PauseButton");
            // While paused, the target must not move during a one-second wait.
            var y = Endless.At(Pools.core.targetEntity).y;
            s.Do("wait 1");
            Assert.Equal(y, Endless.At(Pools.core.targetEntity).y);
            Assert.Contains("UserIDText \"" + GameServices.GetUserService().GetUserID() + "\"", s.Do("look"));

            // The sound button stores SFX as false, and look reports the button with its off
            // label.
            s.Do("click SoundButton");
            Assert.False(GameServices.GetDB().GetBool(SettingsType.SFX, true));
            Assert.Contains("SoundButton [sound off]", s.Do("look"));

            s.Do("click AboutUsButton");
            Assert.Equal(MenuType.Credits, SceneAccess.Active);
            var credits = Main.GetInstance().menuManager.activeMenu.GetComponent<CreditsMenu>().label.transform;
            float start = credits.localPosition.y;
            s.Do("wait 0.5");
            // The credits label's local y must grow within half a second, so the credits scroll
            // up.
            Assert.True(credits.localPosition.y > start);
            s.Do("click CloseButton");
            Assert.Equal(MenuType.Pause, SceneAccess.Active);
            Play.NoExceptions();
        }

        [Fact]
        public void SaveAndResume_HomeKeepsTheBoardUntilGameOver()
        {
            var s = Endless.Game(Endless.Veteran);
            // The loopback collects the analytics events that ga.Events reads back by kind and
            // count.
            using (var ga = new Loopback())
            {
                s.Do("click PlayButton");
                Endless.Tap(s, Endless.Top());
                s.Do("click PauseButton");
                int index = Pools.core.gameState.data.gameIndex;
                float y = Endless.At(Pools.core.targetEntity).y;
                s.Do("click HomeButton");
                Assert.Equal(MenuType.Main, SceneAccess.Active);
                // Going home stores a resumable save, so the next play restores score 5, the same
                // game index and the target's y to three decimals.
                Assert.NotNull(GameServices.GetSaveGameManager().LoadGame());

                s.Do("click PlayButton");
                Assert.Equal(5, Pools.ui.score.value);
                Assert.Equal(index, Pools.core.gameState.data.gameIndex);
                Assert.Equal(y, Pools.core.targetEntity.transform.position.y, 3);
                // Sorting the start event types makes the check independent of order: one new game
                // and one mid-game resume.
                Assert.Equal(new[] { "midg", "newg" }, ga.Events("start", 2).Select(e => (string)e["type"]).OrderBy(t => t));

                // Losing deletes the save, so the next play is a new game with score 0, the next
                // game index and another newg event.
                Endless.Loss(s);
                Assert.Null(GameServices.GetSaveGameManager().LoadGame());
                s.Do("click PlayButton");
                Assert.Equal(0, Pools.ui.score.value);
                Assert.Equal(index + 1, Pools.core.gameState.data.gameIndex);
                Assert.Equal(new[] { "midg", "newg", "newg" }, ga.Events("start", 3).Select(e => (string)e["type"]).OrderBy(t => t));
            }
            Play.NoExceptions();
        }

        [Fact]
        public void GameOver_LastCallThenReportsAndReturnsToTheMenu()
        {
            var s = Endless.Game(Endless.Veteran);
            // Allowing sign-in lets the leaderboard click sign in, so the score and achievement
            // can be reported at the end.
            GooglePlayGames.PlayGamesPlatform.StandInAllowSignIn = true;
            s.Do("click LeaderBoardButton");
            using (var ga = new Loopback())
            {
                s.Do("click PlayButton");
                Endless.Tap(s, Endless.Top());
                s.Do("pause");
                s.Do("resume");
                s.Do("click ResumeButton");
                Assert.NotNull(GameServices.GetSaveGameManager().LoadGame());
                // About 5.5 seconds of play then a push off the board triggers the last call
                // within 2 seconds: the pause button hides, the save is deleted and the grayscale
                // effect starts.
                s.Do("wait 5.5");
                s.Do("push 12 0");
                s.Do("wait 2");
                var look = s.Do("look");
                Assert.True(Pools.core.gameState.data.lastCallTriggered);
                Assert.Contains("EndlessInfoText \"Last call!\"", look);
                Assert.DoesNotContain("PauseButton", look);
                Assert.Null(GameServices.GetSaveGameManager().LoadGame());
                Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().effectAmount > 0);

                // A further 3.6 seconds ends the round: main menu, one END sound, a fully black
                // grayscale, the camera back at (0, 0, -10), an endgame event with score 5, a
                // leaderboard score of 5 and achievement_star at 100.
                s.Do("wait 3.6");
                Assert.Equal(MenuType.Main, SceneAccess.Active);
                Assert.Equal(1, Endless.Sounds("END"));
                Assert.True(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().StandInBlack);
                Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
                var end = ga.Events("endgame", 1).Single();
                Assert.Equal("5", (string)end["score"]);
                Assert.Equal(5, GooglePlayGames.PlayGamesPlatform.StandInScores.Values.Single());
                Assert.Equal(100, GooglePlayGames.PlayGamesPlatform.StandInAchievements["achievement_star"]);
            }
            Play.NoExceptions();
        }
    }
}
