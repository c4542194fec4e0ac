// Stand-in for UnityEngine.Time (the Unity engine is not available here): driven by Engine.Step's frame length.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - s_levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Equals time here; Unity advances it in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime => time;
        /// <summary>
        /// Same as deltaTime here; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0 ? 0 : value; }
        static float s_levelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
        internal static void LevelLoaded() => s_levelLoadTime = time;
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; s_timeScale = 1; }
    }
}
