// Entitas code generator output for the Core pool: component ids, matchers and the [Core] attribute.
using Entitas;
using Entitas.CodeGenerator;

/// <summary>
/// Each number is the slot of a component type in the core pool's per-entity arrays, so ids must be
/// unique and below TotalComponents.
/// </summary>
public static class CoreComponentIds
{
    public const int ChallengeCompleted = 1;
    public const int Challenge = 2;
    public const int ChallengeStarRuler = 3;
    public const int Clickable = 4;
    public const int Clicked = 5;
    public const int CollectStar = 6;
    public const int Color = 7;
    public const int Explosion = 8;
    public const int GameOver = 9;
    /// <summary>
    /// GameState is 10 in this pool; the pool-level gameState accessor relies on a single entity
    /// holding it.
    /// </summary>
    public const int GameState = 10;
    public const int Gravity = 11;
    /// <summary>
    /// Numbering skips 12 here, and nothing is given 0, so these values are not a dense count of
    /// the types listed.
    /// </summary>
    public const int Loseable = 13;
    public const int Prefab = 14;
    public const int Skin = 15;
    public const int StarRuler = 16;
    public const int StartBooster = 17;
    public const int StrokeColor = 18;
    public const int StrokeTransform = 19;
    public const int TargetCamera = 20;
    /// <summary>
    /// Target (21) and TargetCamera (20) are separate components; isTarget and targetCamera read
    /// different slots.
    /// </summary>
    public const int Target = 21;
    public const int Transform = 22;
    public const int Tutorial = 23;
    public const int TutorialPiece = 24;
    public const int View = 25;

    /// <summary>
    /// Sizes each core Pool (see Pools.core): one more than the highest id, View at 25, so every
    /// index from 0 to 25 is in range.
    /// </summary>
    public const int TotalComponents = 26;
}

public partial class CoreMatcher
{
    /// <summary>
    /// Backing fields for the lazily built matchers below; each stays null until its property is
    /// first read.
    /// </summary>
    static IMatcher _matcherChallenge;
    static IMatcher _matcherChallengeCompleted;
    static IMatcher _matcherChallengeStarRuler;
    static IMatcher _matcherClickable;
    static IMatcher _matcherClicked;
    static IMatcher _matcherCollectStar;
    static IMatcher _matcherColor;
    static IMatcher _matcherExplosion;
    static IMatcher _matcherGameOver;
    static IMatcher _matcherGameState;
    static IMatcher _matcherGravity;
    static IMatcher _matcherLoseable;
    static IMatcher _matcherPrefab;
    static IMatcher _matcherSkin;
    static IMatcher _matcherStarRuler;
    static IMatcher _matcherStartBooster;
    static IMatcher _matcherStrokeColor;
    static IMatcher _matcherStrokeTransform;
    static IMatcher _matcherTarget;
    static IMatcher _matcherTargetCamera;
    static IMatcher _matcherTransform;
    static IMatcher _matcherTutorial;
    static IMatcher _matcherTutorialPiece;
    static IMatcher _matcherView;

