/// <summary>
/// Tunable values (ads, interstitial pacing, timed rewards); durations in seconds.
/// </summary>
public class Configuration
{
    static readonly Configuration defaultConfiguration = new Configuration();

    public static Configuration DefaultConfiguration { get { return defaultConfiguration; } }

    public bool isAdOn = true;
    // An interstitial after every Nth loss (endless / challenge).
    public int numberOfLoseThreshold = 3;
    public int numberOfLoseThresholdForChallenge = 3;
    // An endless round longer than this (s) also earns an interstitial.
    public int durationThreshold = 180;
    public float interstitial_delay = 0.5f;
    // Lifetime of a daily challenge set and of a rewarded-video reward.
    public int daily_duration = 86400;
    public int rewarded_duration = 900;
}
