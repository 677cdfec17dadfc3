/*
 * Marker Entitas component with no data; adding it to an entity starts ViewController's explosion
 * handling.
 */
using Entitas;

[Core]
public class ExplosionComponent : IComponent { }
