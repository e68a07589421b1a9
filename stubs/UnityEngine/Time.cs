// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    // Each frame is a fixed 1/60 s of game time (times timeScale), so runs repeat exactly.
    public static class Time
    {
        const double FrameLength = 1.0 / 60.0;

        internal static double s_time;
        static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time
        {
            get { return (float)s_time; }
        }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = (float)FrameLength;
            deltaTime = (float)(FrameLength * s_timeScale);
            s_time += FrameLength * s_timeScale;
        }

        internal static void Reset()
        {
            s_time = 0;
            s_timeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
