using Entitas;
using System.Xml.Serialization;

[Core]
public class LevelRequestComponent : IComponent {
    public int id;
    public int type;
    public int numberOfLoadedLevels;
}
