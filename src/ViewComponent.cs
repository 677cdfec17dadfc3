/*
 * Entitas component linking an entity to its GameObject; transform reads through to it.
 */
using Entitas;
using UnityEngine;

[Core]
public class ViewComponent : IComponent
{
  public GameObject gameObject;
  public Transform transform { get { return gameObject.transform; } }
}
