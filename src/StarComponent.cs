/*
 * Single UI entity holding the star total that StarSystem persists.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Ui, SingleEntity]
public class StarComponent : Entitas.IComponent
{
    public int value;
}
