/*
 * Builds analytics events as string-to-string parameter maps from the current game state in Pools
 * and sends them through the analytics service. Endless and challenge runs share the same start
 * and end-game event names and are told apart by game_t: "en" for endless, "ch" for a challenge
 * and "dch" for a daily challenge. Endless game over also updates the score and star achievements,
 * may send a high score event, and ends with an economy event for stars earned. Challenge game
 * over ends with its own economy event.
 */
using UnityEngine;
using Entitas;
using System.Collections.Generic;
using BrataRen.Framework.Services;

public class EventManager : IProvider
{
    public void SendEndlessStart(bool isNewGame)
    {
        GameStateData data = Pools.core.gameState.data;

        Dictionary<string, string> taskParams = new Dictionary<string, string>();
        // Each key is added once. Dictionary.Add throws on a repeated key, so a second Add of the
        // same parameter would throw.
        taskParams.Add("game_index", data.gameIndex.ToString());

        if (isNewGame)
        {
            taskParams.Add("type", "newg");
        }
        else
        {
            taskParams.Add("type", "midg");
        }

        taskParams.Add("game_t", "en");
        // The skin id falls back to 0 when nothing is stored, and concatenating an empty string
        // turns it into text.
        taskParams.Add("skin_id", GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY, 0) + "");
        // Endless runs have no level number, so level is always sent as "0".
        taskParams.Add("level", "0");
        taskParams.Add("star_currency", Pools.ui.star.value.ToString());

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__START, taskParams);
    }

    public void SendChallengeStart()
    {
        GameStateData data = Pools.core.gameState.data;

        Dictionary<string, string> taskParams = new Dictionary<string, string>();
        taskParams.Add("game_index", data.gameIndex.ToString());
        // Challenge starts always report a new game, unlike endless starts, which may resume
        // mid-game.
        taskParams.Add("type", "newg");
        if (Pools.core.challenge.isDaily)
        {
            taskParams.Add("game_t", "dch");
        }
        else
        {
            taskParams.Add("game_t", "ch");
        }
        taskParams.Add("skin_id", GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY, 0) + "");
        // For challenges, level carries the challenge id, for example "7" for challenge 7.
        taskParams.Add("level", Pools.core.challenge.data.id.ToString());
        taskParams.Add("star_currency", Pools.ui.star.value.ToString());

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__START, taskParams);
    }

    public void SendEndlessGameOver()
    {
        GameStateData data = Pools.core.gameState.data;

        Dictionary<string, string> taskParams = new Dictionary<string, string>();
        taskParams.Add("score", data.score.ToString());
        taskParams.Add("b_destroy", data.blocksDestroyed.ToString());
        taskParams.Add("b_on_last", data.blocksDestroyedBeforeLastCall.ToString());
        taskParams.Add("b_destroy_last", data.blocksDestroyedAfterLastCall.ToString());
        taskParams.Add("duration", data.duration.ToString());
        taskParams.Add("game_index", data.gameIndex.ToString());
        taskParams.Add("game_t", "en");
        taskParams.Add("star_earn", data.starEarn.ToString());
        taskParams.Add("level", "0");
        taskParams.Add("star_count", "0");
        taskParams.Add("star_spent", data.starSpent.ToString());
        taskParams.Add("headstart_booster", data.headStart);

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__ENDGAME, taskParams);

        GameServices.GetAchievementService().SetProgress(AchievementType.SCORE, data.score);
        GameServices.GetAchievementService().SetProgress(AchievementType.STAR, data.starEarn);

        // A triggered high score goes to SendHighScore, which checks the flag again and also
        // records the score with the high score manager.
        if (data.highscoreTriggered)
        {
            SendHighScore();
        }

        SendEconomy("earn", data.starEarn, "ends");
    }

    public void SendChallengeOver()
    {
        // Star count is read from the save of the run's kind, daily or regular.
        ChallengeSaveData savedChallengeData = Pools.core.challenge.isDaily ? GameServices.GetDailyChallengeManager().GetDailySavedChallengeData() : GameServices.GetChallengeManager().GetSavedChallengeData();
        GameStateData data = Pools.core.gameState.data;

        Dictionary<string, string> taskParams = new Dictionary<string, string>();
        // Challenge runs send a score of "0", the total blocks destroyed as b_on_last and "0" for
        // b_destroy_last, in place of the endless split around the last call.
        taskParams.Add("score", "0");
        taskParams.Add("b_destroy", data.blocksDestroyed.ToString());
        taskParams.Add("b_on_last", data.blocksDestroyed.ToString());
        taskParams.Add("b_destroy_last", "0");
        taskParams.Add("duration", data.duration.ToString());
        taskParams.Add("game_index", data.gameIndex.ToString());
        if (Pools.core.challenge.isDaily)   //Daily challenges
        {
            taskParams.Add("game_t", "dch");
        }
        else
        {
            taskParams.Add("game_t", "ch");     //General challenges
        }
        taskParams.Add("star_earn", data.starEarn.ToString());
        taskParams.Add("level", Pools.core.challenge.data.id.ToString());
        // star_count is the stored best count for this challenge id, read from the key challenge7
        // for challenge 7. The key must exist in the chosen save or the indexer throws.
        taskParams.Add("star_count", savedChallengeData.data["challenge" + Pools.core.challenge.data.id].ToString());
        taskParams.Add("star_spent", data.starSpent.ToString());
        taskParams.Add("headstart_booster", data.headStart);

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__ENDGAME, taskParams);

        SendEconomy("earn", data.starEarn, "chal");
    }

    /// <summary>
    /// Sends one economy event. e_type is the direction, such as "earn"; amount is the star count;
    /// type is where it happened, "ends" for endless or "chal" for challenges.
    /// </summary>
    public void SendEconomy(string type, int value, string where)
    {
        GameStateData data = Pools.core.gameState.data;

        Debug.Log("Economy Event");
        Dictionary<string, string> taskParams = new Dictionary<string, string>();
        taskParams.Add("e_type", type);
        taskParams.Add("amount", value.ToString());
        taskParams.Add("type", where);

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__ECONOMY, taskParams);
    }

    public void SendHighScore()
    {
        GameStateData data = Pools.core.gameState.data;

        // Because of this flag check, a direct call sends nothing unless the current game set a
        // high score.
        if (data.highscoreTriggered)
        {
            Debug.Log("Highscore Event");
            Dictionary<string, string> taskParams = new Dictionary<string, string>();
            taskParams.Add("score", data.score.ToString());

            GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__HIGHSCORE, taskParams);
            GameServices.GetHighScoreManager().NewScore(data.score);
        }
    }

    /// <summary>
    /// Sends a UI event whose type parameter is the given string.
    /// </summary>
    public void SendUI(string str)
    {
        Debug.Log("UI Event");
        Dictionary<string, string> taskParams = new Dictionary<string, string>();
        taskParams.Add("type", str);

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, taskParams);
    }

    #region Life Circle
    public void Awake()
    {
    }

    public void Destroy()
    {
    }

    public void Start()
    {
    }
    #endregion
}
