// Entitas code generator output for StarRulerComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public StarRulerComponent starRuler { get { return (StarRulerComponent)GetComponent(CoreComponentIds.StarRuler); } }

        public Entity AddStarRuler(int newDepth)
        {
            var component = CreateComponent<StarRulerComponent>(CoreComponentIds.StarRuler);
            component.depth = newDepth;
            return AddComponent(CoreComponentIds.StarRuler, component);
        }
    }
}
