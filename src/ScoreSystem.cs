/*
 * Loads the saved high and running scores into two UI entities, then raises and saves the high
 * score whenever a score change exceeds it.
 */
using UnityEngine;
using Entitas;
using System.Collections.Generic;

public class ScoreSystem : IInitializeSystem, IReactiveSystem, IReactiveExecuteSystem
{
    public void Initialize()
    {
        // Missing keys default to 0.
        Pools.ui.CreateEntity().AddHighScore(GameServices.GetDB().GetInt(GameConfig.HIGH_SCORE_KEY, 0));
        Pools.ui.CreateEntity().AddScore(GameServices.GetDB().GetInt(GameConfig.TEMP_SCORE_KEY, 0));
    }

    public TriggerOnEvent trigger
    {
        get
        {
            return UiMatcher.Score.OnEntityAdded();
        }
    }

    public void Execute(List<Entity> entities)
    {
        foreach (var e in entities)
        {
            var highScore = Pools.ui.highScoreEntity;
            // Strictly greater, so matching the high score writes nothing.
            if (e.score.value > highScore.highScore.value)
            {
                highScore.ReplaceHighScore(e.score.value);
                GameServices.GetDB().SetInt(GameConfig.HIGH_SCORE_KEY, highScore.highScore.value, true);
            }
        }
    }
}
