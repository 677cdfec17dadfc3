// Stand-in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform as Social.Active): sign-in is refused
// unless a test sets StandInAllowSignIn; reported scores (best kept) and achievement progress are kept and read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool StandInAllowSignIn;
        public static readonly Dictionary<string, long> StandInScores = new Dictionary<string, long>();
        public static readonly Dictionary<string, double> StandInAchievements = new Dictionary<string, double>();
        public static readonly List<string> StandInOpened = new List<string>();
        static PlayGamesPlatform instance;
        readonly LocalUser user = new LocalUser();
        string defaultLeaderboard;

        static PlayGamesPlatform()
        {
            StandIn.Resetting += () =>
            {
                StandInAllowSignIn = false;
                StandInScores.Clear();
                StandInAchievements.Clear();
                StandInOpened.Clear();
                instance = null;
            };
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void SetDefaultLeaderboardForUI(string lbid)
        {
            defaultLeaderboard = lbid;
        }

        public void SignOut()
        {
            user.authenticated = false;
        }

        public void ShowAchievementsUI()
        {
            Open("achievements");
        }

        public void ShowLeaderboardUI()
        {
            Open("leaderboard " + defaultLeaderboard);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated && (!StandInScores.TryGetValue(board, out long best) || score > best))
            {
                StandInScores[board] = score;
            }
            callback?.Invoke(user.authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated && (!StandInAchievements.TryGetValue(achievementID, out double had) || progress > had))
            {
                StandInAchievements[achievementID] = progress;
            }
            callback?.Invoke(user.authenticated);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(StandInAchievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            // Always passes an empty array, whether or not the user is signed in, while the plugin
            // loads the game's achievement descriptions from the Play Games service.
            callback(new IAchievementDescription[0]);
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard { user = user };
        }

        /// <summary>
        /// Only logs and records the name in StandInOpened, and no screen is shown. The plugin
        /// opens the Play Games UI.
        /// </summary>
        void Open(string ui)
        {
            Debug.Log("[PlayGamesPlatform] Opened " + ui);
            StandInOpened.Add(ui);
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = StandInAllowSignIn;
                callback(authenticated);
            }
        }

        class Score : IScore
        {
            public long value { get; set; }
            public int rank { get; set; }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
        }

        class Leaderboard : ILeaderboard
        {
            internal LocalUser user;
            public string id { get; set; }
            public IScore localUserScore { get; private set; }
            public IScore[] scores { get; private set; }

            public void LoadScores(Action<bool> callback)
            {
                if (!user.authenticated)
                {
                    callback(false);
                    return;
                }
                bool has = StandInScores.TryGetValue(id ?? string.Empty, out long best);
                // The rank is 1 whenever a score is kept and 0 otherwise, and scores holds at most
                // this user's entry, while the plugin fills both from the service.
                localUserScore = new Score { value = best, rank = has ? 1 : 0 };
                scores = has ? new[] { localUserScore } : new IScore[0];
                callback(true);
            }
        }
    }
}
