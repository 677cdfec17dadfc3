using UnityEngine;

/// <summary>
/// Game-wide constants: data-store keys, analytics event names, level and camera geometry.
/// </summary>
public static class GameConfig
{
    public const string ANALYTICS__UI = "ui";
    public const string ANALYTICS__START = "start";
    public const string ANALYTICS__ENDGAME = "endgame";
    public const string ANALYTICS__ECONOMY = "economy";
    public const string ANALYTICS__HIGHSCORE = "highscore";
    public const string ANALYTICS__SKIN = "skin";
    public const string ANALYTICS__TUTORIAL_FUNNEL = "tutorial_funnel";

    public const string TUTORIAL_KEY = "tutorial_done";
    public const string STAR_KEY = "star";
    // Same key as HSProvider's, so both read one value.
    public const string HIGH_SCORE_KEY = "highscore";
    public const string TEMP_SCORE_KEY = "temp_score";
    public const string GAME_INDEX_KEY = "game_index";
    public const string CURRENT_SKIN_KEY = "current_skin";
    public const string SKIN_DATA_KEY = "skin_data";
    public const string SAVE_GAME_KEY = "save_game";
    public const string CHALLENGE_DATA_KEY = "challenge_data";
    public const string DAILY_CHALLENGE_KEY = "daily_challenge";
    public const string DAILY_CHALLENGE_DATA_KEY = "daily_challenge_data";

    // Number of Resources/EndlessLevels/level_N files; level 17 is the tutorial's.
    public const int MAX_LEVEL = 17;
    // Levels loaded at the start of a game.
    public const int INITIAL_LEVEL = 3;
    public const int HEAD_START_COST = 50;
    public const int REWARDED_BONUS = 25;
    // Head start: bands ITERATION_COUNT down to 0, each ITERATION_SIZE (one level) high.
    public const int ITERATION_COUNT = 5;
    public const float ITERATION_SIZE = 4f;
    public const float ExecutionTime = 1f;
    public const float PIECE_STROKE_VALUE = 0.1f;

    // Levels span y 0..LEVEL_HEIGHT; the target starts at START_POINT.
    public const float LEVEL_HEIGHT = 4f;
    public const float START_POINT = 5f;
    // Half height of the view (the camera's orthographicSize); rulers sit at x = -CAMERA_SIZE / 2.
    public const float CAMERA_SIZE = 8f;
    // The camera sits this far below the target.
    public const float CAMERA_TRACKING_POINT = 3f;
    // Half width of the view at CAMERA_SIZE on a 9:16 screen; beyond it the camera stops following.
    public const float CAMERA_FOLLOW_THRESHOLD = 4.5f;

    // Depth palette; pieces blend from one entry to the next every two levels.
    public static readonly Color[] Colors =
    {
        new Color(0.20f, 0.60f, 0.86f),
        new Color(0.18f, 0.75f, 0.55f),
        new Color(0.90f, 0.75f, 0.20f),
        new Color(0.90f, 0.49f, 0.13f),
        new Color(0.85f, 0.30f, 0.35f),
        new Color(0.55f, 0.35f, 0.75f),
    };
}
