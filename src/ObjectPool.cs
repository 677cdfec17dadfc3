using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pooling system
/// </summary>
public class ObjectPool
{
  /// <summary>
  /// Single shared pool, created on the first GetInstance call and never reset. Init must run
  /// before any register or get call.
  /// </summary>
  private static ObjectPool instance;

  private Transform parent;

  private Dictionary<string, PooledObject> objectMap;

  private ObjectPool()
  {
  }

  public static ObjectPool GetInstance()
  {
    if (instance == null)
      instance = new ObjectPool();
    return instance;
  }

  /// <summary>
  /// Initialize the specified dictionary.
  /// </summary>
  public void Init(Transform tr)
  {
    // Calling Init again replaces the map and drops every registered key. Objects already
    // instantiated stay in the scene under the old parent.
    objectMap = new Dictionary<string, PooledObject>();
    parent = tr;
  }

  /// <summary>
  /// Gets the object. This is the main method to call
  /// </summary>
  /// <returns>The object.</returns>
  /// <param name="key">Key.</param>
  public GameObject GetObject(string key)
  {
    // An unregistered key throws KeyNotFoundException. Keys are never registered lazily.
    PooledObject pObject = objectMap[key];
    return pObject.GetObjectInstance();
  }

  /// <summary>
  /// Returns the object back to the pool.
  /// </summary>
  /// <param name="go">Go.</param>
  /// <param name="key">Key.</param>
  public void ReturnObject(GameObject go, string key)
  {
    // Reparenting under the pool root before deactivating detaches the object from the view
    // hierarchy that used it.
    go.transform.SetParent(parent);
    go.SetActive(false);
    objectMap[key].ReturnObjectInstance(go);
  }

  /// <summary>
  /// Registers the object.
  /// </summary>
  /// <param name="prefabPath"></param>
  /// <param name="key">Key.</param>
  /// <param name="numberOfInstances">Number of instances.</param>
  public void RegisterObject(string prefabPath, string key, int numberOfInstances = 0)
  {
    // Registering an existing key does nothing, so the first prefab path and size stay in effect.
    if (!objectMap.ContainsKey(key))
    {
      // Zero means the default initial size of 5. Any other value, including a negative one, goes
      // to the explicit-size constructor.
      if (numberOfInstances == 0)
        objectMap.Add(key, new PooledObject(key, prefabPath, true, parent));
      else
        objectMap.Add(key, new PooledObject(key, prefabPath, true, numberOfInstances, parent));
    }
  }

  /// <summary>
  /// Unregisters the object.
  /// </summary>
  /// <param name="key">Key.</param>
  public void UnRegisterObject(string key)
  {
    if (objectMap.ContainsKey(key))
      objectMap.Remove(key);
  }


  /// <summary>
  /// A wrapper to handle game object pools.
  /// </summary>
  private class PooledObject
  {
    #region Fields

    // List of prefabs
    private List<GameObject> gameObjectList;

    // The string key identifier for a pooled object
    private string key;

    // The prefab path (relative to the resources folder)
    private string prefabPath;

    // Extend the pool when it's exhausted
    private bool extendWhenExhaust;

    // Pool size
    private int poolSize;

    // Parent game object
    private Transform parent;

    // Object prefab
    private GameObject prefab;

    // Obtain default values of poolSize and extend size
    private readonly int OBJECT_POOL__DEFAUL_INITIAL_POOL_SIZE = 5;
    /// <summary>
    /// An exhausted pool grows by this many objects per request.
    /// </summary>
    private readonly int OBJECT_POOL__DEFAUL_EXTEND_SIZE = 1;

    #endregion

    #region Constructor
    public PooledObject(string key, string prefabPath, bool extendWhenExhaust, int poolSize, Transform parent)
    {
      this.key = key;
      this.prefabPath = prefabPath;
      this.extendWhenExhaust = extendWhenExhaust;
      this.poolSize = poolSize;
      this.parent = parent;
      Init();
    }

    public PooledObject(string key, string prefabPath, bool extendWhenExhaust, Transform parent)
    {
      this.key = key;
      this.prefabPath = prefabPath;
      this.extendWhenExhaust = extendWhenExhaust;
      this.poolSize = OBJECT_POOL__DEFAUL_INITIAL_POOL_SIZE;
      this.parent = parent;
      Init();
    }
    #endregion

    #region Public Methods
    protected static object _lock = new object();
    /// <summary>
    /// Initialize object pool.
    /// </summary>
    private PooledObject Init()
    {
      prefab = Resources.Load<GameObject>(prefabPath);
      gameObjectList = new List<GameObject>();
      // With an empty key or path nothing is pre-created, but GetObjectInstance still creates
      // objects on demand.
      if (key.Length > 0 && prefabPath.Length > 0)
      {
        for (var x = 0; x < poolSize; x++)
        {
          CreateGameObject();
        }
      }
      return this;
    }

    /// <summary>
    /// Create the game object
    /// </summary>
    private void CreateGameObject()
    {
      GameObject go = null;
      // Only UnityException is caught and logged. A null go is never added to the list.
      try
      {
        go = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(parent);
        go.SetActive(false);
      }
      catch (UnityException e)
      {
        Debug.Log(e);
      }

      if (go != null)
      {
        gameObjectList.Add(go);
      }
    }
    /// <summary>
    /// Gets the object instance.
    /// Pops off the object from the top of the stack.
    /// Returns the object a pre-instantiated instance.
    /// </summary>
    /// <returns>The object instance.</returns>
    public GameObject GetObjectInstance()
    {
      GameObject go = null;
      if (gameObjectList != null)
      {
        if (gameObjectList.Count > 0)
        {
          lock (_lock)
          {
            // Hands out the most recently returned object first (LIFO).
            go = gameObjectList[gameObjectList.Count - 1];
            gameObjectList.RemoveAt(gameObjectList.Count - 1);
          }
        }
        else
        {
          // The new object is taken straight back out, so growing never leaves spare objects in
          // the list.
          for (var i = 0; i < OBJECT_POOL__DEFAUL_EXTEND_SIZE; i++)
          {
            CreateGameObject();
            go = gameObjectList[gameObjectList.Count - 1];
            gameObjectList.RemoveAt(gameObjectList.Count - 1);
          }

        }
      }
      return go;
    }

    /// <summary>
    /// Returns the object instance.
    /// Puts the object at the top of the stack.
    /// Use obj.setActive(true) manually
    /// if object needs to be used.
    /// </summary>
    /// <param name="go">The Game Object to return to the pool</param>
    public void ReturnObjectInstance(GameObject go)
    {
      // There is no duplicate check, so an object returned twice is listed twice.
      if (go != null)
      {
        if (gameObjectList == null)
        {
          gameObjectList = new List<GameObject>();
        }
        //reset the position before adding it to the pool
        Transform t = go.transform;
        // The transform is reset to origin, unit scale and no rotation. Activation is left to the
        // caller.
        t.position = Vector3.zero;
        t.localScale = Vector3.one;
        t.eulerAngles = Vector3.zero;
        gameObjectList.Add(go);
      }
    }
    #endregion
  }
}
