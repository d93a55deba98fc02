namespace UnityEngine
{
    /// <summary>
    /// Severity of a message of the game's Logger, from the most verbose to the most severe.
    /// ERROR is the same level as Error.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Log,
        Info,
        Normal,
        Warning,
        Error,
        ERROR = Error,
        Assert
    }
}
