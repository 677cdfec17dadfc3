// Entitas code generator output for StartBoosterComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public StartBoosterComponent startBooster { get { return (StartBoosterComponent)GetComponent(CoreComponentIds.StartBooster); } }

        /// <summary>
        /// Throws if StartBooster is already there; the pool-level ReplaceStartBooster avoids that.
        /// </summary>
        public Entity AddStartBooster(int newIteration)
        {
            var component = CreateComponent<StartBoosterComponent>(CoreComponentIds.StartBooster);
            component.iteration = newIteration;
            return AddComponent(CoreComponentIds.StartBooster, component);
        }

        public Entity ReplaceStartBooster(int newIteration)
        {
            var component = CreateComponent<StartBoosterComponent>(CoreComponentIds.StartBooster);
            component.iteration = newIteration;
            ReplaceComponent(CoreComponentIds.StartBooster, component);
            return this;
        }
    }

    public partial class Pool
    {
        public Entity startBoosterEntity { get { return GetGroup(CoreMatcher.StartBooster).GetSingleEntity(); } }

        /// <summary>
        /// True once any entity carries StartBooster.
        /// </summary>
        public bool hasStartBooster { get { return startBoosterEntity != null; } }

        /// <summary>
        /// Upserts through the pool: with no entity, ReplaceStartBooster(3) creates one holding
        /// iteration 3; a later ReplaceStartBooster(4) overwrites that same entity rather than
        /// adding a second, which GetSingleEntity would reject.
        /// </summary>
        public Entity ReplaceStartBooster(int newIteration)
        {
            var entity = startBoosterEntity;
            if (entity == null)
            {
                // The new entity carries nothing but StartBooster.
                return CreateEntity().AddStartBooster(newIteration);
            }
            return entity.ReplaceStartBooster(newIteration);
        }
    }
}
