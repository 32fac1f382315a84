// Stand-in for UnityEngine.Screen (the Unity engine is not on this machine): a settable screen, a phone by default.
namespace UnityEngine
{
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 401f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        internal static void Reset() { width = 1920; height = 1080; dpi = 401f; sleepTimeout = SleepTimeout.SystemSetting; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }
}
