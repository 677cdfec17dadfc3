/*
 * Position, scale and Euler angles stored as CustomVector3 values.
 */
using UnityEngine;

[Core]
public class TransformComponent : Entitas.IComponent {
    public CustomVector3 position;
    public CustomVector3 scale;
    public CustomVector3 eulerAngles;
}
