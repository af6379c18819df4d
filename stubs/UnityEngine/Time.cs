// Stand-in for UnityEngine.Time (Unity engine, not rebuilt): simulated time advanced by the player loop
// with a fixed frame time.
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta, unscaledDelta, now, unscaledNow, fixedNow, levelLoadTime;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : scaledDelta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float fixedDeltaTime = 0.02f;

        public static float time
        {
            get { return inFixedStep ? fixedNow : now; }
        }

        public static float unscaledTime
        {
            get { return unscaledNow; }
        }

        /// <summary>
        /// This gives the simulated unscaled time, unlike Unity, where it reads real wall-clock
        /// time since startup.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledNow; }
        }

        public static float timeSinceLevelLoad
        {
            get { return now - levelLoadTime; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static int frameCount { get; internal set; }
    }
}
