namespace CustomLog
{
    /// <summary>
    /// Log wrapper over the engine's log.
    /// </summary>
    public static class C_Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
