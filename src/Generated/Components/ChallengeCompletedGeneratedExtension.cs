// Entitas code generator output for ChallengeCompleted, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// The flag holds no data, so one shared instance serves every entity that has it.
        /// </summary>
        static readonly ChallengeCompleted challengeCompletedComponent = new ChallengeCompleted();

        public bool isChallengeCompleted
        {
            get { return HasComponent(CoreComponentIds.ChallengeCompleted); }
            set
            {
                // Comparing first makes a repeated set a no-op; the component is added or removed
                // only on a real change.
                if (value != isChallengeCompleted)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.ChallengeCompleted, challengeCompletedComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.ChallengeCompleted);
                    }
                }
            }
        }
    }

    public partial class Pool
    {
        /// <summary>
        /// GetSingleEntity answers null when no entity has the flag, and Entitas treats more than
        /// one as an error.
        /// </summary>
        public Entity challengeCompletedEntity { get { return GetGroup(CoreMatcher.ChallengeCompleted).GetSingleEntity(); } }

        public bool isChallengeCompleted
        {
            get { return challengeCompletedEntity != null; }
            set
            {
                // At pool level the flag is a singleton. Setting it true creates a new entity only
                // when none exists, and setting it false destroys that entity along with any other
                // components it holds.
                var entity = challengeCompletedEntity;
                if (value != (entity != null))
                {
                    if (value)
                    {
                        CreateEntity().isChallengeCompleted = true;
                    }
                    else
                    {
                        DestroyEntity(entity);
                    }
                }
            }
        }
    }
}
