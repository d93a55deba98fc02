// Stand-in for UnityEngine (engine core): SystemInfo and Handheld - a fixed device description; movies play nothing.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000000";
        public static string operatingSystem { get; set; } = "Android OS 4.4.2 / API-19";
    }

    public static class Handheld
    {
        /// <summary>Plays nothing; answers as if the movie had been shown.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return true;
        }

    }
}
