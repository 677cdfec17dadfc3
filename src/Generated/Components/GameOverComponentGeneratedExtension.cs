// Entitas code generator output for GameOverComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// One instance is added to every entity that sets the flag; isGameOver never creates
        /// another.
        /// </summary>
        static readonly GameOverComponent gameOverComponent = new GameOverComponent();

        public bool isGameOver
        {
            get { return HasComponent(CoreComponentIds.GameOver); }
            set
            {
                // Skips the call when nothing changes, since Entitas throws on adding a component
                // already present or removing one that is absent.
                if (value != isGameOver)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.GameOver, gameOverComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.GameOver);
                    }
                }
            }
        }
    }

    public partial class Pool
    {
        public Entity gameOverEntity { get { return GetGroup(CoreMatcher.GameOver).GetSingleEntity(); } }

        public bool isGameOver
        {
            get { return gameOverEntity != null; }
            set
            {
                var entity = gameOverEntity;
                // Acts only when the wanted state differs from whether a GameOver entity exists,
                // so setting true twice still leaves one entity.
                if (value != (entity != null))
                {
                    if (value)
                    {
                        CreateEntity().isGameOver = true;
                    }
                    else
                    {
                        // Destroys the whole entity holding the flag, not just the component.
                        DestroyEntity(entity);
                    }
                }
            }
        }
    }
}
