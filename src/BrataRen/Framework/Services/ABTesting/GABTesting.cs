/*
 * Runs a one-time A/B test enrollment for new users. RequestTest checks CanRequestTest and starts
 * a coroutine that posts the user and app info to the register endpoint with a five-second
 * timeout. OnTestResponse then parses and validates the reply. On success, JoinTest stores the
 * test in memory and in the data store, sends an analytics event, and raises OnEnterTest. Every
 * failure goes through TrackError, which sends the same failure payload to analytics and posts it
 * to the notify endpoint. Start must run before anything else, because it fetches the analytics
 * and data store services and restores or drops a persisted test. Awake's pause listener tracks an
 * "ab_login" event when the app resumes after more than five minutes.
 */
namespace BrataRen.Framework.Services.ABTesting
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using BrataRen.Framework;
	using BrataRen.Framework.SceneAttach;
	using BrataRen.Framework.Services.Analytics;
	using BrataRen.Framework.Services.Database;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;

	public class GABTesting
		: IABTesting, IProvider
	{
		#region private_constants

		private const string VERSION = "0.1.2";
		private const string NEW_USER_KEY = "ab_new_user_key";
		private const string ACTIVE_TEST_KEY = "ab_active_test_key";
		private const string LAST_SESSION_TIME_KEY = "last_session_time_key";

		private const string ANALYTICS_TEST_EVENT = "REG_TEST";
		/// <summary>
		/// In seconds. IsNewSession needs strictly more than this, so a pause of exactly 300 s does
		/// not count.
		/// </summary>
		private const double NEW_SESSION_INTERVAL = 5 * 60;     // 5 minutes

		/// <summary>
		/// These codes are sent as the reason field of failure payloads. Each failure branch picks
		/// one of them.
		/// </summary>
		private const string SAB_CLIENT_ERROR_TIMEOUT = "20101";
		private const string SAB_CLIENT_ERROR_HTTP_ERROR = "20102";
		private const string SAB_CLIENT_ERROR_INVALID_JSON = "20103";
		private const string SAB_CLIENT_ERROR_INVALID_VARIANT = "20104";
		private const string SAB_CLIENT_ERROR_INVALID_EXPIRED = "20105";

		#endregion

		#region private_data

		private string appID;
		private string apiEndpointURL;
		private IDataStore persistance;
		private IAnalytics analytics;
		private TestEntryChecker entryChecker;
		private VariantValidationHandler variantValidator;
		#endregion

		#region constructors

		public GABTesting(string apiEndpointURL, string appID, TestEntryChecker entryChecker,
			VariantValidationHandler variantValidator)
		{
			this.appID = appID;
			this.entryChecker = entryChecker;
			this.apiEndpointURL = apiEndpointURL;
			this.variantValidator = variantValidator;
		}

		#endregion

		#region public_interface_callbacks

		/// <summary>
		/// Raised only from JoinTest, after activeTest has been set and persisted.
		/// </summary>
		public event TestEntryHandler OnEnterTest;

		#endregion

		#region public_interface_properties

		/// <summary>
		/// Set by JoinTest, or restored in Start from the persisted JSON. ExitTest clears it.
		/// </summary>
		public Nullable<GABTest> activeTest
		{
			get;
			private set;
		}

		public bool hasActiveTest
		{
			get { return activeTest.HasValue; }
		}

		#endregion

		#region private_properties

		private string registerURL
		{
			get { return apiEndpointURL + "/ab/register"; }
		}

		private string errorURL
		{
			get { return apiEndpointURL + "/ab/notifyStatus"; }
		}

		private string platformID
		{
			get { return "android"; }
		}

		#endregion

		#region private_methods

		/// <summary>
		/// The stored flag defaults to true, so a user with no saved value counts as new.
		/// RequestTest clears it once a request starts.
		/// </summary>
		private bool IsNewUser()
		{
			return persistance.GetBool(NEW_USER_KEY, defaultValue: true);
		}

		private void SetNewUser(bool isNewUser)
		{
			((IWDataStore)persistance).SetBool(NEW_USER_KEY, isNewUser, true);
		}

		/// <summary>
		/// Counts unscaledDeltaTime, so a paused or slowed Time.timeScale does not stretch the
		/// five-second limit. The elapsed time decides the failure reason: at or past 5 s it is
		/// timeout, otherwise an HTTP error. The callback then gets false and null. On success it
		/// gets the raw response text.
		/// </summary>
		private IEnumerator RequestTest(Action<bool, string> completionCallback)
		{
			Dictionary<string, string> payloadDictionary = new Dictionary<string, string>
			{
				{"user_id",     GameServices.GetUserService().GetUserID()},
				{"app_id",      appID},
				{"sdk_v",       VERSION},
				{"app_v",       AppSettings.version},
				{"platform_id", platformID}
			};

			string payloadJSON = JsonConvert.SerializeObject(payloadDictionary);
			byte[] payloadBytes = Encoding.UTF8.GetBytes(payloadJSON);

			var www = new WWW(url: registerURL, postData: payloadBytes);

			var timeout = 5.0f;
			var timeElapsed = 0.0f;
			while (!www.isDone && timeElapsed < timeout)
			{
				timeElapsed += Time.unscaledDeltaTime;
				yield return null;
			}

			if (!www.isDone || www.error != null)
			{
				if (timeElapsed >= timeout)
				{
					TrackError(test: null, reason: SAB_CLIENT_ERROR_TIMEOUT);
				}
				else
				{
					TrackError(test: null, reason: SAB_CLIENT_ERROR_HTTP_ERROR);
				}

				completionCallback?.Invoke(arg1: false, arg2: null);
				yield break;
			}

			completionCallback?.Invoke(arg1: true, arg2: www.text);
		}

		/// <summary>
		/// A failed request returns here with no further tracking, because RequestTest has already
		/// tracked it. A parsed reply is rejected as expired if it is no longer active, or as an
		/// invalid variant if variantValidator refuses it.
		/// </summary>
		private void OnTestResponse(bool isSuccessfull, string responseText)
		{
			if (!isSuccessfull)
			{
				return;
			}

			Debug.Log("[ABTest] Response received: " + responseText);

			// validate
			Nullable<GABTest> maybeTest = ParseTestResponse(responseText);
			if (!maybeTest.HasValue)
			{
				TrackError(test: null, reason: SAB_CLIENT_ERROR_INVALID_JSON);
				return;
			}

			GABTest test = maybeTest.Value;
			if (test.IsActive)
			{
				if (test.Validate(variantValidator))
				{
					Debug.Log("[ABTest] Joining new test: " + test);
					JoinTest(test);
				}
				else
				{
					TrackError(test: test, reason: SAB_CLIENT_ERROR_INVALID_VARIANT);
				}
			}
			else
			{
				TrackError(test, SAB_CLIENT_ERROR_INVALID_EXPIRED);
			}
		}

		private struct VariantJSON
		{
			public JObject data;
			public string key;
		}

		/// <summary>
		/// Field names match the JSON keys of the register reply. isValid does not check end_date;
		/// expiry is judged afterwards through IsActive.
		/// </summary>
		private struct TestJSON
		{
			public string test_key;
			public DateTime end_date;
			public VariantJSON variants;

			public bool isValid
			{
				get { return !string.IsNullOrEmpty(test_key) && variants.data != null && !string.IsNullOrEmpty(variants.key); }
			}

			public GABTest ToTest()
			{
				return new GABTest(testKey: test_key, variantKey: variants.key, endDate: end_date,
					variantData: variants.data);
			}
		}

		/// <summary>
		/// Returns null for null or empty text, for JSON that fails to deserialize, and for replies
		/// missing a required field. The missing-field case is sent into the same catch by the
		/// throw.
		/// </summary>
		private Nullable<GABTest> ParseTestResponse(string text)
		{
			Nullable<GABTest> test = null;

			if (string.IsNullOrEmpty(text))
			{
				return test;
			}

			try
			{
				TestJSON json = JsonConvert.DeserializeObject<TestJSON>(text);
				if (!json.isValid)
				{
					throw new Exception();
				}

				return json.ToTest();
			}
			catch (Exception e)
			{
				Debug.LogWarning("[ABTest] Invalid response JSON: " + text + ", " + e);
				return null;
			}
		}

		private void TrackTestJoin(GABTest test)
		{
			analytics.TrackEvent(ANALYTICS_TEST_EVENT, new Dictionary<string, string>
			{
				{"test_key",    test.TestKey},
				{"variant_key", test.VariantKey},
				{"status",      "S"}
			});
		}

		/// <summary>
		/// Both channels use the payload from GenerateErrorPayloadDictionary. The HTTP post also
		/// adds user_id and runs as a separate coroutine, so this returns before the post
		/// completes.
		/// </summary>
		private void TrackError(Nullable<GABTest> test, string reason)
		{
			Debug.LogWarning("[ABTest] " + reason);

			// analytics
			Dictionary<string, string> analyticsData = GenerateErrorPayloadDictionary(test: test, reason: reason);
			analytics.TrackEvent(ANALYTICS_TEST_EVENT, analyticsData);

			// http post error
			SceneAttachment.AttachCoroutine(HTTPPostError(test: test, reason: reason));
		}

		/// <summary>
		/// Waits for the request with no timeout. The outcome is only logged.
		/// </summary>
		private IEnumerator HTTPPostError(Nullable<GABTest> test, string reason)
		{
			var payloadDictionary = GenerateErrorPayloadDictionary(test: test, reason: reason);
			payloadDictionary.Add("user_id", GameServices.GetUserService().GetUserID());

			string payloadJSON = JsonConvert.SerializeObject(payloadDictionary);
			byte[] payloadBytes = Encoding.UTF8.GetBytes(payloadJSON);

			var www = new WWW(url: errorURL, postData: payloadBytes);
			yield return www;

			if (www.error == null)
			{
				Debug.Log("[ABTest] Error is posted to endpoint");
			}
			else
			{
				Debug.Log("[ABTest] Error while posting error to endpoint: " + www.error);
			}
		}

		/// <summary>
		/// Status "F" marks failures; TrackTestJoin sends "S". Test and variant keys are added only
		/// when a parsed test is available.
		/// </summary>
		private Dictionary<string, string> GenerateErrorPayloadDictionary(Nullable<GABTest> test, string reason)
		{
			var dict = new Dictionary<string, string>
			{
				{"status", "F"},
				{"reason", reason}
			};

			if (test.HasValue)
			{
				dict.Add("test_key", test.Value.TestKey);
				dict.Add("variant_key", test.Value.VariantKey);
			}

			return dict;
		}

		private void PersistTest(GABTest test)
		{
			string jsonString = JsonConvert.SerializeObject(test);
			((IWDataStore)persistance).SetString(ACTIVE_TEST_KEY, jsonString, true);
		}

		private Nullable<GABTest> LoadPersistedTest()
		{
			string jsonString = persistance.GetString(ACTIVE_TEST_KEY);
			if (string.IsNullOrEmpty(jsonString))
			{
				return null;
			}

			return JsonConvert.DeserializeObject<GABTest>(value: jsonString);
		}

		/// <summary>
		/// activeTest is assigned before OnEnterTest fires, so handlers already see hasActiveTest
		/// as true.
		/// </summary>
		private void JoinTest(GABTest test)
		{
			activeTest = test;
			PersistTest(test);
			TrackTestJoin(test);

			OnEnterTest?.Invoke(test);
		}

		/// <summary>
		/// Clears both the in-memory test and the stored copy, so the next Start finds nothing to
		/// restore.
		/// </summary>
		private void ExitTest(GABTest test)
		{
			activeTest = null;
			persistance.Remove(ACTIVE_TEST_KEY);
		}

		private void TrackLogin()
		{
			Debug.Log("[ABTest] Tracking login");
			analytics.TrackEvent("ab_login", null);
		}

		private void OnAnalyticsTrackLogin(object sender, EventArgs args)
		{
			TrackLogin();
		}

		/// <summary>
		/// Yields one frame per count before running work, so a frames value of 5 runs it on the
		/// sixth frame update.
		/// </summary>
		private IEnumerator PerformAfter(int frames, Action work)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}

			work();
		}

		#endregion

		#region private_session_time_handling

		/// <summary>
		/// On pause, this saves the current UTC time. On resume, it tracks login five frames later
		/// if that saved time is more than 300 s old. For example, a 360 s pause tracks a login and
		/// a 240 s pause does not. The saved time is deleted on every resume, so it applies to one
		/// pause only.
		/// </summary>
		private void OnApplicationPause(bool isPaused)
		{
			if (isPaused)
			{
				PersistSessionTime();
				return;
			}

			Nullable<DateTime> maybePreviousSessionTime = LoadSessionTime();
			if (maybePreviousSessionTime.HasValue &&
				IsNewSession(previousSessionTime: maybePreviousSessionTime.Value))
			{
				Debug.Log("[ABTest] It's a new session. Will track login.");
				SceneAttachment.AttachCoroutine(PerformAfter(frames: 5, work: () =>
				{
					TrackLogin();
				}));
			}

			DeleteSessionTime();
		}

		/// <summary>
		/// Stored as a UTC Windows file time, which is a count of 100-nanosecond ticks.
		/// </summary>
		private void PersistSessionTime()
		{
			((IWDataStore)persistance).SetLong(LAST_SESSION_TIME_KEY, DateTime.UtcNow.ToFileTimeUtc(), true);
		}

		/// <summary>
		/// HasKey is checked first, so the current-time default of GetLong only matters if the read
		/// fails after the check.
		/// </summary>
		private Nullable<DateTime> LoadSessionTime()
		{
			if (!persistance.HasKey(key: LAST_SESSION_TIME_KEY))
			{
				return null;
			}

			return DateTime
				.FromFileTimeUtc(
					persistance.GetLong(key: LAST_SESSION_TIME_KEY,
										defaultValue: DateTime.UtcNow.ToFileTimeUtc()));
		}

		private void DeleteSessionTime()
		{
			persistance.Remove(key: LAST_SESSION_TIME_KEY);
		}

		private bool IsNewSession(DateTime previousSessionTime)
		{
			var timespan = DateTime.UtcNow.Subtract(previousSessionTime);
			return timespan.TotalSeconds > NEW_SESSION_INTERVAL;
		}

		#endregion

		#region public_interface_IProvider

		public void Awake()
		{
			SceneAttachment.AddPauseListener(OnApplicationPause);
		}

		/// <summary>
		/// DeleteSessionTime drops a pause time left over from an earlier run, so the first resume
		/// is not counted against it. A persisted test that is still active is restored with a
		/// delayed login event; an expired one is removed.
		/// </summary>
		public void Start()
		{
			analytics = GameServices.GetAnalytics();
			persistance = GameServices.GetDB();

			DeleteSessionTime();

			Nullable<GABTest> maybePersistedTest = LoadPersistedTest();

			if (maybePersistedTest.HasValue)
			{
				GABTest test = maybePersistedTest.Value;
				Debug.Log("[ABTest] Has persisted test: " + test);

				if (test.IsActive)
				{
					Debug.Log("[ABTest] Test is active");
					activeTest = test;

					SceneAttachment.AttachCoroutine(PerformAfter(frames: 5, work: () =>
					{
						TrackLogin();
					}));
				}
				else
				{
					Debug.Log("[ABTest] Test has expired. Exiting...");
					ExitTest(test);
				}
			}
		}

		/// <summary>
		/// Releases the services and delegates fetched or passed in earlier, and stops listening
		/// for pause events.
		/// </summary>
		public void Destroy()
		{
			analytics = null;
			persistance = null;
			entryChecker = null;
			variantValidator = null;

			SceneAttachment.RemovePauseListener(OnApplicationPause);
		}

		#endregion


		#region public_interface_IABTest

		/// <summary>
		/// Evaluates left to right and stops at the first false, so entryChecker is called only for
		/// a new user with no active test.
		/// </summary>
		public bool CanRequestTest()
		{
			return !hasActiveTest && IsNewUser() && entryChecker();
		}

		/// <summary>
		/// The new-user flag is cleared as soon as the coroutine starts, before any reply arrives,
		/// so a failed or timed-out request is not tried again. The callback runs after
		/// OnTestResponse, so completionCallback already sees a joined test. Login is tracked only
		/// for a successful reply that produced one.
		/// </summary>
		public void RequestTest(Action completionCallback)
		{
			if (CanRequestTest())
			{
				Debug.Log("[ABTest] Making a test request");

				SceneAttachment.AttachCoroutine(RequestTest(delegate (bool isSuccessfull, string responseText)
				{
					OnTestResponse(isSuccessfull, responseText);

					completionCallback?.Invoke();

					if (isSuccessfull && hasActiveTest)
					{
						TrackLogin();
					}
				}));

				// only do this if the impression is made
				SetNewUser(isNewUser: false);
			}
		}

		#endregion
	}
}
