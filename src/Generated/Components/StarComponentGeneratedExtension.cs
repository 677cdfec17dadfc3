// Entitas code generator output for StarComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// Index 4 is in the ui space; only entities from Pools.ui should be read this way.
        /// </summary>
        public StarComponent star { get { return (StarComponent)GetComponent(UiComponentIds.Star); } }

        public Entity AddStar(int newValue)
        {
            var component = CreateComponent<StarComponent>(UiComponentIds.Star);
            component.value = newValue;
            return AddComponent(UiComponentIds.Star, component);
        }

        /// <summary>
        /// Adds the component if absent, so callers need no check before writing.
        /// </summary>
        public Entity ReplaceStar(int newValue)
        {
            var component = CreateComponent<StarComponent>(UiComponentIds.Star);
            component.value = newValue;
            ReplaceComponent(UiComponentIds.Star, component);
            return this;
        }
    }

    public partial class Pool
    {
        /// <summary>
        /// Null for no match, and an exception if more than one entity holds Star.
        /// </summary>
        public Entity starEntity { get { return GetGroup(UiMatcher.Star).GetSingleEntity(); } }

        /// <summary>
        /// Throws when no entity has Star; test hasStar first.
        /// </summary>
        public StarComponent star { get { return starEntity.star; } }

        public bool hasStar { get { return starEntity != null; } }
    }
}
