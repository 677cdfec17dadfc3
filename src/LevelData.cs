using System.Collections.Generic;

/// <summary>
/// A level as stored in Resources/EndlessLevels/level_N.json.
/// </summary>
public class LevelData
{
    public List<PieceData> pieces = new List<PieceData>();
}
