// Stand-in for UnityEngine.SystemInfo (the Unity engine is not on this machine): this machine's operating system in Unity's wording.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // For example "Linux 6.1.0 64bit", as a Linux player reports it.
        public static string operatingSystem
        {
            get
            {
                Version v = Environment.OSVersion.Version;
                string name = OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "Mac OS X" : "Linux";
                return name + " " + v.Major + "." + v.Minor + "." + Math.Max(0, v.Build) + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
            }
        }
    }
}
