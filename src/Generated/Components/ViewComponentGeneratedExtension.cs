// Entitas code generator output for ViewComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public ViewComponent view { get { return (ViewComponent)GetComponent(CoreComponentIds.View); } }

        public bool hasView { get { return HasComponent(CoreComponentIds.View); } }

        public Entity AddView(UnityEngine.GameObject newGameObject)
        {
            var component = CreateComponent<ViewComponent>(CoreComponentIds.View);
            component.gameObject = newGameObject;
            return AddComponent(CoreComponentIds.View, component);
        }
    }
}
