// Entitas code generator output for ColorComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public ColorComponent color { get { return (ColorComponent)GetComponent(CoreComponentIds.Color); } }

        public Entity AddColor(CustomVector3 newColor)
        {
            var component = CreateComponent<ColorComponent>(CoreComponentIds.Color);
            component.color = newColor;
            return AddComponent(CoreComponentIds.Color, component);
        }
    }
}
