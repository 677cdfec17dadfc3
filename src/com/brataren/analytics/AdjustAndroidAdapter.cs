/*
 * Android Adjust backend. Start configures the SDK in production mode with four callbacks.
 * TrackEvent forwards only the event names listed in tokenMap, and TrackRevenue forwards revenue
 * in USD. Successful session and event callbacks publish the returned ad id to the parent proxy as
 * an AdjustAttributionEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using com.adjust.sdk;
using BrataRen.Framework.Services.Analytics;

namespace com.brataren.analytics
{
	internal class AdjustAndroidAdapter
		: AnalyticsImplementationAbstract
	{
		public const string IMPLEMENTATION_ID = "Adjust";
		#region private_constants

		private const string ADJUST_APP_TOKEN = "YOUR_ADJUST_ANDROID_APP_TOKEN";
		private const string REVENUE_EVENT_TOKEN = "";
		/// <summary>
		/// Maps analytics event names to Adjust event tokens. Any name not listed here is dropped
		/// by TrackEvent.
		/// </summary>
		static readonly Dictionary<string, string> tokenMap = new Dictionary<string, string>
		{
			{ "Day_1_Retention", "YOUR_ANDROID_DAY_1_EVENT_TOKEN" },
			{ "Day_7_Retention", "YOUR_ANDROID_DAY_7_EVENT_TOKEN" },
			{ "Day_30_Retention", "YOUR_ANDROID_DAY_30_EVENT_TOKEN" }
		};

		#endregion

		public AdjustAndroidAdapter()
		{
		}

		#region public_interface_abstract

		public override void Start()
		{
			// The delegates must be attached to the config before Adjust.start, because the
			// callbacks are taken from it when the session begins.
			AdjustConfig config = new AdjustConfig(ADJUST_APP_TOKEN, AdjustEnvironment.Production);
			config.setLogLevel(AdjustLogLevel.Info);

			// Adjust delegates have to be set at the beginning of the session.
			config.setSessionSuccessDelegate(OnAdjustSessionSuccessDelegate, IMPLEMENTATION_ID);
			config.setSessionFailureDelegate(OnAdjustSessionFailureDelegate, IMPLEMENTATION_ID);
			config.setEventSuccessDelegate(OnAdjustEventSuccessDelegate, IMPLEMENTATION_ID);
			config.setEventFailureDelegate(OnAdjustEventFailureDelegate, IMPLEMENTATION_ID);
            
			Adjust.start(config);
		}

		public override void TrackRevenue (int amount)
		{
			var ev = new AdjustEvent(REVENUE_EVENT_TOKEN);
			// The amount is in cents. For example, 1157 becomes 11.57 USD.
			ev.setRevenue(amount/100.0f, "USD");
			Adjust.trackEvent(ev);
		}

		/// <summary>
		/// eventData is ignored; only the token for the mapped name is sent.
		/// </summary>
		public override void TrackEvent (string eventName, Dictionary<string, string> eventData = null)
		{
			if(!tokenMap.ContainsKey(eventName))
			{
				return;
			}
			
			var ev = new AdjustEvent(tokenMap[eventName]);
			Adjust.trackEvent(ev);
		}

		#endregion

		#region private_Adjust_callbacks

		/// <summary>
		/// Uses GetParent, so SetParent must have run before the first session succeeds.
		/// </summary>
		private void OnAdjustSessionSuccessDelegate(AdjustSessionSuccess obj)
		{
			Debug.Log("Adjust We got adjust adid. Publishing event through proxy.");
			GetParent().PublishEvent(new AdjustAttributionEvent(obj.Adid));
		}

		private void OnAdjustSessionFailureDelegate(AdjustSessionFailure obj)
		{
			Debug.Log("Adjust Ad ID cannot be retrieved because session failed.");
		}

		private void OnAdjustEventSuccessDelegate(AdjustEventSuccess obj)
		{
			Debug.Log("AdjustWe got adjust adid via event. Publishing event through proxy.");
			GetParent().PublishEvent(new AdjustAttributionEvent(obj.Adid));
		}

		private void OnAdjustEventFailureDelegate(AdjustEventFailure obj)
		{
			Debug.Log("AdjustAd ID cannot be retrieved because event failed.");
		}

		#endregion

		public override string GetImplementationId()
		{
			return IMPLEMENTATION_ID;
		}
	}
}