    /// <summary>
    /// The ?? pattern builds the matcher once on first read and returns the cached instance after
    /// that, so GetGroup calls keep receiving the same object.
    /// </summary>
    public static IMatcher Challenge { get { return _matcherChallenge ?? (_matcherChallenge = Matcher.AllOf(CoreComponentIds.Challenge)); } }
    public static IMatcher ChallengeCompleted { get { return _matcherChallengeCompleted ?? (_matcherChallengeCompleted = Matcher.AllOf(CoreComponentIds.ChallengeCompleted)); } }
    public static IMatcher ChallengeStarRuler { get { return _matcherChallengeStarRuler ?? (_matcherChallengeStarRuler = Matcher.AllOf(CoreComponentIds.ChallengeStarRuler)); } }
    public static IMatcher Clickable { get { return _matcherClickable ?? (_matcherClickable = Matcher.AllOf(CoreComponentIds.Clickable)); } }
    public static IMatcher Clicked { get { return _matcherClicked ?? (_matcherClicked = Matcher.AllOf(CoreComponentIds.Clicked)); } }
    public static IMatcher CollectStar { get { return _matcherCollectStar ?? (_matcherCollectStar = Matcher.AllOf(CoreComponentIds.CollectStar)); } }
    public static IMatcher Color { get { return _matcherColor ?? (_matcherColor = Matcher.AllOf(CoreComponentIds.Color)); } }
    public static IMatcher Explosion { get { return _matcherExplosion ?? (_matcherExplosion = Matcher.AllOf(CoreComponentIds.Explosion)); } }
    /// <summary>
    /// Used by Pool.gameOverEntity; AllOf with a single index matches every entity that has the
    /// GameOver component, whatever else it carries.
    /// </summary>
    public static IMatcher GameOver { get { return _matcherGameOver ?? (_matcherGameOver = Matcher.AllOf(CoreComponentIds.GameOver)); } }
    public static IMatcher GameState { get { return _matcherGameState ?? (_matcherGameState = Matcher.AllOf(CoreComponentIds.GameState)); } }
    /// <summary>
    /// Combined with View in RemoveFallenObjectSystem as AllOf(Gravity, View), which needs both
    /// components on an entity.
    /// </summary>
    public static IMatcher Gravity { get { return _matcherGravity ?? (_matcherGravity = Matcher.AllOf(CoreComponentIds.Gravity)); } }
    public static IMatcher Loseable { get { return _matcherLoseable ?? (_matcherLoseable = Matcher.AllOf(CoreComponentIds.Loseable)); } }
    public static IMatcher Prefab { get { return _matcherPrefab ?? (_matcherPrefab = Matcher.AllOf(CoreComponentIds.Prefab)); } }
    public static IMatcher Skin { get { return _matcherSkin ?? (_matcherSkin = Matcher.AllOf(CoreComponentIds.Skin)); } }
    public static IMatcher StarRuler { get { return _matcherStarRuler ?? (_matcherStarRuler = Matcher.AllOf(CoreComponentIds.StarRuler)); } }
    /// <summary>
    /// Group for the pool-level StartBooster helpers, which expect at most one matching entity.
    /// </summary>
    public static IMatcher StartBooster { get { return _matcherStartBooster ?? (_matcherStartBooster = Matcher.AllOf(CoreComponentIds.StartBooster)); } }
    public static IMatcher StrokeColor { get { return _matcherStrokeColor ?? (_matcherStrokeColor = Matcher.AllOf(CoreComponentIds.StrokeColor)); } }
    public static IMatcher StrokeTransform { get { return _matcherStrokeTransform ?? (_matcherStrokeTransform = Matcher.AllOf(CoreComponentIds.StrokeTransform)); } }
    public static IMatcher Target { get { return _matcherTarget ?? (_matcherTarget = Matcher.AllOf(CoreComponentIds.Target)); } }
    /// <summary>
    /// Matched by Pool.targetCameraEntity; a second entity with TargetCamera makes GetSingleEntity
    /// throw.
    /// </summary>
    public static IMatcher TargetCamera { get { return _matcherTargetCamera ?? (_matcherTargetCamera = Matcher.AllOf(CoreComponentIds.TargetCamera)); } }
    public static IMatcher Transform { get { return _matcherTransform ?? (_matcherTransform = Matcher.AllOf(CoreComponentIds.Transform)); } }
    public static IMatcher Tutorial { get { return _matcherTutorial ?? (_matcherTutorial = Matcher.AllOf(CoreComponentIds.Tutorial)); } }
    public static IMatcher TutorialPiece { get { return _matcherTutorialPiece ?? (_matcherTutorialPiece = Matcher.AllOf(CoreComponentIds.TutorialPiece)); } }
    public static IMatcher View { get { return _matcherView ?? (_matcherView = Matcher.AllOf(CoreComponentIds.View)); } }
}

/// <summary>
/// Marks component classes for the core pool; StrokeColorComponent carries [Core], which puts it
/// under CoreComponentIds.StrokeColor with the accessors on Entity.
/// </summary>
public class CoreAttribute : PoolAttribute
{
    /// <summary>
    /// The pool name Core passed to PoolAttribute matches the CoreComponentIds and CoreMatcher
    /// prefixes.
    /// </summary>
    public CoreAttribute() : base("Core")
    {
    }
}
