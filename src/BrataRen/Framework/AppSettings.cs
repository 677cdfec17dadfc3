namespace BrataRen.Framework
{
    /// <summary>
    /// Build-wide settings of the app.
    /// </summary>
    public static class AppSettings
    {
        public static string version
        {
            get { return "1.0.0"; }
        }
    }
}
