/// <summary>
/// Events published through EventBridge in the game.
/// </summary>
public enum GameEvent
{
    SHARE_SCREEN,
    REWARDE_VIDEO_ANIMATION,
    UPDATE_STAR
}

/// <summary>
/// Events published through EventBridge in the level editor.
/// </summary>
public enum LevelEditorEvent
{
    PIECE_GENERATED
}
