/*
 * Data-free component in the core pool.
 */
using UnityEngine;

[Core]
public class SkinComponent : Entitas.IComponent
{
}
