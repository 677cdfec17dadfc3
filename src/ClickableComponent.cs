/*
 * Marker for core entities that a tap may explode.
 */
using Entitas;

[Core]
public class ClickableComponent : IComponent {}
