/*
 * Grants a timed reward for watching a rewarded video. ShowVideo asks the advertising service to
 * play it. When the video is dismissed, a reward stamped with the current UTC time, the configured
 * duration and this manager's multiplier becomes active, is saved to the database and is
 * announced. A coroutine then checks it roughly once a minute of unscaled time, raising updates
 * until it expires and is cleared. Start must run first: it restores any saved reward and
 * registers the dismissal listener that Destroy removes.
 */
using BrataRen.Framework.Services;
using UnityEngine;
using System.Collections;
using System;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Advertising;
using Newtonsoft.Json;
using BrataRen.Framework.Services.Database;
using BrataRen.Six.Util;
using BrataRen.Framework.SceneAttach;

public class RewardedVideoManager : IProvider
{
    public delegate void RewardedVideoHandler(RewardedVideoManager manager);

    /// <summary>
    /// Raised once per activation, after the reward is set and saved.
    /// </summary>
    public event RewardedVideoHandler OnRewardActive;
    /// <summary>
    /// Raised when an expired reward is cleared, before its saved copy is deleted.
    /// </summary>
    public event RewardedVideoHandler OnRewardExpire;
    public event RewardedVideoHandler OnRewardUpdate;

    public RewardedVideoState? activeReward { get; private set; }

    public bool isVideoAvailable
    {
        get
        {
            return GameServices.GetAdvertising().CanShowRewardedVideo(MoPubAdUnits.REWARDED_VID);
        }
    }

    public bool hasActiveRerward
    {
        get
        {
            return activeReward.HasValue;
        }
    }

    public RewardedVideoManager(int multiplier)
    {
        this.multiplier = multiplier;
    }

    const string REWARD_KEY = "reward_key";

    public readonly int multiplier;

    /// <summary>
    /// Non-null while the check loop runs; ActivateReward uses it to avoid starting a second loop.
    /// </summary>
    Coroutine _timeCoroutine;
    /// <summary>
    /// Held until the video closes, then run once and cleared; a second ShowVideo before closing
    /// replaces it.
    /// </summary>
    Action _showCallback;

    public void ShowVideo(Action callback)
    {
        _showCallback = callback;
        GameServices.GetAdvertising().ShowRewardedVideo(MoPubAdUnits.REWARDED_VID, true);
    }

    /// <summary>
    /// A new reward replaces any active one and overwrites the saved copy.
    /// </summary>
    private void ActivateReward(RewardedVideoState reward)
    {
        activeReward = reward;
        PersistReward(reward);

        if (OnRewardActive != null)
            OnRewardActive(this);

        if (_timeCoroutine == null)
            StartTimeTracking();
    }

    void StartTimeTracking()
    {
        int everySecondUpdate = 60;
        _timeCoroutine = SceneAttachment.AttachCoroutine(UnscaledUpdateLoop(() =>
        {
            // Once no reward is active, the loop stops itself and clears the handle so the next
            // activation starts a fresh one; after expiry this happens on the following tick.
            if (hasActiveRerward)
            {
                if (activeReward.Value.isExpired)
                {
                    ExpireActiveReward();
                    DeletePersistantReward();
                }
                else
                {
                    if (OnRewardUpdate != null)
                        OnRewardUpdate(this);
                }
            }
            else
            {
                SceneAttachment.KillCoroutine(_timeCoroutine);
                _timeCoroutine = null;
            }
        }, everySecondUpdate));
    }

    void ExpireActiveReward()
    {
        activeReward = null;
        if (OnRewardExpire != null)
            OnRewardExpire(this);
    }

