/*
 * Settings dictionary that starts with one "adVendor" entry holding the vendor.
 */
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
	public MoPubMediationSetting(string adVendor)
	{
		this.Add("adVendor", adVendor);
	}
}
