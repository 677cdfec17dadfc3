/*
 * Data-free component in the UI pool.
 */
using UnityEngine;
using Entitas.CodeGenerator;
using Entitas;

[Ui]
public class TriggerLastCallComponent : Entitas.IComponent
{
}
