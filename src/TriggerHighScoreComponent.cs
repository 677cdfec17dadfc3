/*
 * Data-free component present in both the UI and core pools.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Ui, Core]
public class TriggerHighScoreComponent : Entitas.IComponent
{
}
