// Stand-in for UnityEngine (engine core): Screen - a settable screen size (1280x720 by default) and device settings.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset()
        {
            width = 1280;
            height = 720;
            dpi = 320f;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
