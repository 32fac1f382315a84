// Stand-in for UnityEngine.Application (the Unity engine is not on this machine): a desktop player whose data folders the host or a test sets.
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, tvOS = 31 }
    public enum SystemLanguage { English = 10, Unknown = 42 }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        static Application() => Reset(null);

        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// Fixed to LinuxPlayer, whereas Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string identifier => "com.examplestudio.games.evralioworld";
        public static string bundleIdentifier => identifier;
        public static string installerName => "";
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get; private set; }
        public static string persistentDataPath { get; private set; }

        internal static void Reset(string folder)
        {
            OpenedUrls.Clear();
            targetFrameRate = -1;
            folder = folder ?? Path.Combine(Path.GetTempPath(), "standin-player");
            persistentDataPath = Path.Combine(folder, "persistent");
            dataPath = Path.Combine(folder, "Data");
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(dataPath);
        }

        /// <summary>
        /// Only records and prints the URL; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Engine.Print("[StandIn] OpenURL " + url);
        }

        /// <summary>
        /// Only prints; unlike Unity, the program keeps running.
        /// </summary>
        public static void Quit() => Engine.Print("[StandIn] Application.Quit");
    }
}
