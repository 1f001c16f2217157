// Stand-in for Unity's Time: simulated frames of 1/60 s; deltaTime is scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime, s_fixedTime;
        internal static float s_deltaTime, s_unscaledDeltaTime;
        internal static bool s_inFixed;

        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float time => s_inFixed ? (float)s_fixedTime : (float)s_time;
        /// <summary>
        /// realtimeSinceStartup reads the simulated unscaled clock in this stub, unlike Unity,
        /// where it is real elapsed time and keeps running while frames are not stepped.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_inFixed = false;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }
}
