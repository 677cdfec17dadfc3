/*
 * Tutorial step number that TutorialPieceSystem assigns to a clickable piece.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[SingleEntity, Core]
public class TutorialPieceComponent : Entitas.IComponent
{
    public int step;
}
