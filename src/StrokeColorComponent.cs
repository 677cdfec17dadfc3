using Entitas;

/// <summary>
/// Colour of a clickable piece's stroke, applied to the SpriteRenderer of the view's child 0.
/// </summary>
[Core]
public class StrokeColorComponent : IComponent
{
    public CustomVector3 color;
}
