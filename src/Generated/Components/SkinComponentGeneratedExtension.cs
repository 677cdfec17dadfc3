// Entitas code generator output for SkinComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// Shared by every entity marked as a skin.
        /// </summary>
        static readonly SkinComponent skinComponent = new SkinComponent();

        public bool isSkin
        {
            get { return HasComponent(CoreComponentIds.Skin); }
            set
            {
                // Ignoring unchanged values avoids Entitas exceptions for a double add or a remove
                // of an absent component.
                if (value != isSkin)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.Skin, skinComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.Skin);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag and returns the entity so it can be chained.
        /// </summary>
        public Entity IsSkin(bool value)
        {
            isSkin = value;
            return this;
        }
    }
}
