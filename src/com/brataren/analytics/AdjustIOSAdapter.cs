using UnityEngine;
using System.Collections.Generic;
using com.adjust.sdk;
using BrataRen.Framework.Services.Analytics;


namespace com.brataren.analytics
{	
	/// <summary>
	/// iOS counterpart of the Android adapter. It registers only the session success and failure
	/// delegates, so ad ids are published from session callbacks alone, never from tracked events.
	/// </summary>
	internal class AdjustIOSAdapter
		: AnalyticsImplementationAbstract
	{
		
		public const string IMPLEMENTATION_ID = "Adjust";
		#region private_constants

		private const string ADJUST_APP_TOKEN = "YOUR_ADJUST_IOS_APP_TOKEN";
		private const string REVENUE_EVENT_TOKEN = "";
		/// <summary>
		/// Event names missing from this map are silently skipped by TrackEvent.
		/// </summary>
		static readonly Dictionary<string, string> tokenMap = new Dictionary<string, string>
		{
			{ "Day_1_Retention", "YOUR_IOS_DAY_1_EVENT_TOKEN" },
			{ "Day_7_Retention", "YOUR_IOS_DAY_7_EVENT_TOKEN" },
			{ "Day_30_Retention", "YOUR_IOS_DAY_30_EVENT_TOKEN" }
		};

		#endregion
		
		public AdjustIOSAdapter()
		{
		}

		#region public_interface_abstract
		
		public override void Start()
		{
			AdjustConfig config = new AdjustConfig(ADJUST_APP_TOKEN, AdjustEnvironment.Production);
			config.setLogLevel(AdjustLogLevel.Info);
            
			// Adjust delegates have to be set at the beginning of the session.
			config.setSessionSuccessDelegate(OnAdjustSessionSuccessDelegate, IMPLEMENTATION_ID);
			config.setSessionFailureDelegate(OnAdjustSessionFailureDelegate, IMPLEMENTATION_ID);
			
			Adjust.start(config);
		}
		
		public override void TrackRevenue (int amount)
		{
			var ev = new AdjustEvent(REVENUE_EVENT_TOKEN);
			// Converts cents to dollars: 250 becomes 2.50 USD.
			ev.setRevenue(amount/100.0f, "USD");
			Adjust.trackEvent(ev);
		}
		
		/// <summary>
		/// Additional event data is not forwarded to Adjust.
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
		/// Publishes through the parent proxy, which must be set by SetParent before Start begins
		/// the session.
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
		
		#endregion
		
		public override string GetImplementationId()
		{
			return IMPLEMENTATION_ID;
		}
	}
}
