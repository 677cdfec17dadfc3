/*
 * Drives the A/B test client, the App Store receipt verifier, the Android store adapter and the
 * achievement provider through their failure and edge cases. Each test first starts the game with
 * Play.Game(). Where a server is involved, a Loopback answers each posted path and records what
 * the client posted and which analytics events arrived, and tests poll it with Loopback.Until
 * because answers come back asynchronously. The Verify helper sets the static
 * AppStoreVerifier.apiUrl, so every verifier test points it at its own server before verifying.
 * Achievement tests sign in through PlayGamesPlatform.StandInAllowSignIn and read reported
 * percentages from PlayGamesPlatform.StandInAchievements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.ABTesting;
using BrataRen.Framework.Services.StoreSystem;
using BrataRen.Framework.Verification;
using GooglePlayGames;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prime31;
using Xunit;

namespace Game.Tests
{
    /// <summary>A/B test answers and sessions: each failure is reported with its code, to GA and to the server.</summary>
    public class ABTestRulesTests
    {
        [Theory]
        [InlineData(0, "", "20101")]
        [InlineData(500, "", "20102")]
        [InlineData(200, "<html>", "20103")]
        [InlineData(200, "{\"test_key\":\"t1\",\"end_date\":\"2099-01-01T00:00:00Z\",\"variants\":{\"data\":{}}}", "20103")]
        [InlineData(200, "rejected", "20104")]
        [InlineData(200, "expired", "20105")]
        public void FailedRequestIsReportedWithItsCode(int status, string body, string reason)
        {
            // "rejected" becomes a well-formed test whose variant key the acceptor in
            // LibraryTests.AB refuses (key != "rejected"). "expired" becomes variant B with an end
            // date one year in the past.
            body = body == "rejected" ? LibraryTests.TestJson("rejected", 1) : body == "expired" ? LibraryTests.TestJson("B", -1) : body;
            Play.Game();
            using (var server = new Loopback((path, sent) => path == "/ab/register" ? Tuple.Create(status, body) : Loopback.Ok("{}")))
            {
                var ab = LibraryTests.AB(server);
                bool done = false;
                ab.RequestTest(() => done = true);
                // The second argument is 1 only for the status-0 row, the case where the server
                // returns no answer.
                Loopback.Until(() => done, status == 0 ? 1 : 0);
                // Waits until both the server notification and the GA event have arrived, and
                // until there is exactly one of each, so the single-item reads below cannot race.
                Loopback.Until(() => server.Posted("/ab/notifyStatus").Count == 1 && server.Events("REG_TEST").Count == 1);
                var notified = server.Posted("/ab/notifyStatus")[0];
                var tracked = Assert.Single(server.Events("REG_TEST"));
                Assert.Equal(new[] { "F", reason }, new[] { (string)tracked["status"], (string)tracked["reason"] });
                Assert.Equal(reason, (string)notified["reason"]);
                Assert.Equal(GameServices.GetUserService().GetUserID(), (string)notified["user_id"]);
                // Only the rejected and expired rows carry a parseable test, so only they can
                // report its key "t1". The empty, error and unparseable bodies leave test_key
                // null.
                Assert.Equal(reason == "20104" || reason == "20105" ? "t1" : null, (string)notified["test_key"]);
                // Whatever the failure, the client must not be left holding a test.
                Assert.False(ab.hasActiveTest);
                ab.Destroy();
            }
        }

        [Fact]
        public void EntryCheckExpiredTestAndShortAbsencesStartNothing()
        {
            var s = Play.Game();
            using (var server = new Loopback((path, body) => Loopback.Ok(LibraryTests.TestJson("B", 1))))
            {
                var closed = new GABTesting(server.Url, "app1", () => false, null);
                closed.Awake();
                closed.Start();
                closed.RequestTest(null);
                closed.Destroy();
                var old = new GABTest("t0", "A", DateTime.UtcNow.AddDays(-1), new JObject());
                GameServices.GetDB().SetString("ab_active_test_key", JsonConvert.SerializeObject(old));
                var ab = LibraryTests.AB(server);
                Assert.False(ab.hasActiveTest);
                Assert.False(GameServices.GetDB().HasKey("ab_active_test_key"));
                // A pause and resume 0.2 s apart counts as a short absence. Compare LibraryTests,
                // where a six-minute gap produces a new ab_login.
                s.Do("pause");
                s.Do("resume");
                s.Do("wait 0.2");
                ab.Destroy();
                // The sentinel event is sent after everything else. Waiting for it makes the two
                // empty checks below run only after the server has received a later event.
                GameServices.GetAnalytics().TrackEvent("sentinel");
                Loopback.Until(() => server.Events("sentinel").Count == 1);
                Assert.Empty(server.Posted("/ab/register"));
                Assert.Empty(server.Events("ab_login"));
            }
        }
    }

    /// <summary>Receipt verification: how the server's answers and the client's failures become results.</summary>
    public class VerifierRulesTests
    {
        /// <summary>
        /// Sends one receipt per product name and collects the outcome keyed by product: null means
        /// success, otherwise the error. It blocks until every callback has fired.
        /// </summary>
        static Dictionary<string, VerificationError> Verify(Loopback server, params string[] products)
        {
            AppStoreVerifier.apiUrl = server.Url + "/ios";
            var results = new Dictionary<string, VerificationError>();
            foreach (var p in products)
            {
                new AppStoreVerifier().Verify(LibraryTests.Receipt(p), (ok, error) => results[p] = ok ? null : error);
            }
            // "hold" is the product for which the server returns status 0, and only then is the
            // second argument 1.
            Loopback.Until(() => results.Count == products.Length, products[0] == "hold" ? 1 : 0);
            return results;
        }

        [Fact]
        public void ServerAnswersMapToTypedErrors()
        {
            // Keys are product ids. The server picks its answer by reading productId from the
            // posted body, so each receipt receives its own answer.
            var answers = new Dictionary<string, string>
            {
                { "bundle", "{\"status\":\"ERROR\",\"type\":\"WRONG_BUNDLE_ID\",\"message\":\"bad bundle\"}" },
                { "newCode", "{\"status\":\"ERROR\",\"type\":\"SOME_NEW_CODE\"}" },
                { "noType", "{\"status\":\"ERROR\"}" },
                { "lowerOk", "{\"status\":\"ok\",\"type\":\"SERVER_ERROR\"}" },
                { "garbage", "<html>" },
            };
            Play.Game();
            using (var server = new Loopback((path, body) => Loopback.Ok(answers[(string)JObject.Parse(body)["productId"]])))
            {
                var results = Verify(server, answers.Keys.ToArray());
                Assert.Equal("bad bundle", results["bundle"].message);
                // Typed mapping: a known type keeps its enum and message, while an unknown or
                // missing type maps to Unknown. Lowercase "ok" is not a success, so its
                // SERVER_ERROR type yields Server. An unparseable body yields Unknown. Because
                // every key has an error, none of the five succeeded.
                Assert.Equal(
                    new[] { VerificationErrorType.WrongBundleId, VerificationErrorType.Unknown, VerificationErrorType.Unknown, VerificationErrorType.Server, VerificationErrorType.Unknown },
                    answers.Keys.Select(k => results[k].type));
                // The unparseable body is carried into the message so the raw answer stays
                // visible.
                Assert.Contains("<html>", results["garbage"].message);
            }
        }

        [Fact]
        public void NoAnswerIsHttpOrTimeoutAndAnIncompleteReceiptThrows()
        {
            Play.Game();
            // "hold" gets status 0 with no body; every other product gets a 500 whose body says
            // OK.
            using (var server = new Loopback((path, body) => (string)JObject.Parse(body)["productId"] == "hold" ? Tuple.Create(0, "") : Tuple.Create(500, "{\"status\":\"OK\"}")))
            {
                // A 500 counts as an Http error even though its body reads OK.
                Assert.Equal(VerificationErrorType.Http, Verify(server, "fail")["fail"].type);
                Assert.Equal(VerificationErrorType.Timeout, Verify(server, "hold")["hold"].type);
                var receipt = LibraryTests.Receipt("p1");
                receipt.bundleId = "";
                // An empty bundleId is rejected synchronously with ArgumentException before any
                // request is made, so the callback must never run.
                Assert.Throws<ArgumentException>(() => new AppStoreVerifier().Verify(receipt, (ok, e) => Assert.Fail("called")));
            }
        }
    }

    /// <summary>The store's failure mapping, its catalogue look-ups and product order.</summary>
    public class StoreRulesTests
    {
        [Fact]
        public void PurchaseFailuresMapToStoreErrorsAndFreeTheQueue()
        {
            Play.Game();
            var store = new AndroidStoreAdapter(new LibraryTests.Shop());
            var results = new List<string>();
            Func<Product, bool> confirm = p => { results.Add(p.id); return true; };
            Action<StoreError> fail = e => results.Add(e.ToString());
            store.PurchaseProductWithType(1, confirm, fail);
            store.Start();
            // Marks both catalogue products as already owned with GoogleIAB before the remaining
            // purchases.
            GoogleIAB.StandInOwned.AddRange(new[] { "coins", "no_ads" });
            store.PurchaseProductWithType(1, confirm, fail);
            store.PurchaseProductWithType(0, confirm, fail);
            store.PurchaseProductWithType(1, confirm, fail);
            store.PurchaseProductWithType(5, confirm, fail);
            // Traced in order: pre-Start gives STORE_ERROR; type 1 (coins) is confirmed; type 0
            // (no_ads, non-consumable and owned) gives ALREADY_OWNED; a second coins gives
            // STORE_ERROR; type 5 is not in the catalogue, so it gives PRODUCT_NOT_AVAILABLE.
            Assert.Equal(new[] { "STORE_ERROR", "coins", "ALREADY_OWNED", "STORE_ERROR", "PRODUCT_NOT_AVAILABLE" }, results);
            // GoogleIAB received only the three purchases of known products after Start. The
            // pre-Start request and type 5 never reached it.
            Assert.Equal(new[] { "coins", "no_ads", "coins" }, GoogleIAB.StandInPurchases);
            // No failure may leave the adapter marked busy, or later purchases would wait forever.
            Assert.False(store.isPurchasingProduct);
        }

        [Fact]
        public void FetchedProductsKeepTheirCatalogueTermsAndLookupsMissWithNull()
        {
            Play.Game();
            var shop = new LibraryTests.Shop();
            var store = new AndroidStoreAdapter(shop);
            // Before Start the adapter has fetched nothing, so a lookup by type returns null
            // rather than throwing.
            Assert.Null(store.GetProductWithType(1));
            store.Start();
            var coins = store.GetProductWithType(1).Value;
            // The fetched product keeps the catalogue's reward, consumable flag and default price
            // from LibraryTests.Shop.
            Assert.Equal(new object[] { "coins", 100, true, 0.99f }, new object[] { coins.id, coins.reward, coins.isConsumable, coins.defaultPrice });
            // The Config lookups by id and by type also miss with null; type 0 resolves to no_ads.
            Assert.Null(shop.GetProductWithID("gems"));
            Assert.Null(shop.GetProductWithType(5));
            Assert.Equal("no_ads", shop.GetProductWithType(0).Value.id);
        }
    }

    /// <summary>Achievement progress once synced, and what a later sync brings back.</summary>
    public class AchievementRulesTests
    {
        /// <summary>
        /// Signs in first so that the provider's Start has a game service to sync with. Each call
        /// builds a new provider over the given list.
        /// </summary>
        static AchievementProvider SignedIn(params Achievement[] list)
        {
            PlayGamesPlatform.StandInAllowSignIn = true;
            GameServices.GetGameService().Authenticate();
            var provider = new AchievementProvider(list);
            provider.Start();
            return provider;
        }

        [Fact]
        public void IncrementalProgressAddsUpAndTheRestWaitsForItsTarget()
        {
            Play.Game();
            var provider = SignedIn(new Achievement(null, "steps", AchievementType.STAR, 4, true),
                new Achievement(null, "once", AchievementType.STAR, 10, false), new Achievement(null, "score", AchievementType.SCORE, 1, true));
            var reported = PlayGamesPlatform.StandInAchievements;
            provider.AddProgress(AchievementType.STAR, 1);
            provider.AddProgress(AchievementType.STAR, 2);
            // "steps" is incremental with target 4: 1 + 2 = 3 of 4, reported as 75.
            Assert.Equal(75, reported["steps"]);
            provider.SetProgress(AchievementType.STAR, 9);
            // SetProgress 9 completes "steps" (9 >= 4). "once" is not incremental and 9 is below
            // its target of 10, so nothing is sent for it. The SCORE achievement is untouched by
            // STAR progress, so "steps" is the only reported key.
            Assert.Equal(new[] { "steps" }, reported.Keys);
            Assert.Equal(100, reported["steps"]);
            provider.SetProgress(AchievementType.STAR, 12);
            Assert.Equal(100, reported["once"]);
            // "steps" keeps 9, the value it completed with. "once" holds its target of 10 rather
            // than the 12 that was set.
            Assert.Equal(9, provider.achievements[0].currentValue);
            Assert.Equal(10, provider.achievements[1].currentValue);
        }

        [Fact]
        public void LaterSyncBringsBackTheReportedProgress()
        {
            Play.Game();
            // Adds 2 to both STAR achievements in a first session. "thirds" has target 3, so 2 of
            // 3 is not a whole percentage.
            SignedIn(new Achievement(null, "steps", AchievementType.STAR, 4, true), new Achievement(null, "thirds", AchievementType.STAR, 3, true)).AddProgress(AchievementType.STAR, 2);
            var next = SignedIn(new Achievement(null, "steps", AchievementType.STAR, 4, true), new Achievement(null, "thirds", AchievementType.STAR, 3, true));
            // The second provider's sync reads 2 back for both, including the target-3
            // achievement.
            Assert.Equal(new[] { 2, 2 }, next.achievements.Select(a => a.currentValue));
        }
    }
}
