/*
 * Depth at which an endless-mode star ruler is collected.
 */
using UnityEngine;
using Entitas;

[Core]
public class StarRulerComponent : IComponent
{
    public int depth;
}
