// Entitas code generator output for GravityComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// The same instance goes on every entity marked with Gravity.
        /// </summary>
        static readonly GravityComponent gravityComponent = new GravityComponent();

        public bool isGravity
        {
            get { return HasComponent(CoreComponentIds.Gravity); }
            set
            {
                // Only a change of state reaches AddComponent or RemoveComponent, which would
                // throw on a repeat.
                if (value != isGravity)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.Gravity, gravityComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.Gravity);
                    }
                }
            }
        }

        /// <summary>
        /// Chainable form of the setter, returning the entity for calls such as
        /// IsGravity(true).IsLoseable(true).
        /// </summary>
        public Entity IsGravity(bool value)
        {
            isGravity = value;
            return this;
        }
    }
}
