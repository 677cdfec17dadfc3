/*
 * Carries the ad id from Adjust session or event callbacks through AnalyticsProxy. Its type is
 * TYPE, its data is null, and listeners read adId.
 */
using UnityEngine;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services.Analytics
{
	public class AdjustAttributionEvent
		: AnalyticsImplementationEvent
	{
		public const string TYPE = "AdjustAttributionEvent";
		
		#region constructors
		public AdjustAttributionEvent(string adId)
			: base(TYPE, null)
		{
			this.adId = adId;
		}
		#endregion
		
		#region public_properties
		public string adId { get; internal set; }
		#endregion
	}
}
