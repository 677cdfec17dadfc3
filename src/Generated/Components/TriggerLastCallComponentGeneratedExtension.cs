// Entitas code generator output for TriggerLastCallComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// Shared by every entity that takes this flag.
        /// </summary>
        static readonly TriggerLastCallComponent triggerLastCallComponent = new TriggerLastCallComponent();

        public bool isTriggerLastCall
        {
            // Reads ui index 5; on a core-pool entity the same number would test Clicked.
            get { return HasComponent(UiComponentIds.TriggerLastCall); }
            set
            {
                // Only an actual change adds or removes the component, so repeated sets do
                // nothing.
                if (value != isTriggerLastCall)
                {
                    if (value)
                    {
                        AddComponent(UiComponentIds.TriggerLastCall, triggerLastCallComponent);
                    }
                    else
                    {
                        RemoveComponent(UiComponentIds.TriggerLastCall);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entity for chaining.
        /// </summary>
        public Entity IsTriggerLastCall(bool value)
        {
            isTriggerLastCall = value;
            return this;
        }
    }
}
