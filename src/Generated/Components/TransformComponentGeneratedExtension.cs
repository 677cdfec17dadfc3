// Entitas code generator output for TransformComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public TransformComponent transform { get { return (TransformComponent)GetComponent(CoreComponentIds.Transform); } }

        /// <summary>
        /// Sets position, scale and euler angles on the new component before AddComponent gets it,
        /// so the component is complete when it is added. The entity is returned, so Add calls can
        /// be chained.
        /// </summary>
        public Entity AddTransform(CustomVector3 newPosition, CustomVector3 newScale, CustomVector3 newEulerAngles)
        {
            var component = CreateComponent<TransformComponent>(CoreComponentIds.Transform);
            component.position = newPosition;
            component.scale = newScale;
            component.eulerAngles = newEulerAngles;
            // Uses the same Transform index that CreateComponent got above.
            return AddComponent(CoreComponentIds.Transform, component);
        }
    }
}
