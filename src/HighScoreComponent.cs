/*
 * Single UI entity holding the best score, loaded and saved by ScoreSystem.
 */
using UnityEngine;
using Entitas.CodeGenerator;

[Ui, SingleEntity]
public class HighScoreComponent : Entitas.IComponent
{
    public int value;
}
