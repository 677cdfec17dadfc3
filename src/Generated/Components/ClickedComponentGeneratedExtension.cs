// Entitas code generator output for ClickedComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public ClickedComponent clicked { get { return (ClickedComponent)GetComponent(CoreComponentIds.Clicked); } }
    }
}
