/*
 * Contracts for the platform game service (sign-in with an authenticate event, leaderboard and
 * achievement screens, score posting, loading reported achievements) and for enum-keyed
 * achievement progress, plus an event-argument type built from rank, total scores and a success
 * flag.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace BrataRen.Framework.Services.GameService
{
    /// <summary>
    /// Sign-in, leaderboard and achievements of the platform's game service.
    /// </summary>
    public interface IGameService
    {
        bool isAuthenticated { get; }
        event EventHandler OnAuthenticate;
        void Authenticate();
        void ShowLeaderboard();
        void ShowAchievements();
        void PostScore(long score);
        void LoadReportedAchievements(Action<IAchievement[]> callback);
    }

    public interface IAchievementService
    {
        void AddProgress(Enum type, int value);
        void SetProgress(Enum type, int value);
    }

    public class RankContainer : EventArgs
    {
        public RankContainer(int rank, int totalScores, bool succeeded)
        {
        }
    }
}
