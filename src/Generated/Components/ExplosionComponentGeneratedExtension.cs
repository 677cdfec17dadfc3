// Entitas code generator output for ExplosionComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// One data-free instance is shared by every entity marked as exploding.
        /// </summary>
        static readonly ExplosionComponent explosionComponent = new ExplosionComponent();

        public bool isExplosion
        {
            get { return HasComponent(CoreComponentIds.Explosion); }
            set
            {
                // The guard turns a set to the current value into a no-op and avoids a second add
                // or a removal of an absent component.
                if (value != isExplosion)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.Explosion, explosionComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.Explosion);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag and returns this entity, so calls can be chained after creation.
        /// </summary>
        public Entity IsExplosion(bool value)
        {
            isExplosion = value;
            return this;
        }
    }
}
