/*
 * Entitas component whose name is the ObjectPool key for the entity's GameObject.
 */
using Entitas;


[Core]
public class PrefabComponent : IComponent
{
  public string name;
}
