/*
 * Whenever a camera-target entity is added, makes every kinematic gravity entity dynamic once it
 * lies above the camera's y minus CAMERA_SIZE. Releasing a body hands it to the physics engine as
 * it comes within range.
 */
using Entitas;
using System.Collections.Generic;
using UnityEngine;

public class GravitySystem : ISetPool, IReactiveSystem {
    private Pool pool;
    public TriggerOnEvent trigger { get { return CoreMatcher.TargetCamera.OnEntityAdded(); } }

    public void SetPool (Pool pool) {
        this.pool = pool;
    }

    public void Execute (List<Entity> entities) {
        foreach (Entity cameraEntity in entities) {
            Entity[] gravityEntities = Pools.core.GetGroup(CoreMatcher.Gravity).GetEntities();
            float cameraSize = GameConfig.CAMERA_SIZE;

            for (int i = 0; i < gravityEntities.Length; i++) {
                // For example, with the camera at y -20 and CAMERA_SIZE 8, bodies above -28 are
                // released.
                if (gravityEntities[i].transform.position.y > cameraEntity.targetCamera.position.y - cameraSize && gravityEntities[i].view.gameObject.GetComponent<Rigidbody2D>().isKinematic) {
                    gravityEntities[i].view.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
                }
            }
        }
    }
}
