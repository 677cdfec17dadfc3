/// <summary>
/// The game's ad units.
/// </summary>
public enum MoPubAdUnits
{
    BANNER,
    INTERSTITIAL,
    REWARDED_VID
}
