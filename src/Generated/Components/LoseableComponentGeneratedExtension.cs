// Entitas code generator output for LoseableComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// A single shared instance for every loseable entity.
        /// </summary>
        static readonly LoseableComponent loseableComponent = new LoseableComponent();

        public bool isLoseable
        {
            get { return HasComponent(CoreComponentIds.Loseable); }
            set
            {
                // Comparing first keeps a repeated true or false from reaching Entitas, which
                // throws on a duplicate add or a missing remove.
                if (value != isLoseable)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.Loseable, loseableComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.Loseable);
                    }
                }
            }
        }

        public Entity IsLoseable(bool value)
        {
            isLoseable = value;
            return this;
        }
    }

    public partial class Pool
    {
        /// <summary>
        /// Null when no entity is loseable; GetSingleEntity throws if two are, so only one may
        /// carry the flag at a time.
        /// </summary>
        public Entity loseableEntity { get { return GetGroup(CoreMatcher.Loseable).GetSingleEntity(); } }
    }
}
