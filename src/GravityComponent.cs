/*
 * Marks core entities that GravitySystem releases near the camera.
 */
using Entitas;

[Core]
public class GravityComponent : IComponent {}