    /// <summary>
    /// Runs until KillCoroutine stops it. Unscaled time keeps it ticking at timeScale 0, and
    /// subtracting the interval keeps any overshoot, so 0.7 s frames first fire at 60.2 s and carry
    /// 0.2 s forward.
    /// </summary>
    IEnumerator UnscaledUpdateLoop(Action update, int everySecond)
    {
        float timeElapsed = 0;

        while (true)
        {
            if (timeElapsed > everySecond)
            {
                update();
                timeElapsed -= everySecond;
            }
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    void HandleOnVideoEnd(object sender, EventArgs e)
    {
        // rewarded_duration is read as seconds, so 1800 gives a 30-minute reward.
        TimeSpan duration = new TimeSpan(0, 0, Configuration.DefaultConfiguration.rewarded_duration);
        RewardedVideoState state = new RewardedVideoState(DateTime.UtcNow, duration, multiplier);
        ActivateReward(state);
    }

    void HandleOnVideoClose(object sender, EventArgs e)
    {
        if (_showCallback != null)
        {
            _showCallback();
            _showCallback = null;
        }
    }

    /// <summary>
    /// A dismissal counts as both completion and close, so the reward is already active when the
    /// ShowVideo callback runs.
    /// </summary>
    void HandleOnVideoDismissed(AdEvent adEvent, AdEventData<MoPubAdUnits> eventData)
    {
        HandleOnVideoEnd(null, null);
        HandleOnVideoClose(null, null);
    }

    void OnApplicationPause( bool isPaused )
    {
        if (!hasActiveRerward)
            return;

        if (activeReward.Value.remainingTime.TotalMinutes < 30)
            return;
    }

    # region - IProvider

    public void Awake()
    {
    }

    public void Start()
    {
        activeReward = LoadReward();

        GameServices.GetAdvertising().AddListener(AdEvent.REWARDED_DISMISSED, HandleOnVideoDismissed, false);
        SceneAttachment.AddPauseListener(OnApplicationPause);

        // A restored reward that has already run out is cleared at once; otherwise tracking
        // resumes.
        if (hasActiveRerward)
        {
            if (activeReward.Value.isExpired)
            {
                ExpireActiveReward();
                DeletePersistantReward();
            }
            else
            {
                StartTimeTracking();
            }
        }
    }

    public void Destroy()
    {
        GameServices.GetAdvertising().RemoveListener(AdEvent.REWARDED_DISMISSED, HandleOnVideoDismissed);
        SceneAttachment.RemovePauseListener(OnApplicationPause);
    }

    #endregion


    void PersistReward(RewardedVideoState reward)
    {
        string rewardString = Json.Serialize(reward);
        GameServices.GetDB().SetString(REWARD_KEY, rewardString, true);
    }

    RewardedVideoState? LoadReward()
    {
        if (!GameServices.GetDB().HasKey(REWARD_KEY))
            return null;

        string rewardString = GameServices.GetDB().GetString(REWARD_KEY, null);
        return Json.Deserialize<RewardedVideoState>(rewardString);
    }

    void DeletePersistantReward()
    {
        GameServices.GetDB().Remove(REWARD_KEY);
    }
}

/// <summary>
/// Only the three fields are meant to round-trip; expiry is recomputed from activationTime plus
/// duration against the current UTC clock.
/// </summary>
public struct RewardedVideoState
{
    public DateTime activationTime;
    public TimeSpan duration;
    public int multiplier;

    /// <summary>
    /// Lets the deserializer rebuild the struct through this constructor, matching parameters to
    /// fields by name.
    /// </summary>
    [JsonConstructor]
    public RewardedVideoState(DateTime activationTime, TimeSpan duration, int multiplier)
    {
        this.activationTime = activationTime;
        this.multiplier = multiplier;
        this.duration = duration;
    }

    [JsonIgnore]
    public TimeSpan remainingTime
    {
        get
        {
            DateTime now = DateTime.UtcNow;
            return expirationTime - now;
        }
    }

    [JsonIgnore]
    public DateTime expirationTime
    {
        get
        {
            return activationTime.Add(duration);
        }
    }

    public bool isExpired
    {
        get
        {
            return remainingTime.TotalSeconds <= 0;
        }
    }
}
