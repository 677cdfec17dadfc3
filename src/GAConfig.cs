using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Services.Analytics;

/// <summary>
/// Is used to configure GA SDK. The values should be provided according to provided documentation.
///
/// However only few of them are required.
/// </summary>
public class GAConfig 
{
	private const string SDK_VERSION = "0.2.3";
	private const string ANALYTICS_URL = "https://analytics.example/";

    /// <summary>
    /// Debug is used with GABuilder during development,
    /// You can test your code within the Editor or Device
    /// and verify your events are being sent.
    /// 
    /// When Debug is selected, data sent to backend 
    /// servers from editor or IOS or Android is marked as Test data.
    /// 
    /// Test data will not be used in stats calculation.
    /// </summary>
    public const Mode DEBUG = Mode.DEBUG;

    /// <summary>
    /// Production is what you will use once you have
    /// finished development and are ready to submit builds to the online stores.
    /// 
    /// DO NOT select the Production setting while doing development
    /// as your test or debug data will become part of your game’s 
    /// overall analytics data set.
    /// </summary>
    public const Mode PROD = Mode.PROD;

    // Mode of the SDK, either debug or production mode. Should we verbose logging or not.
    public Mode Mode;
    public string UserUniqueId;
    public string IDFA;
    public string Device = UnityEngine.SystemInfo.deviceModel;
    public string OS = UnityEngine.SystemInfo.operatingSystem;
    /// <summary>
    /// The timezone offset is captured once, when the config is created.
    /// </summary>
    public string Timezone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString();
    public string SDKVersion = SDK_VERSION;
    public string ApplicationId;
    public string ApplicationVersion;
    public string AnalyticsEndpoint = ANALYTICS_URL;
    /// <summary>
    /// ANALYTICS_URL already ends in a slash, so id-mapping follows it directly.
    /// </summary>
    public string AttributionEndPoint = string.Format("{0}id-mapping", ANALYTICS_URL);

	public Dictionary<string, Func<string>> PayloadAdditions = new Dictionary<string, Func<string>>();

	/// <summary>
	/// Sets the application identifier.
    /// 
    /// The Application ID is the unique identification 
    /// provided by the analytics Dashboard when you create your game/app.
    /// When you create a game/app, you will be provided 2 Application IDs: one for debug and one for production.
    /// Use the debug Application ID while in development 
	/// and change to the production Application ID before you submit to
    /// the App Store or Google Play Store.
	/// </summary>
	/// <param name="appId">The unique identifier of the Application.</param>
	public GAConfig SetApplicationId(string appId)
	{
		ApplicationId = appId;
		return this;
	}

	/// <summary>
	/// Sets the GA SDK mode. 
    /// 
    /// Debug is used with GABuilder during development to ensure proper 
    /// integration and that events/revenue are being sent.  
    /// We suggest that you verify this integration before you release to production/live.
    /// 
    /// Production is what you will use once you have finished development.  
    /// Do not select “Production” while doing development as your 
    /// test data will become part of your game’s production analytics data.
	/// </summary>
	/// <param name="mode">The GA SDK Mode.</param>
	public GAConfig SetMode(Mode mode)
	{
		Mode = mode;
		return this;
	}

	/// <summary>
	/// Sets the UserId.
    ///
	/// UserId should be unique, that is the player UUID in the game.
	/// </summary>
	/// <param name="userId">The unique User UUID.</param>
	public GAConfig SetUserId(string userId)
	{
		UserUniqueId = userId;
		return this;
	}

	/// <summary>
	/// Sets the IDFA for iOS used by SDK when tracking revenue and attribution.
    /// 
    /// The ID for Advertising (IDFA) is an identifier provided by iOS 
	/// to identify particular user devices for the purpose of cross app ad tracking.
    /// 
    /// Please make sure that you have implemented the IDFA collection 
	/// correctly before you release to production/live.  
	/// </summary>
	/// <param name="idfa">IDFA.</param>
	public GAConfig SetIDFA(string idfa)
	{
		IDFA = idfa;
		return this;
	}

	/// <summary>
	/// Sets the application version used by SDK. 
	/// This value distinguishes events of different titles and builds for the player.
	/// Is Mandatory.
	/// </summary>
	/// <param name="applicationVersion">Application version.</param>
	public GAConfig SetApplicationVersion(string applicationVersion)
	{
		ApplicationVersion = applicationVersion;
		return this;
	}

	/// <summary>
	/// Allows add dynamic data to the payload. 
	/// </summary>
	/// <param name="key">Key under which data will be accessible in the data payload.</param>
	/// <param name="valueMethod">Value method provides the dynamically generated value.</param>
	public GAConfig AddToPayload(string key, Func<string> valueMethod)
	{
		// Dictionary.Add throws if the same key is added twice.
		PayloadAdditions.Add(key, valueMethod);
		return this;
	}
}
