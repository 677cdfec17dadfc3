/*
 * Sets up and extends the endless level stack. Initialize either builds a fresh start or rebuilds
 * the pieces from the save, then creates the camera. Execute appends a random level whenever a
 * camera-target change shows the descent past the loaded threshold. There is no upper limit on how
 * many levels load.
 */
using Entitas;
using System.Xml.Serialization;
using UnityEngine;

public class EndlessLevelSystem : IInitializeSystem, ISetPool, IReactiveSystem {
    int numberOfLoadedLevels;
    private Pool pool;
    public TriggerOnEvent trigger { get { return CoreMatcher.TargetCamera.OnEntityAdded(); } }

    public void Initialize () {
        // A nonzero count means SaveGameController restored a saved game state, so the level is
        // rebuilt from the save.
        numberOfLoadedLevels = pool.gameStateEntity.gameState.data.numberOfLoadedLevels;

        if (numberOfLoadedLevels == 0) {
            ObjectCreator.CreateTarget(new CustomVector3(0.0f, 5.0f, 0.0f), CustomVector3.One, CustomVector3.Zero);

            for (int i = 0; i < GameConfig.INITIAL_LEVEL; ++i) {
                if (i == 0 && Pools.core.hasTutorial) {
                    // With a tutorial, the first level is fixed to level 17, type 1.
                    CreateLevel(17, 1);
                }
                else {
                    // The integer Random.Range excludes its maximum, so the level is 1 to
                    // MAX_LEVEL and the type is 0 or 1.
                    CreateLevel(Random.Range(1, GameConfig.MAX_LEVEL + 1), Random.Range(0, 2));
                }
            }
        }
        else {
            GameSaveData gameData = GameServices.GetSaveGameManager().LoadGame();

            for (int i = 0; i < gameData.piecesData.Count; ++i) {
                // Any entry whose type is not PIECE is rebuilt as the target.
                if (gameData.piecesData[i].pieceType.Equals(PieceType.PIECE)) {
                    ObjectCreator.CreatePieceFromSaved(gameData.piecesData[i]); // Create Pieces from Saved levels
                }
                else {
                    ObjectCreator.CreateTargetFromSaved(gameData.piecesData[i]); // Create Target from Saved levels
                }
            }
        }
        ObjectCreator.CreateCamera(Pools.core.targetEntity.transform.position);
    }

    public void SetPool (Pool pool) {
        this.pool = pool;
    }

    public void Execute (System.Collections.Generic.List<Entity> entities) {
        foreach (Entity e in entities) {
            float distance = GameConfig.START_POINT - Pools.core.targetCamera.position.y;
            // Same threshold as the challenge version: loads when the levels descended exceed the
            // loaded count minus INITIAL_LEVEL.
            if (distance / GameConfig.LEVEL_HEIGHT > numberOfLoadedLevels - GameConfig.INITIAL_LEVEL && numberOfLoadedLevels != 0) {
                CreateLevel(Random.Range(1, GameConfig.MAX_LEVEL + 1), Random.Range(0, 2));
            }
        }
    }

    private void CreateLevel (int levelID, int levelType) {
        LevelData levelData = LevelManager.LoadEndlessLevel(levelID);
        for (int j = 0; j < levelData.pieces.Count; j++) {
            ObjectCreator.CreatePiece(levelData.pieces[j], levelType, numberOfLoadedLevels);
        }

        numberOfLoadedLevels++;
        pool.gameStateEntity.gameState.data.numberOfLoadedLevels = numberOfLoadedLevels;
    }
}
