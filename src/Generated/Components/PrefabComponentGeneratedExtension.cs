// Entitas code generator output for PrefabComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public PrefabComponent prefab { get { return (PrefabComponent)GetComponent(CoreComponentIds.Prefab); } }

        public Entity AddPrefab(string newName)
        {
            var component = CreateComponent<PrefabComponent>(CoreComponentIds.Prefab);
            component.name = newName;
            return AddComponent(CoreComponentIds.Prefab, component);
        }
    }
}
