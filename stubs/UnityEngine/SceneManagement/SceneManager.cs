// Stand-in for UnityEngine.SceneManagement (the Unity engine is not on this machine): the loaded scenes, loads and unloads.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public int handle => data?.handle ?? 0;
        public bool IsValid() => data != null;
        public int rootCount => data?.roots.Count ?? 0;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.Select(t => t.gameObject).ToArray();

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object obj) => obj is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) => sceneLoaded?.Invoke(s, mode);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void ResetEvents() { sceneLoaded = null; sceneUnloaded = null; }

        public static int sceneCount => Scenes.loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(Scenes.loaded[index]);
        public static Scene GetActiveScene() => new Scene(Scenes.active);
        /// <summary>
        /// Only an exact scene name matches here, while Unity's GetSceneByName also accepts the
        /// scene's path as shown in the Build Settings.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(Scenes.loaded.FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scenes.active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(Scenes.NameOf(sceneBuildIndex), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Scenes.Request(() => { Scenes.LoadNow(sceneName, mode); op.Complete(); });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Scenes.Request(() => { if (scene.data != null) Scenes.UnloadNow(scene.data); op.Complete(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByName(Scenes.NameOf(sceneBuildIndex)));
    }
}
