/*
 * Single core entity holding the current tutorial step.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[SingleEntity, Core]
public class TutorialComponent : Entitas.IComponent
{
    public int step;
}
