/*
 * Tests the endless rules one area at a time: how ObjectCreator places and colours pieces, and how
 * rulers and levels follow the descent. Further areas are the star booster's bands and the free
 * boosters, the tutorial locks, the save round trip and the saves that cannot resume. The
 * high-score banner and interstitial pacing complete the set. Most tests play through the host
 * with the Endless helpers; the ObjectCreator tests start a game scene and then call CreatePiece
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entitas;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ObjectCreator: mirroring, level offset, stroke inset and depth colouring of new pieces.</summary>
    public class ObjectCreatorRules : IDisposable
    {
        /// <summary>
        /// Each call starts a fresh game, creates one piece and returns the newest clickable entity
        /// by creation index. The arguments are piece id, position, scale, z rotation, mirror mode
        /// and number of loaded levels.
        /// </summary>
        static Entity Create(int id, float x, float y, float sx, float sy, float rot, int mode, int levels)
        {
            Play.Game();
            ObjectCreator.CreatePiece(new PieceData { pieceID = id, position = new CustomVector3(x, y), scale = new CustomVector3(sx, sy, 1), eulerAngles = new CustomVector3(0, 0, rot) }, mode, levels);
            return Pools.core.GetGroup(CoreMatcher.Clickable).GetEntities().OrderBy(e => e.creationIndex).Last();
        }

        /// <summary>
        /// Compares the colour's red, green and blue with the vector's x, y and z; the summed
        /// absolute difference must stay below 0.001.
        /// </summary>
        static void Near(Color want, CustomVector3 got)
        {
            Assert.True(Math.Abs(want.r - got.x) + Math.Abs(want.g - got.y) + Math.Abs(want.b - got.z) < 1e-3, want + " != " + got.ToColor());
        }

        /// <summary>
        /// xUnit disposes the class after each test, so the core pool is reset between the
        /// CreatePiece cases.
        /// </summary>
        public void Dispose()
        {
            Pools.core.Reset();
        }

        [Theory]
        [InlineData(0, 0f, -1f, -5f, 2f, 1f)]
        [InlineData(1, 0f, 1f, -5f, -2f, 1f)]
        [InlineData(1, 90f, 1f, -5f, 2f, -1f)]
        [InlineData(2, 0f, -1f, -7f, 2f, -1f)]
        [InlineData(2, 270f, -1f, -7f, -2f, 1f)]
        [InlineData(3, 90f, 1f, -7f, -2f, -1f)]
        public void Mirroring_MovesThePieceAndFlipsTheScaleAlongTheMirror(int mode, float rot, float x, float y, float sx, float sy)
        {
            // All rows start from (-1, 3) with scale (2, 1) and two levels. Mode 0 only lowers y
            // to -5, and mode 1 mirrors x to 1 and flips the x scale. At 90 degrees mode 1 flips
            // the y scale instead. Mode 2 gives y -7, mode 3 mirrors both, and each flips the
            // scale that lies along its mirror after rotation.
            var t = Create(1, -1, 3, 2, 1, rot, mode, 2).transform;
            Assert.Equal(new[] { x, y, sx, sy }, new[] { t.position.x, t.position.y, t.scale.x, t.scale.y });
        }

        [Fact]
        public void StrokedPiece_ShrinksTowardZeroAndItsStrokeGrowsBack()
        {
            // Mode 1 mirrors the (2, 1) scale to -1.9 and 0.9, so 0.1 is taken toward zero on each
            // axis. The stroke child's scale of 2/1.9 and 1/0.9 brings it back to the full size.
            var e = Create(0, 3, 1, 2, 1, 0, 1, 0);
            Assert.Equal(-1.9f, e.transform.scale.x, 4);
            Assert.Equal(0.9f, e.transform.scale.y, 4);
            Assert.Equal(2 / 1.9f, e.strokeTransform.scale.x, 4);
            Assert.Equal(1 / 0.9f, e.strokeTransform.scale.y, 4);
        }

        [Fact]
        public void Colour_BlendsWithDepthAcrossLevelsAndWrapsThePalette()
        {
            var c = GameConfig.Colors;
            Func<int, float, Entity> at = (levels, y) => Create(1, 0, y, 1, 1, 0, 0, levels);
            // Levels 0 at y 4 give palette colour 0, and levels 1 at y 2 give three quarters of
            // the way to colour 1. Levels 2 at y 4 give colour 1. Levels 11 at y 0 and levels 12
            // at y 4 give colour 0 again, so the palette wraps.
            Near(c[0], at(0, 4).color.color);
            Near(c[0] + (c[1] - c[0]) * 0.75f, at(1, 2).color.color);
            Near(c[1], at(2, 4).color.color);
            Near(c[0], at(11, 0).color.color);
            Near(c[0], at(12, 4).color.color);

            var e = at(0, 4);
            HSBColor fill = HSBColor.FromColor(e.color.color.ToColor()), stroke = HSBColor.FromColor(e.strokeColor.color.ToColor());
            // The stroke keeps the fill's hue, has 0.1 less saturation and is brighter.
            Assert.Equal(fill.h, stroke.h, 2);
            Assert.Equal(fill.s - 0.1f, stroke.s, 2);
            Assert.True(stroke.b > fill.b);

            // The same piece at x 2 is tinted: every channel moves by the same amount d, 20/255 in
            // size, and is capped at 0.9.
            var off = Create(1, 2, 4, 1, 1, 0, 0, 0).color.color;
            float d = off.x - c[0].r;
            Assert.Equal(20 / 255f, Math.Abs(d), 3);
            Func<float, float> cap = v => Math.Min(0.9f, v + d);
            Near(new Color(cap(c[0].r), cap(c[0].g), cap(c[0].b)), off);
        }
    }

    /// <summary>Star rulers and level loading as the target descends.</summary>
    public class EndlessDepthRules
    {
        [Fact]
        public void Descent_RulersEveryTenUnitsPayOnceAndLevelsStayLoadedBelowTheView()
        {
            var s = Endless.Game(Endless.Veteran);
            s.Do("click PlayButton");
            var paid = new List<int>();
            // Records the ruler depth each time a star is collected, giving the depths that
            // actually paid.
            Pools.core.GetGroup(CoreMatcher.CollectStar).OnEntityAdded += (g, e, i, c) => paid.Add(e.starRuler.depth);
            var made = new SortedSet<int>();
            // 180 waits of 0.0167 seconds are about three seconds of play. On every frame the
            // bottom of the loaded levels, -LEVEL_HEIGHT times their count, must lie below the
            // camera's lower edge.
            for (int f = 0; f < 180; f++)
            {
                s.Do("wait 0.0167");
                made.UnionWith(Pools.core.GetGroup(CoreMatcher.StarRuler).GetEntities().Select(e => e.starRuler.depth));
                float lowest = -GameConfig.LEVEL_HEIGHT * Pools.core.gameState.data.numberOfLoadedLevels;
                Assert.True(lowest < Camera.main.transform.position.y - GameConfig.CAMERA_SIZE, "no level below the view at frame " + f);
            }
            // Rulers appear at depths 10, 20, 30 and so on with no gap, and the paid depths form
            // the same kind of run from 10. At most two of the lowest rulers may still be unpaid,
            // yet at least three are paid. With no stored stars, the star total equals the number
            // of rulers paid.
            Assert.Equal(Enumerable.Range(1, made.Count).Select(k => 10 * k), made);
            Assert.Equal(Enumerable.Range(1, paid.Count).Select(k => 10 * k), paid);
            Assert.InRange(paid.Count, Math.Max(3, made.Count - 2), made.Count);
            Assert.Equal(paid.Count, Pools.ui.star.value);
            Play.NoExceptions();
        }
    }

    /// <summary>StartBoosterSystem's bands and the boosters that cost no stars.</summary>
    public class EndlessBoosterRules
    {
        [Fact]
        public void StarBooster_ClearsEachBandJustAheadOfTheTargetAndWithholdsStars()
        {
            var s = Endless.Game("\"star\":\"60\"," + Endless.Veteran);
            var wrong = new List<string>();
            int exploded = 0;
            // Only explosions during the booster count. The band's top is START_POINT - 1 -
            // ITERATION_SIZE * (ITERATION_COUNT - iteration), so each drop of the iteration by one
            // lowers it by ITERATION_SIZE. The piece must lie within one band below that top, and
            // the target between the top and START_POINT above it.
            Pools.core.GetGroup(CoreMatcher.Explosion).OnEntityAdded += (g, e, i, c) =>
            {
                if (!Pools.core.hasStartBooster)
                {
                    return;
                }
                exploded++;
                int band = Pools.core.startBoosterEntity.startBooster.iteration;
                float top = GameConfig.START_POINT - 1 - GameConfig.ITERATION_SIZE * (GameConfig.ITERATION_COUNT - band);
                float y = Endless.At(e).y, target = Endless.At(Pools.core.targetEntity).y;
                if (y > top || y < top - GameConfig.ITERATION_SIZE || target < top || target > top + GameConfig.START_POINT)
                {
                    wrong.Add("band " + band + ": piece at " + y + ", target at " + target);
                }
            };
            s.Do("click PlayButton");
            s.Do("click BoosterStarButton");
            // Runs until the booster entity is gone. By then more than ten pieces have exploded,
            // and the star count is still 60 minus 50. Only after one more second does it rise
            // above 10.
            SceneAccess.Until(s, () => !Pools.core.hasStartBooster);
            Assert.Empty(wrong);
            Assert.True(exploded > 10);
            Assert.True(Pools.core.gameState.data.distance >= 13);
            Assert.Equal(10, Pools.ui.star.value);
            s.Do("wait 1");
            Assert.True(Pools.ui.star.value > 10);
            Play.NoExceptions();
        }

        /// <summary>
        /// With 20 stars the star booster is not offered. The rewarded button shows one rewarded ad
        /// and records headStart rewarded, and B records none without an ad. Both clear every piece
        /// above y 0 and leave the stars at 20.
        /// </summary>
        [Theory]
        [InlineData("click BoosterRewardedButton", "rewarded", 1)]
        [InlineData("key B", "none", 0)]
        public void FreeBoosters_ClearTheTopWithoutSpendingStars(string start, string kind, int videos)
        {
            var s = Endless.Game("\"star\":\"20\"," + Endless.Veteran);
            s.Do("click PlayButton");
            Assert.DoesNotContain("BoosterStarButton", s.Do("look"));
            s.Do(start);
            Assert.Equal(videos, MoPub.StandInShown.Count(a => a.Contains("rewarded")));
            Assert.Equal(kind, Pools.core.gameState.data.headStart);
            Assert.DoesNotContain(Endless.Pieces(), e => e.transform.position.y > 0);
            Assert.Equal(20, Pools.ui.star.value);
            Play.NoExceptions();
        }
    }

    /// <summary>Tutorial locks and its restart while unfinished.</summary>
    public class EndlessTutorialRules
    {
        [Fact]
        public void Tutorial_LockedPiecesIgnoreTapsAndAnUnfinishedTutorialStartsOver()
        {
            var s = Endless.Game();
            s.Do("click PlayButton");
            // A piece in the first level that is not clickable ignores a tap, which leaves it with
            // its view and the score at 0.
            var locked = Endless.Pieces().First(e => !e.isClickable && Endless.At(e).y > -GameConfig.LEVEL_HEIGHT);
            Endless.Tap(s, locked);
            Assert.True(locked.hasView);
            Assert.Equal(0, Pools.ui.score.value);
            Endless.Tap(s, Endless.Step());
            Assert.Equal(2, Pools.core.tutorial.step);

            // Leaving mid-tutorial and playing again restarts the tutorial at step 1 with score 0
            // and its first piece clickable.
            s.Do("click PauseButton");
            s.Do("click HomeButton");
            s.Do("click PlayButton");
            Assert.Equal(0, Pools.ui.score.value);
            Assert.Equal(1, Pools.core.tutorial.step);
            Assert.True(Endless.Step().isClickable);
            Play.NoExceptions();
        }
    }

    /// <summary>SaveGameController and SaveGameManager: the board round trip and the saves that cannot resume.</summary>
    public class EndlessSaveRules
    {
        /// <summary>
        /// Formats a piece as id, position, scale, z rotation, fill colour, stroke scale and stroke
        /// colour with fixed decimals. Saved and restored boards can then be compared as sorted
        /// lists of strings, free of float noise and of order.
        /// </summary>
        static string Row(int id, Vector3 p, Vector3 s, float rot, Color fill, Vector3 stroke, Color line)
        {
            return FormattableString.Invariant($"{id} {p.x:F3} {p.y:F3} {s.x:F3} {s.y:F3} {rot:F1} {fill.r:F3} {fill.g:F3} {fill.b:F3} {stroke.x:F3} {stroke.y:F3} {line.r:F3} {line.g:F3} {line.b:F3}");
        }

        [Fact]
        public void RoundTrip_RebuildsEveryPieceAndTheStateAsSaved()
        {
            var s = Endless.Game(Endless.Veteran);
            s.Do("click PlayButton");
            Endless.Tap(s, Endless.Top());
            s.Do("wait 0.5");
            s.Do("click PauseButton");
            // The before rows come from game objects: the Piece component, local transform values
            // and sprite colours, with the first child used as the stroke.
            var before = Endless.Pieces().Select(e => e.view.gameObject.transform).Select(t => Row(t.GetComponent<Piece>().PieceId, t.localPosition, t.localScale,
                t.localEulerAngles.z, t.GetComponent<SpriteRenderer>().color, t.GetChild(0).localScale, t.GetChild(0).GetComponent<SpriteRenderer>().color)).OrderBy(r => r).ToList();
            var target = Endless.At(Pools.core.targetEntity);
            var state = Pools.core.gameState.data;
            var kept = new[] { state.score, state.gameIndex, state.blocksDestroyed, state.starEarn };
            int levels = state.numberOfLoadedLevels;
            s.Do("click HomeButton");

            s.Do("click PlayButton");
            // The after rows come from entity components, and the id is the prefab name without
            // its first five characters, so a name like Piece7 gives 7. Taking the earliest pieces
            // by creation index leaves out levels loaded after the restore.
            var after = Endless.Pieces().OrderBy(e => e.creationIndex).Take(before.Count).Select(e => Row(int.Parse(e.prefab.name.Substring(5)), e.transform.position.ToVector3(),
                e.transform.scale.ToVector3(), e.transform.eulerAngles.z, e.color.color.ToColor(), e.strokeTransform.scale.ToVector3(), e.strokeColor.color.ToColor())).OrderBy(r => r);
            Assert.Equal(before, after);
            Assert.Equal(target, Pools.core.targetEntity.transform.position.ToVector3());
            state = Pools.core.gameState.data;
            Assert.Equal(kept, new[] { state.score, state.gameIndex, state.blocksDestroyed, state.starEarn });
            // Loading may add levels but never leaves fewer than were saved.
            Assert.True(state.numberOfLoadedLevels >= levels);
            Play.NoExceptions();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LeavingWithoutAResumableTarget_NextPlayStartsFresh(bool offside)
        {
            var s = Endless.Game(Endless.Veteran);
            s.Do("click PlayButton");
            Endless.Tap(s, Endless.Top());
            int index = Pools.core.gameState.data.gameIndex;
            // In one case the target is pushed off the side and the wait is too short for the last
            // call. In the other its object is unlinked and returned to the pool. Either way,
            // going home leaves no save, and the next play is a new game with score 0.
            if (offside)
            {
                s.Do("push 12 0");
                s.Do("wait 0.5");
                Assert.False(Pools.core.gameState.data.lastCallTriggered);
            }
            else
            {
                var go = Pools.core.targetEntity.view.gameObject;
                go.Unlink();
                go.GetComponent<PooledObject>().ReturnObject();
            }
            s.Do("click PauseButton");
            s.Do("click HomeButton");
            Assert.Null(GameServices.GetSaveGameManager().LoadGame());
            s.Do("click PlayButton");
            Assert.Equal(index + 1, Pools.core.gameState.data.gameIndex);
            Assert.Equal(0, Pools.ui.score.value);
            Play.NoExceptions();
        }
    }

    /// <summary>The new-high-score banner and sound (InGameMenu over ScoreSystem) across rounds.</summary>
    public class EndlessHighScoreRules
    {
        [Fact]
        public void Banner_SilentInTheFirstEverRoundThenOncePerRound()
        {
            var s = Endless.Game();
            s.Do("click PlayButton");
            Endless.Tap(s, Endless.Step());
            // In the first round ever, the first tap sets the high score to 5 yet shows no banner.
            Assert.Equal(5, Pools.ui.highScore.value);
            Assert.DoesNotContain("New high score!", s.Do("look"));
            Endless.Loss(s);

            s.Do("click PlayButton");
            var banners = new List<bool>();
            for (int i = 0; i < 3; i++)
            {
                Endless.Tap(s, Endless.Step());
                banners.Add(s.Do("look").Contains("New high score!"));
            }
            // In the next round the first tap only equals the stored 5, so no banner shows. The
            // taps reaching 10 and 15 do show it, and the sound plays once over both rounds.
            Assert.Equal(new[] { false, true, true }, banners);
            Assert.Equal(15, Pools.ui.highScore.value);
            Assert.Equal(1, Endless.Sounds("NEW_HIGHSCORE"));
            Play.NoExceptions();
        }
    }

    /// <summary>Main.EndlessGameOver's interstitial pacing by losses and round length.</summary>
    public class EndlessInterstitialRules
    {
        [Fact]
        public void Interstitial_AfterEveryThirdLossOrALongRound()
        {
            var s = Endless.Game(Endless.Veteran);
            Func<int> shown = () => MoPub.StandInShown.Count(a => a.Contains("interstitial"));
            var config = Configuration.DefaultConfiguration;
            int old = config.durationThreshold;
            try
            {
                // A threshold of 1 makes the first round count as long. The finally block restores
                // the shared default configuration even when the round fails.
                config.durationThreshold = 1;
                s.Do("click PlayButton");
                Endless.Loss(s);
            }
            finally
            {
                config.durationThreshold = old;
            }
            var seen = new List<int> { shown() };
            for (int i = 0; i < 3; i++)
            {
                s.Do("click PlayButton");
                Endless.Loss(s);
                seen.Add(shown());
            }
            // The long first round shows one interstitial, the next two losses show none and the
            // third loss after it shows the second.
            Assert.Equal(new[] { 1, 1, 1, 2 }, seen);
            Play.NoExceptions();
        }
    }
}
