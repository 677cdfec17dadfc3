using UnityEngine;

/// <summary>
/// On the ground prefab below a challenge's last slice: the target's first touch completes the
/// challenge.
/// </summary>
public class Ground : MonoBehaviour
{
    bool triggered;

    public void SetTriggered(bool value)
    {
        triggered = value;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        EntityLink link = collision.gameObject.GetEntityLink();
        if (triggered || link == null || link.entity == null || !link.entity.isTarget)
        {
            return;
        }
        triggered = true;
        Pools.core.isChallengeCompleted = true;
    }
}
