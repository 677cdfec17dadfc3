// Entitas code generator output for CollectStarComponent, limited to the members the scripts call.
namespace Entitas
{
    public partial class Entity
    {
        /// <summary>
        /// Every entity flagged to collect a star shares this instance; its presence alone is the
        /// information.
        /// </summary>
        static readonly CollectStarComponent collectStarComponent = new CollectStarComponent();

        public bool isCollectStar
        {
            get { return HasComponent(CoreComponentIds.CollectStar); }
            set
            {
                // Equal values are skipped, so the component is added only when missing and
                // removed only when present.
                if (value != isCollectStar)
                {
                    if (value)
                    {
                        AddComponent(CoreComponentIds.CollectStar, collectStarComponent);
                    }
                    else
                    {
                        RemoveComponent(CoreComponentIds.CollectStar);
                    }
                }
            }
        }

        /// <summary>
        /// Chaining form of the setter: it sets the flag and hands back the same entity.
        /// </summary>
        public Entity IsCollectStar(bool value)
        {
            isCollectStar = value;
            return this;
        }
    }
}
