// Entitas code generator output for the Ui pool: component ids, matchers and the [Ui] attribute.
using Entitas;
using Entitas.CodeGenerator;

/// <summary>
/// Ids for the ui pool, which has its own index space starting again at 1, so the same numbers as
/// CoreComponentIds name different components.
/// </summary>
public static class UiComponentIds
{
    public const int DailyChallengeBonus = 1;
    public const int HighScore = 2;
    public const int Score = 3;
    public const int Star = 4;
    public const int TriggerLastCall = 5;

    /// <summary>
    /// Sizes Pools.ui: one past the highest ui id, TriggerLastCall at 5.
    /// </summary>
    public const int TotalComponents = 6;
}

public partial class UiMatcher
{
    static IMatcher _matcherDailyChallengeBonus;
    static IMatcher _matcherHighScore;
    static IMatcher _matcherScore;
    static IMatcher _matcherStar;
    static IMatcher _matcherTriggerLastCall;

    /// <summary>
    /// Each matcher is built on first read and cached, like CoreMatcher, and matches entities
    /// holding that one ui component.
    /// </summary>
    public static IMatcher DailyChallengeBonus { get { return _matcherDailyChallengeBonus ?? (_matcherDailyChallengeBonus = Matcher.AllOf(UiComponentIds.DailyChallengeBonus)); } }
    public static IMatcher HighScore { get { return _matcherHighScore ?? (_matcherHighScore = Matcher.AllOf(UiComponentIds.HighScore)); } }
    public static IMatcher Score { get { return _matcherScore ?? (_matcherScore = Matcher.AllOf(UiComponentIds.Score)); } }
    public static IMatcher Star { get { return _matcherStar ?? (_matcherStar = Matcher.AllOf(UiComponentIds.Star)); } }
    public static IMatcher TriggerLastCall { get { return _matcherTriggerLastCall ?? (_matcherTriggerLastCall = Matcher.AllOf(UiComponentIds.TriggerLastCall)); } }
}

public class UiAttribute : PoolAttribute
{
    /// <summary>
    /// Pool name Ui for components marked [Ui]; their ids and matchers go into UiComponentIds and
    /// UiMatcher.
    /// </summary>
    public UiAttribute() : base("Ui")
    {
    }
}
