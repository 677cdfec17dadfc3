/*
 * An abstract base for one leaderboard, built on Unity's Social API. Subclasses handle sign-in and
 * call FireAuthenticateEvent when it succeeds. LoadScoresForLeaderBoard loads the leaderboard,
 * reconciles its score with the local high score manager in either direction, records the rank and
 * total, and raises OnRankAcquired. Posting scores and loading achievements require an
 * authenticated user.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameService;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public abstract class GameServiceProvider : IGameService, IProvider
{
    public event EventHandler OnAuthenticate;
    public event EventHandler<RankContainer> OnRankAcquired;

    /// <summary>
    /// Set once by the constructor, then read by subclasses and PostScore.
    /// </summary>
    protected string _leaderboardID { get; private set; }

    public GameServiceProvider(string leaderboardID)
    {
        _leaderboardID = leaderboardID;
    }

    public bool HasPlayerRank
    {
        // -1 means no leaderboard result has been processed yet. ProcessLeaderBoard sets the real
        // rank.
        get { return _playerRank != -1; }
    }

    private const string CONNECTED = "CONNECTED";

    protected void FireAuthenticateEvent()
    {
        // A PlayerPrefs flag makes the analytics event fire once per install, while OnAuthenticate
        // fires on every call.
        if (!PlayerPrefs.HasKey(CONNECTED))
        {
            var analyticParams = new System.Collections.Generic.Dictionary<string, string>();
            analyticParams.Add("type", "connected");
            GameServices.GetAnalytics().TrackEvent("gamecenter", analyticParams);
            PlayerPrefs.SetInt(CONNECTED, 1);
        }

        if (OnAuthenticate != null)
        {
            OnAuthenticate(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The defaults suit the success path. The failure path passes rank 0, total 1 and false.
    /// </summary>
    protected void FireRankEvent(int rank, int totalScores = 1, bool succeeded = true)
    {
        if (OnRankAcquired != null)
        {
            Debug.Log("[GameServiceProvider] Firing rank acquired event for " + rank + "!");
            OnRankAcquired(this, new RankContainer(rank, totalScores, succeeded));
        }
    }

    protected void LoadScoresForLeaderBoard(ILeaderboard lb)
    {
        lb.LoadScores(
            (bool ok) =>
            {
                ProcessLeaderBoard(ok, lb);
            }
        );
    }

    private void ProcessLeaderBoard(bool requestSuccessful, ILeaderboard lb)
    {
        if (requestSuccessful)
        {
            // The remote and local scores are reconciled. For example, remote 500 and local 300
            // feeds 500 to NewScore; remote 300 and local 500 posts 500; remote 0 means no remote
            // score; equal scores change nothing.
            var highScore = (int)lb.localUserScore.value;

            if (highScore != 0 &&  highScore > GameServices.GetHighScoreManager().GetHighScore())
            {
                Debug.Log("[GameServiceProvider] Game service top score (" + highScore + ") is higher than default (" + GameServices.GetHighScoreManager().GetHighScore() + "), replacing...");
                GameServices.GetHighScoreManager().NewScore(highScore);
            }
            else if (GameServices.GetHighScoreManager().GetHighScore() > highScore)
            {
                PostScore(GameServices.GetHighScoreManager().GetHighScore());
            }

            var rank = lb.localUserScore.rank;
            _playerRank = rank;
            // The total is the number of score entries loaded, not a server-wide count.
            _totalRanks = lb.scores.Length;
            FireRankEvent(rank, lb.scores.Length);
        }
        else
        {
            Debug.Log("[GameServiceProvider] Could not load leaderboard data!");
            FireRankEvent(0, 1, false);
        }
    }

    public bool isAuthenticated
    {
        get { return Social.localUser.authenticated; }
    }

    private int _totalRanks;

    public int TotalRanks
    {
        get { return _totalRanks; }
    }

    private int _playerRank = -1;

    public int PlayerRank
    {
        get { return _playerRank; }
    }

    public void ShowLeaderboard()
    {
        if (isAuthenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            // When the user is not signed in, this call only starts sign-in, and the leaderboard
            // UI does not open in it.
            Authenticate();
        }
    }

    public void PostScore(long score)
    {
        // When the user is not authenticated, nothing is sent, and the result is only logged.
        if (isAuthenticated)
        {
            Social.ReportScore(score, _leaderboardID, (bool succeeded) => {
                Debug.Log ("[GameServiceProvider] Score submmision completed?: " + succeeded);
            });
        }
    }

    public void LoadReportedAchievements(Action<IAchievement[]> callback)
    {
        if (!isAuthenticated)
        {
            // A null argument means the user is not authenticated, so callbacks must handle null.
            callback(null); 
            return;
        }
        Social.Active.LoadAchievements((IAchievement[] achievements) =>
            {
                callback(achievements);
            });
    }

    public void LoadAllAchievements(Action<IAchievementDescription[]> callback)
    {
        if (!isAuthenticated)
        {
            callback(null); 
            return;
        }

        Social.Active.LoadAchievementDescriptions((IAchievementDescription[] achievementDescriptions) =>
            {
                callback(achievementDescriptions); 
            });
    }

    #region IGameService

    /// <summary>
    /// Each platform supplies these members.
    /// </summary>
    public abstract void ShowAchievements();

    public abstract void Authenticate();

    public abstract void SignOut();

    public abstract void SyncPlayerData();

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Destroy()
    {
    }

    #endregion
}
