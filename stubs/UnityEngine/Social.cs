// Stand-in for the Unity engine (UnityEngine.Social, UnityEngine.SocialPlatforms): Social routes to Social.Active, which
// the sign-in stand-in sets; the default platform is not signed in and answers every request with failure.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
    }

    public interface IAchievementDescription
    {
    }

    public interface IScore
    {
        long value { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore localUserScore { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        /// <summary>Setting null restores the default platform.</summary>
        public static ISocialPlatform Active
        {
            // In Unity the default platform depends on where the game runs. Here an unset or null
            // Active gives a platform that is never authenticated and calls back false on every
            // request.
            get { return active ?? (active = new NoPlatform()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

        sealed class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
            public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
            public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
            public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
            public void ShowLeaderboardUI() { }
        }
    }
}
