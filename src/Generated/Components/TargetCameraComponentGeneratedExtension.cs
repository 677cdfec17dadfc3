// Entitas code generator output for TargetCameraComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public TargetCameraComponent targetCamera { get { return (TargetCameraComponent)GetComponent(CoreComponentIds.TargetCamera); } }

        public Entity AddTargetCamera(CustomVector3 newPosition)
        {
            var component = CreateComponent<TargetCameraComponent>(CoreComponentIds.TargetCamera);
            component.position = newPosition;
            return AddComponent(CoreComponentIds.TargetCamera, component);
        }

        /// <summary>
        /// Replacing fires the entity's change events with the new position even when the component
        /// already exists, unlike a direct field write.
        /// </summary>
        public Entity ReplaceTargetCamera(CustomVector3 newPosition)
        {
            var component = CreateComponent<TargetCameraComponent>(CoreComponentIds.TargetCamera);
            component.position = newPosition;
            ReplaceComponent(CoreComponentIds.TargetCamera, component);
            return this;
        }
    }

    public partial class Pool
    {
        /// <summary>
        /// GetSingleEntity gives null for none and throws for two or more TargetCamera entities.
        /// </summary>
        public Entity targetCameraEntity { get { return GetGroup(CoreMatcher.TargetCamera).GetSingleEntity(); } }

        /// <summary>
        /// Dereferences targetCameraEntity, so it throws when no entity has TargetCamera;
        /// RemoveFallenObjectSystem tests for null before using it.
        /// </summary>
        public TargetCameraComponent targetCamera { get { return targetCameraEntity.targetCamera; } }
    }
}
