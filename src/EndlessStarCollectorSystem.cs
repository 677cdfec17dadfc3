/*
 * Collects endless-mode stars. Each time the target camera component is added, the target's depth
 * is computed. Any star ruler at exactly that depth adds one to the UI star total and is flagged
 * as collected, unless a start booster is running. Rulers three or more units behind are
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using Object = UnityEngine.Object;


public class EndlessStarCollectorSystem : IReactiveSystem, IReactiveExecuteSystem {
    private int distance;

    public TriggerOnEvent trigger
    {
        get { return CoreMatcher.TargetCamera.OnEntityAdded(); }
    }

    public void Execute(List<Entity> entities)
    {
        var starEntities = Pools.core.GetGroup(CoreMatcher.StarRuler).GetEntities();

        foreach (var e in entities)
        {
            // Adding CAMERA_TRACKING_POINT back undoes the offset TargetCameraSystem subtracts, so
            // this is the target's depth, not the camera's.
            distance = (int)(GameConfig.START_POINT - Pools.core.targetCamera.position.y + GameConfig.CAMERA_TRACKING_POINT);
            
            foreach (var starEntity in starEntities)
            {
                if (starEntity.starRuler.depth == distance)
                {
                    if (!Pools.core.hasStartBooster)
                    {
                        Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value + 1);
                        starEntity.IsCollectStar(true);
                    }
                }
                else if (distance - starEntity.starRuler.depth >= 3)
                {  
                    Pools.core.DestroyEntity(starEntity);
                }
            }
        }
    }
}
