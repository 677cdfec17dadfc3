/// <summary>
/// Settings kept in the data store under their names.
/// </summary>
public enum SettingsType
{
    SFX,
    ADS_ENABLED
}
