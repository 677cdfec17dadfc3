/*
 * Base class for analytics backends managed by an AnalyticsProxy. Subclasses implement revenue,
 * event and id reporting, and may override the empty lifecycle hooks. SetParent must run before a
 * subclass publishes through GetParent, which returns null until then.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.Analytics
{
	public abstract class AnalyticsImplementationAbstract
		: IAnalytics, IProvider
	{
		#region protected_data
		
		protected AnalyticsProxy parent;
		
		#endregion
		
		#region constructors
		
		protected AnalyticsImplementationAbstract()
		{
		}
		
		#endregion
		
		#region public_interface
		
		virtual public void SetParent (AnalyticsProxy parent)
		{
			this.parent = parent;
		}
		
		public AnalyticsProxy GetParent()
		{
			return this.parent;
		}

		abstract public void TrackRevenue (int amount);
		abstract public void TrackEvent (string eventName, Dictionary<string, string> eventData = null);
		abstract public string GetImplementationId ();

		virtual public void Start ()
		{
		}
		
		virtual public void Awake ()
		{
		}
		
		virtual public void Destroy ()
		{
		}
		
		#endregion
	}
}
