namespace UnityEngine
{
    /// <summary>
    /// The game's logger. Each message goes to the engine console through Debug, prefixed with
    /// its tag; the level, not the method name, decides whether it is written as a log, a warning
    /// or an error.
    /// </summary>
    public static class Logger
    {
        public static void LogError(object message, LogLevel level = LogLevel.Error, string tag = "NONE")
        {
            Write(message, level, tag);
        }

        public static void LogWarning(object message, LogLevel level = LogLevel.Warning, string tag = "NONE")
        {
            Write(message, level, tag);
        }

        private static void Write(object message, LogLevel level, string tag)
        {
            string text = "[" + tag + "] " + message;
            if (level >= LogLevel.Error)
            {
                Debug.LogError(text);
            }
            else if (level == LogLevel.Warning)
            {
                Debug.LogWarning(text);
            }
            else
            {
                Debug.Log(text);
            }
        }
    }
}
