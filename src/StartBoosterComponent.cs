/*
 * Single core entity carrying the start booster's current iteration.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Core, SingleEntity]
public class StartBoosterComponent : Entitas.IComponent
{
    public int iteration;
}
