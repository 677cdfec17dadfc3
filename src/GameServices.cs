/*
 * Holds one instance of each game service in a static field and the same instances, in creation
 * order, in _providers. Add fills the field and the list in one step, so the list order is both
 * the Awake order and the Start order, and its reverse is the Destroy order. A null _providers
 * means no services are live: Initialize rebuilds only from that state, and Destroy returns to it
 * before tearing down. The GA analytics client is set up once per process; later cycles only
 * refresh its user id.
 */
using System.Collections.Generic;
using BrataRen.Framework;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Audio;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameService;
using BrataRen.Framework.Services.HiScore;
using BrataRen.Framework.Services.StoreSystem;
using BrataRen.Framework.Services.UserService;
using com.brataren.analytics;

/// <summary>
/// The service locator. Initialize creates every service (so each getter answers before any of them
/// wakes), hands the data store to the services that need it, then runs Awake on all, Start on all
/// and the explicit Inits. Destroy (on application quit) calls Destroy on every service in reverse
/// order; the getters keep answering the old services until the next Initialize creates new ones.
/// </summary>
public static class GameServices
{
    private const string GA_APPLICATION_ID = "YOUR_GA_APPLICATION_ID";
    private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
    private const int REWARDED_VIDEO_MULTIPLIER = 2;

    /// <summary>
    /// Null before the first Initialize and again from the start of each Destroy; both methods use
    /// it as their guard.
    /// </summary>
    private static List<IProvider> _providers;
    /// <summary>
    /// Not reset by Destroy, so a later Initialize takes the SetUserId branch instead of calling
    /// GA.Init again.
    /// </summary>
    private static bool _gaInitialized;

    private static PlayerPrefsDataStore _db;
    private static UserProvider _userService;
    private static AnalyticsProxy _analytics;
    private static StoreManager _storeManager;
    private static IStore _store;
    private static HSProvider _highScoreManager;
    private static GooglePlayServicesProvider _gameService;
    private static AchievementProvider _achievementService;
    private static MoPubProvider _advertising;
    private static MasterAudioProvider _audio;
    private static NotificationProvider _notifications;
    private static EventManager _eventManager;
    private static ChallengeManager _challengeManager;
    private static DailyChallengeManager _dailyChallengeManager;
    private static SaveGameManager _saveGameManager;
    private static SkinManager _skinManager;
    private static RewardedVideoManager _rewardedVideoManager;

    public static void Initialize()
    {
        // A repeated call while services exist does nothing; a rebuild needs Destroy first.
        if (_providers != null)
        {
            return;
        }
        _providers = new List<IProvider>();

        // Created and added first: it wakes and starts before every other service and is destroyed
        // last.
        _db = Add(new PlayerPrefsDataStore());
        _userService = Add(new UserProvider());
        _analytics = Add(new AnalyticsProxy(new AdjustAndroidAdapter()));
        // StoreManager starts before the store, so it hears purchases the store restores in its Start.
        _storeManager = Add(new StoreManager());
        _store = Add(new AndroidStoreAdapter(new GameStoreConfig()));
        _highScoreManager = Add(new HSProvider());
        _gameService = Add(new GooglePlayServicesProvider(LEADERBOARD_ID));
        _achievementService = Add(new AchievementProvider(new Achievement[]
        {
            new Achievement(null, "achievement_score", AchievementType.SCORE, 1000, false),
            new Achievement(null, "achievement_star", AchievementType.STAR, 10, false),
            new Achievement(null, "achievement_daily_challenge", AchievementType.DAILY_CHALLENGE, 3, false)
        }));
        _advertising = Add(new MoPubProvider());
        _audio = Add(new MasterAudioProvider());
        _notifications = Add(new NotificationProvider());
        _eventManager = Add(new EventManager());
        _challengeManager = Add(new ChallengeManager());
        _dailyChallengeManager = Add(new DailyChallengeManager());
        _saveGameManager = Add(new SaveGameManager());
        _skinManager = Add(new SkinManager());
        _rewardedVideoManager = Add(new RewardedVideoManager(REWARDED_VIDEO_MULTIPLIER));

        // Runs before InitializeGA and every Awake, so each dependent service already holds the
        // store when its Awake runs.
        foreach (var provider in _providers)
        {
            var dependent = provider as IHasOPDependency<IDataStore>;
            if (dependent != null)
            {
                dependent.RegisterProvider(_db);
            }
        }

        // Runs before the Awake loop, so the user id and IDFA come from UserProvider before its
        // Awake.
        InitializeGA();
        // The runner's OnApplicationQuit and OnDestroy both call Destroy, which links this service
        // set to the app's quit.
        SceneAttachment.Prepare();

        foreach (var provider in _providers)
        {
            provider.Awake();
        }
        // Before the Starts: it clears the notifications on entry, and DailyChallengeManager.Start may
        // schedule the new daily set's notification.
        _notifications.Init();
        foreach (var provider in _providers)
        {
            provider.Start();
        }
        // The explicit Inits run after every Start, in this order.
        _challengeManager.Init();
        // Start only tracks a still-active daily set; Init loads it (or reloads a set Start just made).
        _dailyChallengeManager.Init();
        _saveGameManager.Init();
    }

