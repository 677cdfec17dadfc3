/// <summary>
/// Kinds of achievement progress the game reports.
/// </summary>
public enum AchievementType
{
    SCORE,
    STAR,
    DAILY_CHALLENGE
}
