using Entitas;

/// <summary>
/// Fill colour of a clickable piece, applied to the view's SpriteRenderer.
/// </summary>
[Core]
public class ColorComponent : IComponent
{
    public CustomVector3 color;
}
