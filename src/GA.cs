using UnityEngine;
using System.Collections.Generic;
using BrataRen.Framework.Services.Analytics;

/// <summary>
/// GA Provides an orthodox way to access gGA SDK methods.
/// </summary>
public static class GA
{
	/// <summary>
	/// The configuration used to initialise gGA SDK.
	/// </summary>
	public static GAConfig config
	{
		get { return _analytics.config; }
	}

    private static GAnalytics _analytics = null;
    
	/// <summary>
	/// Initializes gGA, if not already initialized.
	/// Depending on used GAConfig configuration the behaviour of the SDK might be different.
	/// Some of the defaults are provided by Unity.  
	/// Default Behaviours:
	/// 1) Unique user identifier will be device id, which is provided by Unity.
	/// </summary>
	/// <param name="config">GAConfig.</param>
	public static void Init(GAConfig config)
	{
		if (IsValidConfig(config)) {
            // A second Init keeps the first configuration and ignores the new one.
            if (_analytics == null) {
                _analytics = new GAnalytics(config);
            } else {
    			Debug.LogWarning("[GA] Already initialized, no action taken.");
            }
            return;
		}
		
		Debug.LogError("[GA] Invalid configuration provided.");
	}
    
	/// <summary>
	/// Function which is used for tracking events on the backend servers.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="parameters">Parameters.</param>
	public static void TrackEvent(string eventType, Dictionary<string, string> parameters = null)
	{
        if(_analytics != null) {
            _analytics.TrackEvent(eventType, parameters);
            return;
        }
        
		Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GA.Init().");
	}

	/// <summary>
	/// Function which is used to track revenue before the IAP is completed. 
	/// If curreny is not passed, then by default the currency is USD. 
	/// The amount passed should be in cents as integer and not double value, to avoid rounding errors.  
	/// </summary>
	/// <param name="amount">Amount in $ cents as integer, e.g 1157 will be result in 11.57$.</param>
	/// <param name="parameters">Parameters.</param> 
	public static void TrackRevenue(int amount, Dictionary<string, string> parameters = null)
	{
        if(_analytics != null) {
            _analytics.TrackRevenue(amount, parameters);
            return;
        }
        
		Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GA.Init().");
	}

	/// <summary>
	/// Function which is used to track the attribution of the install to the campaign. 
	/// IDFA is only required only required for iOS. 
	/// </summary>
	/// <param name="attributionId">Ad/Campaign identifier.</param>
	/// <param name="idfa">iOS only. Identifier for Advertiser. Only require for iOS.</param>
	/// <param name="userId">User's UUID.</param>
	public static void TrackAttribution(string attributionId, string idfa = null, string userId = null)
	{
        if(_analytics != null) {
            // Parameters that are missing are filled in from the config. Without an IDFA the call
            // only warns and still tracks.
            if (string.IsNullOrEmpty(idfa)) {
                idfa = config.IDFA;

                if (string.IsNullOrEmpty(idfa)) {
                    Debug.LogWarning("[GA] You need to provide IDFA either via parameter or in Config for Attribution.");
                }
            }

            if (string.IsNullOrEmpty(userId)) {
                userId = config.UserUniqueId;
            }

            _analytics.TrackAttribution(attributionId, idfa, userId);
            return;
        }
        
		Debug.LogError("[GA] SDK has not been initialized. Initialize it first with GA.Init().");
	}

	// MARK: Private Methods

	private static bool IsValidConfig(GAConfig config)
	{
		if (string.IsNullOrEmpty(config.ApplicationId)) {
			Debug.LogError("[GA, Config] Config does not provide an application identifier.");
			return false;
		}
		
		if (string.IsNullOrEmpty(config.UserUniqueId)) {
			Debug.LogError("[GA, Config] Config does not provide a unique user identifier.");
			return false;
		}
		
		if (string.IsNullOrEmpty(config.ApplicationVersion)) {
			Debug.LogError("[GA, Config] Config does not provide an Application Version, events will not be logged without a version.");
			return false;
		}
		
		return true;
	}
}
