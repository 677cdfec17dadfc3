/*
 * Single UI entity holding the current score that ScoreSystem watches.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Ui, SingleEntity]
public class ScoreComponent : Entitas.IComponent
{
    public int value;
}
