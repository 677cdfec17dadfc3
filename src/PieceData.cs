/// <summary>
/// One piece of a level or a saved board; a class because ObjectCreator changes it in place.
/// </summary>
public class PieceData
{
    public int pieceID;
    public PieceType pieceType;
    public CustomVector3 position;
    public CustomVector3 scale;
    public CustomVector3 eulerAngles;
    // Only in save data.
    public CustomVector3 color;
}

public enum PieceType
{
    PIECE = 0,
    OBJECTIVE = 1
}
