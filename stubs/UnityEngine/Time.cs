// Stand-in for UnityEngine (engine core): Time - advanced by EngineLoop in fixed steps, so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Sums the unscaled frame times passed to BeginFrame, unlike Unity, which reads a real
        /// clock for this value.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            realtimeSinceStartup = 0f;
            timeSinceLevelLoad = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            s_timeScale = 1f;
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime * s_timeScale;
            realtimeSinceStartup += frameTime;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void SetDeltaTime(float value)
        {
            deltaTime = value;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0f;
        }
    }
}
