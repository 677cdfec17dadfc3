// Entitas code generator output for GameStateComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        public GameStateComponent gameState { get { return (GameStateComponent)GetComponent(CoreComponentIds.GameState); } }

        public Entity AddGameState(GameStateData newData)
        {
            // The data is written before AddComponent, so the groups notified by the add already
            // see the new value.
            var component = CreateComponent<GameStateComponent>(CoreComponentIds.GameState);
            component.data = newData;
            return AddComponent(CoreComponentIds.GameState, component);
        }

        public Entity ReplaceGameState(GameStateData newData)
        {
            var component = CreateComponent<GameStateComponent>(CoreComponentIds.GameState);
            component.data = newData;
            // ReplaceComponent also adds the component when the entity lacks it, so this works on
            // an entity with no GameState yet.
            ReplaceComponent(CoreComponentIds.GameState, component);
            return this;
        }
    }

    public partial class Pool
    {
        public Entity gameStateEntity { get { return GetGroup(CoreMatcher.GameState).GetSingleEntity(); } }

        /// <summary>
        /// Throws a NullReferenceException when no entity has GameState, because gameStateEntity is
        /// then null.
        /// </summary>
        public GameStateComponent gameState { get { return gameStateEntity.gameState; } }
    }
}
