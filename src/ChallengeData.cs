using System.Collections.Generic;

/// <summary>
/// A challenge: its id and the level slices it is built of, top to bottom.
/// </summary>
public class ChallengeData
{
    public int id;
    public int star;
    public List<ChallengePatternData> challengePatternData = new List<ChallengePatternData>();
}

/// <summary>
/// One slice: an endless level number and its mirror mode (0 none, 1 x).
/// </summary>
public class ChallengePatternData
{
    public int challenge;
    public int challengePattern;
}
