/*
 * Runs a timed daily set of generated challenges. Start restores the persisted activation time and
 * duration: an expired state is deleted and replaced, a live one gets a one-second unscaled tick,
 * and a missing one leads to a fresh set. A new set clears the stored challenges and their
 * progress. Init then generates three random challenges and seeds zero star counts, the state is
 * persisted, listeners hear OnDailyChallengeActive, and ticking starts if it is idle. Each tick
 * raises OnDailyChallengeUpdate or, on expiry, OnDailyChallengeExpire followed by another new set.
 */
using BrataRen.Framework.Services;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using BrataRen.Six.Util;
using UnityEngine;

public class DailyChallengeManager : IProvider
{
    public delegate void DailyChallengeHandler(DailyChallengeManager manager);
    public event DailyChallengeHandler OnDailyChallengeActive;
    public event DailyChallengeHandler OnDailyChallengeExpire;
    public event DailyChallengeHandler OnDailyChallengeUpdate;

    /// <summary>
    /// Null when no daily set is known. Start sets it from storage, and every activation replaces
    /// it.
    /// </summary>
    public DailyChallengeState? activeDailyChallenge { get; private set; }

    public bool hasActiveDailyChallenge
    {
        get
        {
            return activeDailyChallenge.HasValue;
        }
    }

    /// <summary>
    /// Handle of the ticking coroutine. Null means no tick runs; ActivateDailyChallenge checks it
    /// so that only one loop is attached at a time.
    /// </summary>
    Coroutine _timeCoroutine;
    Action _showCallback;

    const string DAILY_STATE_KEY = "dailystate";

    ChallengeSaveData savedDailyChallengeData;
    ChallengeGenerator dailyChallenges;

    /// <summary>
    /// The state is persisted before the event is raised, so listeners and a later restart see the
    /// same activation time and duration.
    /// </summary>
    void ActivateDailyChallenge(DailyChallengeState dailyChallengeState)
    {
        activeDailyChallenge = dailyChallengeState;
        PersistDailyChallengeState(dailyChallengeState);

        if (OnDailyChallengeActive != null)
        {
            OnDailyChallengeActive(this);
        }

        if (_timeCoroutine == null)
        {
            StartTimeTracking();
        }
    }

    void StartTimeTracking()
    {
        int everySecond = 1;
        // The callback runs about once per second while a set is active. With no set, it kills its
        // own coroutine and clears the handle, so a later activation can start a new one.
        _timeCoroutine = SceneAttachment.AttachCoroutine(UnscaledUpdateLoop(() =>
        {
            if (hasActiveDailyChallenge)
            {
                //Finish daily chalenge
                if (activeDailyChallenge.Value.isExpired)
                {
                    DeletePersistantDailyChallengeState();
                    // Expiring raises OnDailyChallengeExpire and then at once builds and activates
                    // a new set. Since the handle is still set, this same loop goes on ticking for
                    // the new state.
                    ExpireActiveDailyChallenge();
                }
                else if (OnDailyChallengeUpdate != null)
                {
                    OnDailyChallengeUpdate(this);
                }
            }
            else
            {
                SceneAttachment.KillCoroutine(_timeCoroutine);
                _timeCoroutine = null;
            }
        }, everySecond));
    }

    void ExpireActiveDailyChallenge()
    {
        if (OnDailyChallengeExpire != null)
        {
            OnDailyChallengeExpire(this);
        }

        SetNewDailyChallenge();
    }

    /// <summary>
    /// Counts unscaled frame time, so ticks continue while Time.timeScale is 0. An update needs
    /// strictly more than everySecond, and the surplus is kept: 1.03 seconds fires once and leaves
    /// 0.03. At most one update fires per frame. The loop only stops when its coroutine is killed.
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

    #region Life Circle
    public void Awake()
    {
    }    

    public void Start()
    {
        // A missing key gives null, so hasActiveDailyChallenge is false and a new set is created
        // below.
        activeDailyChallenge = LoadDailyChallengeState();

        Debug.Log(">>>>>>>>>>" + hasActiveDailyChallenge);

        if (hasActiveDailyChallenge)
        {
            if (activeDailyChallenge.Value.isExpired)
            {
                // A set that expired while the game was closed is discarded and replaced at once.
                // The new activation also starts ticking, because no coroutine exists yet.
                DeletePersistantDailyChallengeState();
                ExpireActiveDailyChallenge();
            }
            else
            {
                StartTimeTracking();
            }
        }
        //Set random daily challenge
        else
        {
            SetNewDailyChallenge();
        }
    }

    public void SetNewDailyChallenge()
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>> new challenges");

        // Removing both keys makes Init find no stored challenges, so CreateDailyChallenges builds
        // a fresh random set.
        GameServices.GetDB().Remove(GameConfig.DAILY_CHALLENGE_KEY);
        GameServices.GetDB().Remove(GameConfig.DAILY_CHALLENGE_DATA_KEY);

