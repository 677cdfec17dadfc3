/*
 * Data-free component marking a star ruler entity as collected.
 */
using UnityEngine;
using Entitas;

[Core]
public class CollectStarComponent : IComponent
{
}
