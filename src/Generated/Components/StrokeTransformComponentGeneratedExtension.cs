// Entitas code generator output for StrokeTransformComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// Entitas GetComponent throws if the entity lacks StrokeTransform, so call this only on
        /// entities that have it.
        /// </summary>
        public StrokeTransformComponent strokeTransform { get { return (StrokeTransformComponent)GetComponent(CoreComponentIds.StrokeTransform); } }

        /// <summary>
        /// Position, scale and eulerAngles are all written before the component is attached, and
        /// attaching a second time throws.
        /// </summary>
        public Entity AddStrokeTransform(CustomVector3 newPosition, CustomVector3 newScale, CustomVector3 newEulerAngles)
        {
            var component = CreateComponent<StrokeTransformComponent>(CoreComponentIds.StrokeTransform);
            component.position = newPosition;
            component.scale = newScale;
            component.eulerAngles = newEulerAngles;
            return AddComponent(CoreComponentIds.StrokeTransform, component);
        }
    }
}
