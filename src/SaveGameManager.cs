/*
 * Keeps the current saved game in a cached field and in the database as JSON under SAVE_GAME_KEY.
 * Init loads it into the cache. SaveGame replaces the cache and writes, with an optional flush.
 * LoadGame reloads the cache from the database, or sets it to null when nothing is saved.
 * DeleteSavedGame clears the cache, the save key and the temp score key.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Six.Util;

public class SaveGameManager : BrataRen.Framework.Services.IProvider {
  GameSaveData savedData;

  public void Init () {
    savedData = this.LoadGame();
  }

  /// <summary>
  /// Returns the cache without reading the database; it is null before Init or when no save exists.
  /// </summary>
  public GameSaveData GetSaveGame () {
    return savedData;
  }

  public bool HasSavedGame() {
    return GameServices.GetDB().HasKey(GameConfig.SAVE_GAME_KEY);
  }
  
  public void SaveGame (GameSaveData data, bool flush = false) {
    savedData = data;
    var serializedData = Json.Serialize(data);
    GameServices.GetDB().SetString(GameConfig.SAVE_GAME_KEY, serializedData, flush);
    CustomLog.C_Debug.Log("SaveGame Data: " + GameServices.GetDB ().HasKey (GameConfig.SAVE_GAME_KEY).ToString ());
  }

  public GameSaveData LoadGame() {
    if (GameServices.GetDB().HasKey(GameConfig.SAVE_GAME_KEY)) {
      var serializedData = GameServices.GetDB().GetString(GameConfig.SAVE_GAME_KEY);
      savedData = Json.Deserialize<GameSaveData>(serializedData);
    } else {
      savedData = null;
    }
    return savedData;
  }

  /// <summary>
  /// The temporary score key is removed together with the save, so no score is left from the
  /// deleted game.
  /// </summary>
  public void DeleteSavedGame() {
    savedData = null;
    GameServices.GetDB().Remove(GameConfig.TEMP_SCORE_KEY);
    GameServices.GetDB().Remove(GameConfig.SAVE_GAME_KEY);
  }

  public void Awake () {}
  public void Start () {}
  public void Destroy () {}
}

[System.Serializable]
public class GameSaveData {
  public GameStateData gameState;
  public List<PieceData> piecesData;
}

public class GameStateData {
  public int score;
  public int gameIndex;
  public int duration;
  public int distance;
  public int blocksDestroyed;
  public int blocksDestroyedBeforeLastCall;
  public int blocksDestroyedAfterLastCall;
  public int starEarn;
  public int starCount;
  public int starSpent;
  /// <summary>
  /// Defaults to the string "none" rather than null.
  /// </summary>
  public string headStart = "none";
  public int level;
  public int numberOfLoadedLevels;
  public bool highscoreTriggered;
  public bool lastCallTriggered;
}
