/*
 * Records the clicked game object's instance ID for matching.
 */
using Entitas;

[Core]
public class ClickedComponent : IComponent {
    public int gameobjectID;
}
