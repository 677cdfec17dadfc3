// Entitas code generator output for TutorialPieceComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public TutorialPieceComponent tutorialPiece { get { return (TutorialPieceComponent)GetComponent(CoreComponentIds.TutorialPiece); } }

        public Entity AddTutorialPiece(int newStep)
        {
            var component = CreateComponent<TutorialPieceComponent>(CoreComponentIds.TutorialPiece);
            component.step = newStep;
            return AddComponent(CoreComponentIds.TutorialPiece, component);
        }
    }
}
