using UnityEngine;

/// <summary>
/// Attach this script to pooled objects to use this system. 
/// </summary>
public class PooledObject : MonoBehaviour
{
  /// <summary>
  /// The key associated with a specified game object.
  /// </summary>
  [SerializeField]
  public   string objectKey;

  /// <summary>
  /// Handles return of object back to the object pool.
  /// </summary>
  public void ReturnObject()
  {
    Rigidbody2D rbody = GetComponent<Rigidbody2D>();
    if (rbody != null)
    {
      // Made kinematic so a reused physics body starts without simulation until a caller enables
      // it.
      rbody.isKinematic = true;
    }
    // objectKey must equal the key the prefab was registered under.
    ObjectPool.GetInstance().ReturnObject(gameObject, objectKey);
  }
}