    /// <summary>
    /// Called when the application quits (through SceneAttachment).
    /// </summary>
    public static void Destroy()
    {
        if (_providers == null)
        {
            return;
        }
        // The field is cleared before any teardown, so the second call from the runner (quit, then
        // OnDestroy), or a call made during a provider's Destroy, stops at the guard.
        var providers = _providers;
        _providers = null;
        // Attached coroutines are stopped before any service's Destroy runs.
        SceneAttachment.KillAll();
        // Reverse creation order: the data store, added first, is destroyed after all the services
        // it was handed to.
        for (int i = providers.Count - 1; i >= 0; i--)
        {
            providers[i].Destroy();
        }
    }

    /// <summary>
    /// Returns its argument as its own type T, so one line both sets the typed field and appends to
    /// the list.
    /// </summary>
    private static T Add<T>(T provider) where T : IProvider
    {
        _providers.Add(provider);
        return provider;
    }

    private static void InitializeGA()
    {
        // On a later Initialize GA is already running; only its user id is updated for the new
        // UserProvider.
        if (_gaInitialized)
        {
            GA.config.SetUserId(_userService.GetUserID());
            return;
        }
        GA.Init(new GAConfig()
            .SetApplicationId(GA_APPLICATION_ID)
            .SetUserId(_userService.GetUserID())
            .SetIDFA(_userService.GetIDFA())
            .SetApplicationVersion(AppSettings.version)
            .SetMode(GAConfig.DEBUG));
        _gaInitialized = true;
    }

    /// <summary>
    /// Each getter answers null until the first Initialize, since the fields start unset.
    /// </summary>
    public static IDataStore GetDB() { return _db; }
    public static IUserService GetUserService() { return _userService; }
    public static IAnalytics GetAnalytics() { return _analytics; }
    public static StoreManager GetStoreManager() { return _storeManager; }
    public static IStore GetStore() { return _store; }
    public static HighScoreService GetHighScoreManager() { return _highScoreManager; }
    public static IGameService GetGameService() { return _gameService; }
    public static IAchievementService GetAchievementService() { return _achievementService; }
    public static IAdvertising<MoPubAdUnits> GetAdvertising() { return _advertising; }
    public static IAudioService<Effect> GetAudio() { return _audio; }
    public static Notification GetNotifications() { return _notifications; }
    public static EventManager GetEventManager() { return _eventManager; }
    public static ChallengeManager GetChallengeManager() { return _challengeManager; }
    public static DailyChallengeManager GetDailyChallengeManager() { return _dailyChallengeManager; }
    public static SaveGameManager GetSaveGameManager() { return _saveGameManager; }
    public static SkinManager GetSkinManager() { return _skinManager; }
    public static RewardedVideoManager GetRewardedVideoManager() { return _rewardedVideoManager; }
}
