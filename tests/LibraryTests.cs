/*
 * Exercises the library services on their success paths, the way the game calls them, each after
 * Play.Game() has started the game's own services. The static helpers TestJson, AB, Receipt and
 * Shop build the inputs and clients that LibraryRulesTests also reuses. A/B and verifier tests
 * talk to a Loopback server and wait on what it recorded. Store and achievement tests read the
 * static lists on GoogleIAB and PlayGamesPlatform that record what the platform was asked to do.
 * The A/B test reuses one prefs path across two game starts, so state saved in the first start is
 * read back in the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.ABTesting;
using BrataRen.Framework.Services.HiScore;
using BrataRen.Framework.Services.StoreSystem;
using BrataRen.Framework.Verification;
using GooglePlayGames;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The library's services, called as their users call them, with the game's services running.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// Builds a test answer with key "t1", the given variant key, data {"speed":2}, and an end
        /// date the given number of years from now in round-trip "o" format. Negative years give an
        /// already expired test.
        /// </summary>
        internal static string TestJson(string variant, int years)
        {
            return "{\"test_key\":\"t1\",\"end_date\":\"" + DateTime.UtcNow.AddYears(years).ToString("o")
                + "\",\"variants\":{\"key\":\"" + variant + "\",\"data\":{\"speed\":2}}}";
        }

        internal static GABTesting AB(Loopback server)
        {
            // The third argument allows requests. The fourth accepts every variant whose key is
            // not "rejected", which is how LibraryRulesTests produces a refused test.
            var ab = new GABTesting(server.Url, "app1", () => true, (key, data) => key != "rejected");
            // Awake then Start, in the order a Unity component would receive them.
            ab.Awake();
            ab.Start();
            return ab;
        }

        [Fact]
        public void ABTestIsRequestedJoinedKeptAndCountsNewSessions()
        {
            // The same prefs path is passed to both game starts, so the test joined in the first
            // start is still stored when the second start begins.
            var prefs = Play.NewPrefsPath();
            var s = Play.Game(prefs);
            using (var server = new Loopback((path, body) => Loopback.Ok(TestJson("B", 1))))
            {
                var ab = AB(server);
                GABTest? entered = null;
                bool done = false;
                ab.OnEnterTest += t => entered = t;
                ab.RequestTest(() => done = true);
                Loopback.Until(() => done);
                Assert.Equal("B", entered.Value.VariantKey);
                var sent = Assert.Single(server.Posted("/ab/register"));
                Assert.Equal(GameServices.GetUserService().GetUserID(), (string)sent["user_id"]);
                Assert.Equal("app1", (string)sent["app_id"]);
                Loopback.Until(() => server.Events("ab_login").Count == 1 && server.Events("REG_TEST").Count == 1);
                Assert.Equal("S", (string)Assert.Single(server.Events("REG_TEST"))["status"]);
                // Once a test is joined, no further request is allowed.
                Assert.False(ab.CanRequestTest());
                ab.Destroy();

                // Quits and restarts on the same prefs; the new client must restore the stored
                // test, including its variant data, without a request.
                s.Do("quit");
                Play.Game(prefs);
                var kept = AB(server);
                Assert.Equal("t1", kept.activeTest.Value.TestKey);
                Assert.Equal(2, (int)kept.activeTest.Value.VariantData["speed"]);
                // The restored session counts as a new login, giving two.
                Loopback.Until(() => server.Events("ab_login").Count == 2);
                StandIn.Pause();
                // Moves the last session time six minutes back while paused, stored as a UTC file
                // time. On resume this counts as a long absence and adds a third ab_login.
                GameServices.GetDB().SetLong("last_session_time_key", DateTime.UtcNow.AddMinutes(-6).ToFileTimeUtc());
                StandIn.Resume();
                Loopback.Until(() => server.Events("ab_login").Count == 3);
                kept.Destroy();
                Play.NoExceptions();
            }
        }

        internal static AppStoreReceipt Receipt(string product)
        {
            // All fields are filled, which Verify requires; LibraryRulesTests blanks bundleId to
            // show the throw.
            return new AppStoreReceipt { appId = "app1", appVersion = "1.0", bundleId = "com.example", productId = product, receipt = "r1", userId = "u1" };
        }

        [Fact]
        public void ReceiptVerifiedByTheServerSucceeds()
        {
            Play.Game();
            using (var server = new Loopback((path, body) => Loopback.Ok("{\"status\":\"OK\"}")))
            {
                AppStoreVerifier.apiUrl = server.Url + "/ios";
                bool? ok = null;
                VerificationError error = null;
                new AppStoreVerifier().Verify(Receipt("p1"), (success, e) => { ok = success; error = e; });
                Loopback.Until(() => ok.HasValue);
                Assert.True(ok.Value);
                Assert.Null(error);
                // The posted body carries the receipt's product and receipt string plus the
                // client's sdkVersion.
                var sent = Assert.Single(server.Posted("/ios"));
                Assert.Equal("p1", (string)sent["productId"]);
                Assert.Equal("r1", (string)sent["receipt"]);
                Assert.Equal("1.0.0", (string)sent["sdkVersion"]);
            }
        }

        [Fact]
        public void HigherScoreIsStoredPostedShownAndPassedOn()
        {
            var s = Play.Game();
            PlayGamesPlatform.StandInAllowSignIn = true;
            GameServices.GetGameService().Authenticate();
            var hs = (HSProvider)GameServices.GetHighScoreManager();
            var heard = new List<int>();
            hs.AddListener(heard.Add);
            hs.NewScore(120);
            // A lower score after 120 must change nothing and reach no listener.
            hs.NewScore(80);
            Assert.Equal(120, hs.GetHighScore());
            Assert.Equal(120, GameServices.GetDB().GetInt("highscore"));
            // Exactly one leaderboard score was posted, and it is 120.
            Assert.Equal(120, PlayGamesPlatform.StandInScores.Values.Single());
            Assert.Equal(120, Pools.ui.highScore.value);
            // The menu text is checked only after a short wait, because the number reaches it
            // through Pools.ui and not immediately.
            s.Do("wait 0.1");
            Assert.Equal("120", SceneAccess.Menu<MainMenu>().HighScoreText.text);
            Assert.Equal(new[] { 120 }, heard);
        }

        /// <summary>
        /// Store config with two products: coins of type 1, consumable, reward 100 at 0.99, and
        /// no_ads of type 0, not consumable, no reward, at 1.99.
        /// </summary>
        internal sealed class Shop : Config
        {
            public override string GOOGLE_STOREKEY { get { return "key"; } }

            public override Product[] defaultProducts
            {
                get { return new[] { new Product("coins", 1, 0.99f, "USD", 100, true), new Product("no_ads", 0, 1.99f, "USD", 0, false) }; }
            }
        }

        [Fact]
        public void StoreRunsRequestsOneAtATimeAndReachesTheirCallbacks()
        {
            Play.Game();
            // no_ads is owned before Start, so Start must report it through OnPurchaseProduct as a
            // restored purchase.
            GoogleIAB.StandInOwned.Add("no_ads");
            var store = new AndroidStoreAdapter(new Shop());
            var restored = new List<string>();
            store.OnPurchaseProduct += p => restored.Add(p.id);
            store.Start();
            Assert.True(store.canMakePurchase);
            // Sorted because the fetch order of products is not part of the contract.
            Assert.Equal(new[] { "coins", "no_ads" }, store.products.Select(p => p.id).OrderBy(id => id));
            Assert.Equal(new[] { "no_ads" }, restored);

            GoogleIAB.StandInApprove = true;
            var bought = new List<string>();
            int askedMeanwhile = -1;
            // The confirm callback starts a second purchase while the first is still running. It
            // records how many purchases GoogleIAB has received at that moment.
            store.PurchaseProductWithType(1, p =>
            {
                bought.Add(p.id);
                if (askedMeanwhile < 0)
                {
                    store.PurchaseProductWithType(1, q => { bought.Add(q.id + " again"); return true; }, e => bought.Add(e.ToString()));
                    askedMeanwhile = GoogleIAB.StandInPurchases.Count;
                }
                return true;
            }, e => bought.Add(e.ToString()));
            // Only the first purchase had reached GoogleIAB when the second was requested, so the
            // second waited in the queue.
            Assert.Equal(1, askedMeanwhile);
            // Both callbacks ran, in request order.
            Assert.Equal(new[] { "coins", "coins again" }, bought);
            Assert.False(store.isPurchasingProduct);
        }

        [Fact]
        public void AchievementProgressWaitsForTheFirstSyncThenReachesTheGameService()
        {
            Play.Game();
            var achievements = (AchievementProvider)GameServices.GetAchievementService();
            achievements.SetProgress(AchievementType.SCORE, 5000);
            // Before sign-in nothing is synced and the list stays null.
            Assert.Null(achievements.achievements);
            PlayGamesPlatform.StandInAllowSignIn = true;
            GameServices.GetGameService().Authenticate();
            achievements.SetProgress(AchievementType.SCORE, 5000);
            // After sign-in a score of 5000 completes achievement_score, reports 100 and lists it
            // as completed.
            Assert.Equal(100, PlayGamesPlatform.StandInAchievements["achievement_score"]);
            Assert.Equal("achievement_score", Assert.Single(achievements.completedAchievements).socialID);
        }
    }
}
