using Entitas;
using UnityEngine;

/// <summary>
/// Every step: destroys woken pieces that fell below the camera's view (their views go back to the
/// pool) and raises GameOver once when the loseable target falls below the view.
/// </summary>
public class RemoveFallenObjectSystem : IExecuteSystem
{
    bool gameOverRaised;

    public void Execute()
    {
        Entity cameraEntity = Pools.core.targetCameraEntity;
        if (cameraEntity == null)
        {
            return;
        }
        // The published camera position (as GravitySystem uses): the view's own transform is stale
        // in the first step of a resumed game.
        float bottom = cameraEntity.targetCamera.position.y - GameConfig.CAMERA_SIZE;

        Entity[] entities = Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Gravity, CoreMatcher.View)).GetEntities();
        for (int i = 0; i < entities.Length; i++)
        {
            Entity e = entities[i];
            // Pieces still kinematic have not been woken by GravitySystem and wait below.
            if (!e.isLoseable && IsBelow(e.view.transform, bottom) && !e.view.gameObject.GetComponent<Rigidbody2D>().isKinematic)
            {
                Pools.core.DestroyEntity(e);
            }
        }

        Entity loseable = Pools.core.loseableEntity;
        if (!gameOverRaised && loseable != null && !Pools.core.isChallengeCompleted && IsBelow(loseable.view.transform, bottom))
        {
            // EndlessGameController destroys the GameOver entity at once, so the flag keeps it single.
            gameOverRaised = true;
            Pools.core.isGameOver = true;
        }
    }

    static bool IsBelow(Transform t, float bottom)
    {
        Vector3 s = t.localScale;
        return t.position.y + Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) / 2f < bottom;
    }
}
