namespace CustomLog
{
    /// <summary>
    /// Log wrapper that can be switched off.
    /// </summary>
    public static class C_Debug
    {
        public static bool enabled = true;

        public static void Log(object message)
        {
            if (enabled)
            {
                UnityEngine.Debug.Log(message);
            }
        }
    }
}
