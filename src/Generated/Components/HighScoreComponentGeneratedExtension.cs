// Entitas code generator output for HighScoreComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// The index comes from UiComponentIds, so this reads correctly only on entities of
        /// Pools.ui; in the core pool the same number 2 is Challenge.
        /// </summary>
        public HighScoreComponent highScore { get { return (HighScoreComponent)GetComponent(UiComponentIds.HighScore); } }

        /// <summary>
        /// AddComponent throws if the entity already has HighScore; use ReplaceHighScore to update
        /// a value.
        /// </summary>
        public Entity AddHighScore(int newValue)
        {
            var component = CreateComponent<HighScoreComponent>(UiComponentIds.HighScore);
            component.value = newValue;
            return AddComponent(UiComponentIds.HighScore, component);
        }

        public Entity ReplaceHighScore(int newValue)
        {
            var component = CreateComponent<HighScoreComponent>(UiComponentIds.HighScore);
            component.value = newValue;
            ReplaceComponent(UiComponentIds.HighScore, component);
            return this;
        }
    }

    public partial class Pool
    {
        public Entity highScoreEntity { get { return GetGroup(UiMatcher.HighScore).GetSingleEntity(); } }

        public HighScoreComponent highScore { get { return highScoreEntity.highScore; } }

        /// <summary>
        /// Check this before reading highScore, which dereferences the null entity when none
        /// exists.
        /// </summary>
        public bool hasHighScore { get { return highScoreEntity != null; } }
    }
}
