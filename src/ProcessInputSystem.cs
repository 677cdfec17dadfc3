/*
 * For each added Clicked entity, flags the clickable whose view object has the same instance ID to
 * explode, then destroys the Clicked entity. Clicks that match nothing are still consumed.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;

public class ProcessInputSystem : IReactiveSystem, ISetPool {
    Pool _pool;

    public TriggerOnEvent trigger {
        get {
            return CoreMatcher.Clicked.OnEntityAdded();
        }
    }

    public void SetPool (Pool pool) {
        _pool = pool;
    }

    public void Execute (List<Entity> entities) {
        var clickables = Pools.core.GetGroup(CoreMatcher.Clickable).GetEntities();
        for (var i = 0; i < entities.Count; ++i) {
            var e = entities[i];

            for (int j = 0; j < clickables.Length; ++j) {
                if (e.clicked.gameobjectID == clickables[j].view.gameObject.GetInstanceID()) {
                    clickables[j].IsExplosion(true);

                    // Moving j past the loop bound ends the search after the first match.
                    j = 9999;
                }
            }

            _pool.DestroyEntity(e);
        }
    }
}
