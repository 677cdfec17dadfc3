/*
 * Runs the start booster as a chain of explosions down the level. Each time the booster component
 * is added, every clickable entity in the vertical band for its iteration is flagged to explode.
 * The booster is then replaced with the next lower iteration once the target has fallen into that
 * band, or with the same one to check again. Destroy is called on it at iteration 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;
using Object = UnityEngine.Object;


public class StartBoosterSystem : IReactiveSystem {

    int iteration;

    public Entitas.TriggerOnEvent trigger
    {  
        get { return CoreMatcher.StartBooster.OnEntityAdded(); }
    }

    public void Execute(List<Entitas.Entity> entities)
    {
        foreach (var e in entities)
        {
            iteration = e.startBooster.iteration;

            ExplodeIteration(iteration);
        }
    }

    void ExplodeIteration(int iteration)
    {
        var entities = Pools.core.GetGroup(CoreMatcher.Clickable).GetEntities();
        List<Entity> availableEntities = new List<Entity>();
        float maxY = GameConfig.START_POINT - 1 - GameConfig.ITERATION_SIZE * (GameConfig.ITERATION_COUNT - iteration);
        float minY = GameConfig.START_POINT - 1 - GameConfig.ITERATION_SIZE * (GameConfig.ITERATION_COUNT - iteration + 1);

        foreach (var entity in entities)
        {
            // The band for an iteration includes both ends. With START_POINT 100, ITERATION_SIZE
            // 10 and ITERATION_COUNT 5, iteration 5 covers y 89 to 99 and iteration 4 covers 79 to
            // 89, so the top band goes first.
            if (entity.view.gameObject.transform.position.y <= GameConfig.START_POINT - 1 - GameConfig.ITERATION_SIZE * (GameConfig.ITERATION_COUNT - iteration))
            {
                if (entity.view.gameObject.transform.position.y >= GameConfig.START_POINT - 1 - GameConfig.ITERATION_SIZE * (GameConfig.ITERATION_COUNT - iteration + 1))
                {
                    availableEntities.Add(entity);
                }
            }
        }

        foreach (var entity in availableEntities) {
            entity.IsExplosion(true);
        }
        if (iteration != 0)
        {
            var targetY = GameConfig.START_POINT - Pools.core.targetEntity.view.transform.position.y;
            // The target's depth in bands must pass ITERATION_COUNT - iteration; with the numbers
            // above, iteration 4 moves on once the target is more than 10 units down.
            if (targetY / GameConfig.ITERATION_SIZE > GameConfig.ITERATION_COUNT - iteration)
            {
                if (Pools.core.targetEntity.view.gameObject.GetComponent<Rigidbody2D>().velocity.y < -14)
                {
                    // Limits a faster downward fall to a y velocity of -14.
                    Pools.core.targetEntity.view.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -14);
                }
                Pools.core.ReplaceStartBooster(iteration - 1);
            }
            else
            {
                // Replacing the component with the same value queues this system again, so the
                // check repeats until the target arrives.
                Pools.core.ReplaceStartBooster(iteration);
            }
        }
        else
        {
            Pools.core.startBoosterEntity.destroy();
        }
    }

    void ExplodePieces(List<Entity> availableEntities, int index, int iteration)
    {
        if (Pools.core.targetEntity.view.gameObject.GetComponent<Rigidbody2D>().velocity.y < -14)
        {
            Pools.core.targetEntity.view.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -14);
        }

        if (index == availableEntities.Count)
        {
            if (iteration != 0)
            {
                Pools.core.targetEntity.view.transform.position = new Vector3(0, Pools.core.targetEntity.view.transform.position.y, 0);
                Pools.core.ReplaceStartBooster(iteration - 1);
            }
            else
            {
                Pools.core.ReplaceStartBooster(iteration);
            }
        }
        else
        {
            availableEntities[index].IsExplosion(true);
            LeanTween.delayedCall(GameConfig.ExecutionTime / availableEntities.Count, () =>
            {
                ExplodePieces(availableEntities, index + 1, iteration);
            });
        }
    }
}
