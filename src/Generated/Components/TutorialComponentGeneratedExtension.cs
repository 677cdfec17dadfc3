// Entitas code generator output for TutorialComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public TutorialComponent tutorial { get { return (TutorialComponent)GetComponent(CoreComponentIds.Tutorial); } }

        /// <summary>
        /// Throws when the entity already has Tutorial; step updates go through ReplaceTutorial.
        /// </summary>
        public Entity AddTutorial(int newStep)
        {
            var component = CreateComponent<TutorialComponent>(CoreComponentIds.Tutorial);
            component.step = newStep;
            return AddComponent(CoreComponentIds.Tutorial, component);
        }

        /// <summary>
        /// Hands a fresh component to ReplaceComponent, which adds it if missing and otherwise
        /// swaps it in and notifies groups.
        /// </summary>
        public Entity ReplaceTutorial(int newStep)
        {
            var component = CreateComponent<TutorialComponent>(CoreComponentIds.Tutorial);
            component.step = newStep;
            ReplaceComponent(CoreComponentIds.Tutorial, component);
            return this;
        }
    }

    public partial class Pool
    {
        /// <summary>
        /// Null when the tutorial is absent, an exception when two entities have it.
        /// </summary>
        public Entity tutorialEntity { get { return GetGroup(CoreMatcher.Tutorial).GetSingleEntity(); } }

        /// <summary>
        /// Throws if no entity has Tutorial; check hasTutorial first.
        /// </summary>
        public TutorialComponent tutorial { get { return tutorialEntity.tutorial; } }

        public bool hasTutorial { get { return tutorialEntity != null; } }
    }
}
