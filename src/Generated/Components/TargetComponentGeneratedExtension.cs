// Entitas code generator output for TargetComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// One shared instance for all target entities.
        /// </summary>
        static readonly TargetComponent targetComponent = new TargetComponent();

        public bool isTarget
        {
            get { return HasComponent(CoreComponentIds.Target); }
            set
            {
                // Avoids the Entitas exceptions on adding an existing component or removing a
                // missing one.
                if (value != isTarget)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.Target, targetComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.Target);
                    }
                }
            }
        }

        /// <summary>
        /// Chainable variant of the setter.
        /// </summary>
        public Entity IsTarget(bool value)
        {
            isTarget = value;
            return this;
        }
    }

    public partial class Pool
    {
        /// <summary>
        /// Returns the lone target entity; a second entity flagged isTarget makes this throw, and
        /// none gives null.
        /// </summary>
        public Entity targetEntity { get { return GetGroup(CoreMatcher.Target).GetSingleEntity(); } }
    }
}
