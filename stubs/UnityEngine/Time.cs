// Stand-in for UnityEngine.Time (the Unity engine is not on this machine): advanced by the stand-in's frames.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        // Real elapsed seconds since the program started, as on a device.
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
    }
}
