/*
 * Typed event that an analytics backend publishes through its proxy, with a type string and an
 * optional data object.
 */
namespace BrataRen.Framework.Services.Analytics
{
	public class AnalyticsImplementationEvent
	{
		#region constructors
		public AnalyticsImplementationEvent(string type, object data)
		{
			this.type = type;
			this.data = data;
		}
		#endregion

		#region public_properties
		public string type { get; internal set; }
		public object data { get; internal set; }
		#endregion
	}
}
