/*
 * Holds the shared game-state record on a single core entity.
 */
using Entitas;
using Entitas.CodeGenerator;

[Core]
[SingleEntity]
public class GameStateComponent : IComponent {
    public GameStateData data;
}
