// Entitas code generator output for ChallengeStarRulerComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// In Entitas, GetComponent throws when the entity lacks the component, so check for it
        /// before reading.
        /// </summary>
        public ChallengeStarRulerComponent challengeStarRuler { get { return (ChallengeStarRulerComponent)GetComponent(CoreComponentIds.ChallengeStarRuler); } }

        /// <summary>
        /// Fills every field of a possibly reused component before attaching it, so no value from
        /// an earlier use remains.
        /// </summary>
        public Entity AddChallengeStarRuler(int newDepth, bool newIsEnabled, int newCount)
        {
            var component = CreateComponent<ChallengeStarRulerComponent>(CoreComponentIds.ChallengeStarRuler);
            component.depth = newDepth;
            component.isEnabled = newIsEnabled;
            component.count = newCount;
            return AddComponent(CoreComponentIds.ChallengeStarRuler, component);
        }
    }
}
