/*
 * Single-entity data-free component marking the entity the camera follows.
 */
using UnityEngine;
using Entitas;
using Entitas.CodeGenerator;

[Core, SingleEntity]
public class TargetComponent : IComponent
{
}