        //Set new Daily challenges
        TimeSpan _Duration = new TimeSpan(0, 0, Configuration.DefaultConfiguration.daily_duration);
        // daily_duration is read as seconds, so 86400 gives one day and the set expires that long
        // after the current UTC time.
        DailyChallengeState state = new DailyChallengeState(DateTime.UtcNow, _Duration);
        // Init runs before activation so the new challenges exist when the listeners hear of them.
        Init();
        ActivateDailyChallenge(state);
    }

    public void Destroy()
    {
    }
    #endregion

    #region DailyState
    void PersistDailyChallengeState(DailyChallengeState reward)
    {
        // Only the activation time and duration are needed to rebuild the state; the remaining and
        // expiration times are computed from them on read.
        string json = Json.Serialize(reward);
        GameServices.GetDB().SetString(DAILY_STATE_KEY, json, true);
    }

    DailyChallengeState? LoadDailyChallengeState()
    {
        if (!GameServices.GetDB().HasKey(DAILY_STATE_KEY))
        {
            return null;
        }

        string json = GameServices.GetDB().GetString(DAILY_STATE_KEY, null);
        return Json.Deserialize<DailyChallengeState>(json);
    }

    void DeletePersistantDailyChallengeState()
    {
        GameServices.GetDB().Remove(DAILY_STATE_KEY);
    }
    #endregion

    #region Daily Challenge
    /// <summary>
    /// Uses the stored challenge set when it deserialises, and otherwise creates and stores a new
    /// one. Saved progress is read next, and missing or unreadable progress becomes an empty map.
    /// Each challenge id without an entry then gets 0 and progress is saved, but only when the map
    /// holds no more entries than there are challenges.
    /// </summary>
    public void Init()
    {
        //Daily Challenge Generator
        string dailyChallengesJson = GameServices.GetDB().GetString(GameConfig.DAILY_CHALLENGE_KEY, string.Empty);           //Get JSON data from Database
        dailyChallenges = Json.Deserialize<ChallengeGenerator>(dailyChallengesJson);                                        //Get data from JSON 

        if (dailyChallenges == null)
        {
            CreateDailyChallenges();
        }

        //Daily Challenge Saved Data
        if (GameServices.GetDB().HasKey(GameConfig.DAILY_CHALLENGE_KEY))
        {
            string dataString = GameServices.GetDB().GetString(GameConfig.DAILY_CHALLENGE_DATA_KEY, string.Empty);
            savedDailyChallengeData = Json.Deserialize<ChallengeSaveData>(dataString);                                      //Get Saved Data
        }

        if (savedDailyChallengeData == null)
        {
            savedDailyChallengeData = new ChallengeSaveData();
        }

        if (savedDailyChallengeData.data.Count <= dailyChallenges.challengeData.Count)
        {
            // After a fresh set, ids 1 to 3 give the keys challenge1, challenge2 and challenge3,
            // each at 0.
            for (int i = 0; i < dailyChallenges.challengeData.Count; i++)
            {
                if (!savedDailyChallengeData.data.ContainsKey("challenge" + dailyChallenges.challengeData[i].id))
                {
                    savedDailyChallengeData.data.Add("challenge" + dailyChallenges.challengeData[i].id, 0);
                }
            }

            SaveDailyChallengeData();
        }
    }

    /// <summary>
    /// Ids start at 1, so the save keys "challenge1" to "challenge3" match the ids that
    /// SetDailyChallengeData receives. The part counts work out to 10, 15 and 20.
    /// </summary>
    public void CreateDailyChallenges()
    {
        //Add notifications
        GameServices.GetNotifications().SetDailyLevelNotifications();
        dailyChallenges = new ChallengeGenerator();
        //create 3 challenges
        for (int j = 0; j < 3; j++)
        {
            ChallengeData thisPartChallengeData = new ChallengeData();
            thisPartChallengeData.id = j + 1;
            thisPartChallengeData.star = 0;
            thisPartChallengeData.challengePatternData = new List<ChallengePatternData>();

            //each of them consists of 10 + j * 5 level parts
            for (int i = 0; i < (10 + j * 5); i++)
            {
                ChallengePatternData challengePartData = new ChallengePatternData();
                // The integer Random.Range excludes its upper bound, so each part gets a level
                // from 1 to MAX_LEVEL minus 1 and a pattern of 0 or 1.
                challengePartData.challenge = UnityEngine.Random.Range(1, GameConfig.MAX_LEVEL);
                challengePartData.challengePattern = UnityEngine.Random.Range(0, 2);
                thisPartChallengeData.challengePatternData.Add(challengePartData);
            }

            dailyChallenges.challengeData.Add(thisPartChallengeData);
        }

        string json = Json.Serialize(dailyChallenges);
        GameServices.GetDB().SetString(GameConfig.DAILY_CHALLENGE_KEY, json, false);
    }

    public ChallengeGenerator GetDailyChallenge()
    {
        return dailyChallenges;
    }

    public void SaveDailyChallengeData()
    {
        string json = Json.Serialize(savedDailyChallengeData);
        GameServices.GetDB().SetString(GameConfig.DAILY_CHALLENGE_DATA_KEY, json, true);
    }

    public ChallengeSaveData GetDailySavedChallengeData()
    {
        return savedDailyChallengeData;
    }

    public void SetDailyChallengeData(int challengeLevel, int starCounter)
    {
        // Only the best count is kept, and the key must exist (Init seeds it) or the indexer
        // throws. Progress is saved even when unchanged.
        if (savedDailyChallengeData.data["challenge" + challengeLevel] < starCounter)
        {
            savedDailyChallengeData.data["challenge" + challengeLevel] = starCounter;
        }
        SaveDailyChallengeData();
    }
    #endregion
}

/// <summary>
/// Holds the activation instant and length of one daily set. The getters read the clock on every
/// call, so isExpired turns true once the UTC time reaches activation time plus duration.
/// </summary>
public struct DailyChallengeState
{
    public DateTime activationTime;
    public TimeSpan duration;

    [JsonConstructor]
    public DailyChallengeState(DateTime activationTime, TimeSpan duration)
    {
        this.activationTime = activationTime;
        this.duration = duration;
    }

    /// <summary>
    /// Positive while the set runs and zero or negative afterwards. It is left out of JSON because
    /// it depends on the current time.
    /// </summary>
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

    /// <summary>
    /// Exactly zero remaining seconds already counts as expired.
    /// </summary>
    public bool isExpired
    {
        get
        {
            return remainingTime.TotalSeconds <= 0;
        }
    }
}
