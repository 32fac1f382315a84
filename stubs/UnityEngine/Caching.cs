// Stand-in for UnityEngine.Caching (the Unity engine is not on this machine): one cache folder for downloaded bundles, under the persistent data folder.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        public static void GetAllCachePaths(List<string> cachePaths)
        {
            string path = Path.Combine(Application.persistentDataPath, "UnityCache", "Shared");
            Directory.CreateDirectory(path);
            cachePaths.Add(path);
        }
    }
}
