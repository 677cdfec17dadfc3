/*
 * Creates the game-state entity in Awake and fills it for the current mode. Endless mode resumes
 * saved state or starts new counters. Challenge mode always starts fresh, taking starCount from
 * saved challenge progress. Both fresh paths increment a persistent game index. On pause or quit,
 * SaveGame stores endless progress unless last call has fired, and deletes the save when the
 * target has drifted too far sideways. GetGameData snapshots the child pieces' transforms.
 */
using System.Collections.Generic;
using Entitas;
using UnityEngine;

public class SaveGameController : MonoBehaviour {
    int gameIndex;

    void Awake () {
        GameSaveData gameData = GameServices.GetSaveGameManager().LoadGame();

        GameStateData gameSaveData = new GameStateData();
        // The entity starts with an empty record that is replaced at the end with the final data.
        Entity gameStateEntity = Pools.core.CreateEntity().AddGameState(gameSaveData);
        GameStateData gameState = gameStateEntity.gameState.data;

        bool tutorial = GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY, defaultValue: false);

        if (GetComponent<EndlessGameController>() != null) {
            if (!tutorial) {
                Pools.core.CreateEntity().AddTutorial(0);
            }

            // A game starts fresh when there is no save or the tutorial is unfinished, so a save
            // is not resumed until the tutorial flag is set.
            if (gameData == null || !tutorial) {
                gameIndex = GameServices.GetDB().GetInt(GameConfig.GAME_INDEX_KEY, 0);
                // The persisted index goes up by one for each fresh game, e.g. from 4 to 5.
                gameIndex++;
                GameServices.GetDB().SetInt(GameConfig.GAME_INDEX_KEY, gameIndex);

                Pools.ui.scoreEntity.ReplaceScore(0);
                gameState.score = 0;
                gameState.gameIndex = gameIndex;
                gameState.duration = 0;
                gameState.distance = 0;
                gameState.blocksDestroyed = 0;
                gameState.blocksDestroyedAfterLastCall = 0;
                gameState.blocksDestroyedBeforeLastCall = 0;
                gameState.starEarn = 0;
                gameState.starCount = 0;
                gameState.level = 0;
                gameState.numberOfLoadedLevels = 0;
                gameState.highscoreTriggered = false;
                gameState.lastCallTriggered = false;
                gameState.starSpent = 0;
                gameState.headStart = "none";
            }
            else {
                // The local variable now points at the saved record, which is installed at the end
                // of Awake.
                gameState = gameData.gameState;
                Pools.ui.scoreEntity.ReplaceScore(gameState.score);
            }
        }
        else if (GetComponent<ChallengeGameController>() != null) {
            ChallengeSaveData challengeSaveData;
            if (Pools.core.challenge.isDaily) {
                challengeSaveData = GameServices.GetDailyChallengeManager().GetDailySavedChallengeData();
            }
            else {
                challengeSaveData = GameServices.GetChallengeManager().GetSavedChallengeData();
            }

            gameIndex = GameServices.GetDB().GetInt(GameConfig.GAME_INDEX_KEY, 0);
            gameIndex++;
            GameServices.GetDB().SetInt(GameConfig.GAME_INDEX_KEY, gameIndex);

            gameState.score = 0;
            gameState.gameIndex = gameIndex;
            gameState.duration = 0;
            gameState.distance = 0;
            gameState.blocksDestroyed = 0;
            gameState.blocksDestroyedAfterLastCall = 0;
            gameState.blocksDestroyedBeforeLastCall = 0;
            gameState.starEarn = 0;
            // The progress key is "challenge" followed by the id, e.g. id 7 gives "challenge7".
            gameState.starCount = challengeSaveData.data["challenge" + Pools.core.challenge.data.id];
            gameState.level = Pools.core.challenge.data.id;
            gameState.numberOfLoadedLevels = 0;
            gameState.highscoreTriggered = false;
            gameState.lastCallTriggered = false;
            gameState.starSpent = 0;
            gameState.headStart = "none";
        }

        gameStateEntity.ReplaceGameState(gameState);
    }

    void OnApplicationPause (bool isPaused) {
        if (isPaused) {
            SaveGame();
        }
    }

    void OnApplicationQuit () {
        SaveGame();
    }

    public void SaveGame () {
        if (GetComponent<EndlessGameController>() != null) {
            // The temporary score is written even after last call; only the full save depends on
            // the flag.
            GameServices.GetDB().SetInt(GameConfig.TEMP_SCORE_KEY, Pools.core.gameState.data.score);
            if (!Pools.core.gameStateEntity.gameState.data.lastCallTriggered) {
                // The game is saved only while the target's horizontal offset is below
                // CAMERA_FOLLOW_THRESHOLD; otherwise the save is deleted and game over is
                // reported.
                if (System.Math.Abs(Pools.core.targetEntity.view.transform.position.x) < GameConfig.CAMERA_FOLLOW_THRESHOLD) {
                    GameServices.GetSaveGameManager().SaveGame(GetGameData(), flush: true);
                }
                else {
                    GameServices.GetSaveGameManager().DeleteSavedGame();
                    GameServices.GetEventManager().SendEndlessGameOver();
                }
            }
        }
    }

    /// <summary>
    /// Records id, type, local position, scale and rotation for each child with a Piece, plus color
    /// for PIECE entries. It returns null when no OBJECTIVE piece is among the children.
    /// </summary>
    GameSaveData GetGameData () {
        int numberPieces = 0;
        GameSaveData gameSaveData = new GameSaveData();
        gameSaveData.gameState = Pools.core.gameStateEntity.gameState.data;

        List<PieceData> data = new List<PieceData>();

        foreach (Transform child in transform) {
            Piece piece = child.GetComponent<Piece>();

            if (piece != null) {
                PieceData pieceData = new PieceData();

                pieceData.pieceID = piece.PieceId;
                pieceData.pieceType = piece.PieceType;
                pieceData.position = new CustomVector3(piece.transform.localPosition);
                pieceData.scale = new CustomVector3(piece.transform.localScale);
                pieceData.eulerAngles = new CustomVector3(piece.transform.localEulerAngles);

                if (pieceData.pieceType.Equals(PieceType.PIECE)) {
                    pieceData.color = new CustomVector3(piece.GetComponent<SpriteRenderer>().color);
                }

                data.Add(pieceData);

                if (pieceData.pieceType.Equals(PieceType.OBJECTIVE)) {
                    numberPieces++;
                }
            }
        }

        if (numberPieces == 0) {
            return null;
        }
        gameSaveData.piecesData = data;

        return gameSaveData;
    }
}
