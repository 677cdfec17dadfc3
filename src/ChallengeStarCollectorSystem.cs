/*
 * Awards challenge stars as the camera descends. Each time the target camera component is added,
 * the camera's drop below the start point becomes a whole depth. That depth is matched against
 * every challenge star ruler. A match can add a UI star, save progress through the daily or
 * regular challenge manager and flag the ruler as collected. Rulers three or more units behind are
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using Object = UnityEngine.Object;


public class ChallengeStarCollectorSystem : IReactiveSystem, IReactiveExecuteSystem {
    private int distance;

    public TriggerOnEvent trigger
    {
        get { return CoreMatcher.TargetCamera.OnEntityAdded(); }
    }

    public void Execute(List<Entity> entities)
    {
        var starEntities = Pools.core.GetGroup(CoreMatcher.ChallengeStarRuler).GetEntities();

        foreach (var e in entities)
        {
            // Truncated, not rounded: a start point of 100 with camera y 37.6 gives depth 62.
            distance = (int)(GameConfig.START_POINT - Pools.core.targetCamera.position.y);

            foreach (var starEntity in starEntities)
            {
                if (starEntity.challengeStarRuler.depth == distance)
                {
                    // Pays out only for rulers numbered below 3 and above the saved star count.
                    if (starEntity.challengeStarRuler.count > Pools.core.gameState.data.starCount && starEntity.challengeStarRuler.count < 3)
                    {
                        Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value + 1);
                        if (Pools.core.challenge.isDaily)
                        {
                            GameServices.GetDailyChallengeManager().SetDailyChallengeData(Pools.core.challenge.data.id, starEntity.challengeStarRuler.count);
                        }else
                        {
                            GameServices.GetChallengeManager().SetChallengeData(Pools.core.challenge.data.id, starEntity.challengeStarRuler.count);
                        }
                        starEntity.IsCollectStar(true);
                    }
                }
                else if (distance - starEntity.challengeStarRuler.depth >= 3)
                {
                    Pools.core.DestroyEntity(starEntity);
                }
            }
        }
    }
}
