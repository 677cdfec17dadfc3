/// <summary>
/// Sound effects the game plays through the audio service.
/// </summary>
public enum Effect
{
    UI_TAP,
    PLAY,
    STAR_GAINED,
    END,
    LEVEL_COMPLETED,
    NEW_HIGHSCORE,
    REWARDED_BUTTON,
    SKIN_PURCHASED,
    REMOVE_BLOCK
}
