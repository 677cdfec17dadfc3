/*
 * Google Play Games implementation of the leaderboard provider. Awake activates the platform, sets
 * the default leaderboard for its UI and loads two persisted flags. Authenticate clears the
 * first-run flag and starts sign-in. On success it posts the local high score, syncs the
 * leaderboard (which reconciles scores) and fires the authenticate event. The signed-in flag is
 * written after each attempt.
 */
using BrataRen.Framework.Services.GameService;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GooglePlayServicesProvider : GameServiceProvider
{
    /// <summary>
    /// Static, so every instance shares the value.
    /// </summary>
    public static bool initialAuth = true;
	private static string INITIAL_AUTH = "GPGSInitialAuth";
	private static string SIGNED_IN = "GPGSIsSignedIn";
	public static bool _isAuthenticated;

    public GooglePlayServicesProvider(string leaderboardID) : base(leaderboardID) {

    }

    #region implemented abstract members of GameServiceProvider

    public override void Start()
    {
    }

    public override void Awake()
    {
        PlayGamesPlatform.Activate();
        ((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI(_leaderboardID);
		initialAuth = GameServices.GetDB().GetBool(INITIAL_AUTH, true);
		_isAuthenticated = GameServices.GetDB().GetBool(SIGNED_IN, false);
    }

    public override void ShowAchievements()
    {
        if(isAuthenticated)
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
        else
        {
            Authenticate();
        }
    }

    public override void Authenticate()
    {
        if (initialAuth)
        {
            initialAuth = false;
			GameServices.GetDB().SetBool(INITIAL_AUTH, false, true);
        }
		// A user who is already signed in gets no callback, so posting and syncing are skipped.
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate (OnPlayerAuthenticated);
		}
	}

	public override void SignOut(){
		((PlayGamesPlatform)Social.Active).SignOut();
		GameServices.GetDB().SetBool(SIGNED_IN, false, true);
		_isAuthenticated = false;
	}

	private void OnPlayerAuthenticated(bool isAuthenticated)
	{
		if(isAuthenticated)
		{
			var highScore = GameServices.GetHighScoreManager().GetHighScore();
			PostScore(highScore);
			SyncPlayerData();
			_isAuthenticated = true;
			FireAuthenticateEvent();
		}
		else
		{
			UnityEngine.Debug.Log("[GooglePlayServicesProvider] Could not authenticate with GooglePlay!");
		}
		GameServices.GetDB().SetBool(SIGNED_IN, _isAuthenticated, true);
	}

    public override void SyncPlayerData()
    {
        // The leaderboard is bound to the configured ID, and its loaded scores flow into
        // ProcessLeaderBoard.
        var lb = PlayGamesPlatform.Instance.CreateLeaderboard();
        lb.id = _leaderboardID;
        LoadScoresForLeaderBoard(lb);
    }
    #endregion
}
