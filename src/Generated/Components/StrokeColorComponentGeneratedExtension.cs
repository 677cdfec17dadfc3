// Entitas code generator output for StrokeColorComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public StrokeColorComponent strokeColor { get { return (StrokeColorComponent)GetComponent(CoreComponentIds.StrokeColor); } }

        public Entity AddStrokeColor(CustomVector3 newColor)
        {
            var component = CreateComponent<StrokeColorComponent>(CoreComponentIds.StrokeColor);
            component.color = newColor;
            return AddComponent(CoreComponentIds.StrokeColor, component);
        }
    }
}
