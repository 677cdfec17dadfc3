/// <summary>
/// The game's ad units.
/// </summary>
public enum MoPubAdUnits
{
    INTERSTITIAL,
    REWARDED_VID
}
