// Entitas code generator output for ChallengeComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public ChallengeComponent challenge { get { return (ChallengeComponent)GetComponent(CoreComponentIds.Challenge); } }

        /// <summary>
        /// CreateComponent may return a reused instance, so both fields are set before it is
        /// attached.
        /// </summary>
        public Entity AddChallenge(ChallengeData newData, bool newIsDaily)
        {
            var component = CreateComponent<ChallengeComponent>(CoreComponentIds.Challenge);
            component.data = newData;
            component.isDaily = newIsDaily;
            return AddComponent(CoreComponentIds.Challenge, component);
        }
    }

    public partial class Pool
    {
        public Entity challengeEntity { get { return GetGroup(CoreMatcher.Challenge).GetSingleEntity(); } }

        /// <summary>
        /// This reads through challengeEntity, so it throws NullReferenceException when
        /// hasChallenge is false; check hasChallenge first.
        /// </summary>
        public ChallengeComponent challenge { get { return challengeEntity.challenge; } }

        public bool hasChallenge { get { return challengeEntity != null; } }
    }
}
