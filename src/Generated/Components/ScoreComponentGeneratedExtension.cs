// Entitas code generator output for ScoreComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// Uses the ui index space: on a core-pool entity, index 3 would read ChallengeStarRuler
        /// instead.
        /// </summary>
        public ScoreComponent score { get { return (ScoreComponent)GetComponent(UiComponentIds.Score); } }

        public Entity AddScore(int newValue)
        {
            var component = CreateComponent<ScoreComponent>(UiComponentIds.Score);
            component.value = newValue;
            // Returns the entity from AddComponent so calls can be chained.
            return AddComponent(UiComponentIds.Score, component);
        }

        /// <summary>
        /// Adds Score when it is missing and overwrites it otherwise, so it serves both the first
        /// set and later updates.
        /// </summary>
        public Entity ReplaceScore(int newValue)
        {
            var component = CreateComponent<ScoreComponent>(UiComponentIds.Score);
            component.value = newValue;
            ReplaceComponent(UiComponentIds.Score, component);
            return this;
        }
    }

    public partial class Pool
    {
        public Entity scoreEntity { get { return GetGroup(UiMatcher.Score).GetSingleEntity(); } }

        public ScoreComponent score { get { return scoreEntity.score; } }

        /// <summary>
        /// Guards score, which throws when no entity carries Score.
        /// </summary>
        public bool hasScore { get { return scoreEntity != null; } }
    }
}
