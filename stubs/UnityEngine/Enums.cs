// Stand-in for UnityEngine (engine): small enums the scripts and the engine stand-in use, with Unity's values.
namespace UnityEngine
{
    /// <summary>
    /// Holds just three of the many keys in Unity's KeyCode.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        F4 = 285
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Turkish = 37,
        Unknown = 40
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
