/*
 * Single-entity data-free component in the core pool.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Core, SingleEntity]
public class GameOverComponent : Entitas.IComponent
{
}
