// Entitas code generator output for ClickableComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// The flag carries no data, so every clickable entity shares this one instance.
        /// </summary>
        static readonly ClickableComponent clickableComponent = new ClickableComponent();

        public bool isClickable
        {
            get { return HasComponent(CoreComponentIds.Clickable); }
            set
            {
                // The component is added or removed only when the value changes; setting the
                // current value does nothing.
                if (value != isClickable)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.Clickable, clickableComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.Clickable);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entity for chaining, as in CreateEntity().IsClickable(true).
        /// </summary>
        public Entity IsClickable(bool value)
        {
            isClickable = value;
            return this;
        }
    }
}
