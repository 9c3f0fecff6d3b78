// Stand-in for Unity's Time: a fixed 1/30 s step per StubEngine.Frame (engine stand-in, stubs/UnityEngine).
namespace UnityEngine
{
    public static class Time
    {
        const double kStep = 1.0 / 30.0;
        internal static double s_Time, s_Unscaled;
        static float s_DeltaTime;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static float deltaTime => s_DeltaTime;
        /// <summary>
        /// Fixed at 1/30 s here, unlike Unity, which measures the real time each frame took.
        /// </summary>
        public static float unscaledDeltaTime => (float)kStep;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)s_Unscaled;

        internal static void Advance()
        {
            frameCount++;
            s_DeltaTime = (float)(kStep * s_TimeScale);
            s_Time += kStep * s_TimeScale;
            s_Unscaled += kStep;
        }

        internal static void ResetClock()
        {
            s_Time = 0;
            s_Unscaled = 0;
            s_DeltaTime = 0f;
            s_TimeScale = 1f;
            frameCount = 0;
        }
    }
}
