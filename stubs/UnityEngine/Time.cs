// Stands in for Unity's engine (Time): the plainest working stand-in. The clocks are game clocks that
// Engine.Frame advances by a fixed 1/30 s a frame; time and deltaTime are scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        private static double scaledTime;
        private static double unscaledTime;

        static Time()
        {
            timeScale = 1f;
        }

        public static float time
        {
            get { return (float)scaledTime; }
        }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTime; }
        }

        public static float timeScale { get; set; }

        internal static double Now
        {
            get { return scaledTime; }
        }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            scaledTime += deltaTime;
        }

        internal static void Reset()
        {
            scaledTime = 0;
            unscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }
}
