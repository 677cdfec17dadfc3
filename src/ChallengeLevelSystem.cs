/*
 * Builds a challenge's levels from its pattern list. Initialize creates the target, loads the
 * first three patterns, places the ground below the last pattern and creates the camera. Execute
 * loads the next pattern whenever a camera-target change puts the descent past the loaded
 * threshold, and it stops once every pattern is loaded.
 */
using Entitas;
using System.Xml.Serialization;
using UnityEngine;

public class ChallengeLevelSystem : IInitializeSystem, ISetPool, IReactiveSystem {
    int numberOfLoadedLevels;
    private Pool pool;
    public TriggerOnEvent trigger { get { return CoreMatcher.TargetCamera.OnEntityAdded(); } }

    ChallengeData challengeData;

    public void Initialize () {
        challengeData = Pools.core.challenge.data;
        Debug.Log("Level ->" + challengeData.id + " Size ->" + challengeData.challengePatternData.Count);
        ObjectCreator.CreateTarget(new CustomVector3(0.0f, 5.0f, 0.0f), CustomVector3.One, CustomVector3.Zero);

        // Requires at least three pattern entries.
        for (int i = 0; i < 3; ++i) {
            ChallengePatternData cpd = challengeData.challengePatternData[i];
            CreateLevel(cpd.challenge, cpd.challengePattern);
        }

        // The ground sits one level height per pattern below zero; 5 patterns give y = -5 ×
        // LEVEL_HEIGHT.
        ObjectCreator.CreateGround(new CustomVector3(0f, -challengeData.challengePatternData.Count * GameConfig.LEVEL_HEIGHT, 0f));
        ObjectCreator.CreateCamera(Pools.core.targetEntity.transform.position);
    }

    public void SetPool (Pool pool) {
        this.pool = pool;
    }

    public void Execute (System.Collections.Generic.List<Entity> entities) {
        foreach (Entity e in entities) {
            float distance = GameConfig.START_POINT - Pools.core.targetCamera.position.y;
            // A new level loads when the levels descended exceed the loaded count minus
            // INITIAL_LEVEL. For example, with INITIAL_LEVEL 3 and 4 loaded, it loads after more
            // than one level height. At most one level loads per triggering entity.
            if (distance / GameConfig.LEVEL_HEIGHT > numberOfLoadedLevels - GameConfig.INITIAL_LEVEL && numberOfLoadedLevels != 0 && numberOfLoadedLevels < challengeData.challengePatternData.Count) {
                ChallengePatternData cpd = challengeData.challengePatternData[numberOfLoadedLevels];
                CreateLevel(cpd.challenge, cpd.challengePattern);
            }
        }
    }

    /// <summary>
    /// The current count is the new level's index; the count is then incremented and mirrored into
    /// game state for saving.
    /// </summary>
    private void CreateLevel (int levelID, int levelType) {
        LevelData levelData = LevelManager.LoadEndlessLevel(levelID);
        for (int j = 0; j < levelData.pieces.Count; j++) {
            ObjectCreator.CreatePiece(levelData.pieces[j], levelType, numberOfLoadedLevels);
        }

        numberOfLoadedLevels++;
        pool.gameStateEntity.gameState.data.numberOfLoadedLevels = numberOfLoadedLevels;
    }
}
