// Stand-in engine internals: the loaded scenes, their root objects, and scene loads built from registered builders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal sealed class SceneData
    {
        static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name;
        internal int buildIndex = -1;
        internal bool loaded;
        internal readonly List<Transform> roots = new List<Transform>();
    }

    internal static class Scenes
    {
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active, building;
        internal static SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true }, assets = new SceneData { name = "Assets" };
        internal static int assetDepth;
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> buildOrder = new List<string>();
        static readonly List<Action> pending = new List<Action>();

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear(); builders.Clear(); buildOrder.Clear();
            active = null; building = null; assetDepth = 0;
            dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            assets = new SceneData { name = "Assets" };
        }

        // A new object becomes a root of the scene being built, of the prefab being built, or of the active scene.
        internal static void Place(GameObject go)
        {
            if (assetDepth > 0) { go.isAsset = true; AddRoot(go, assets); return; }
            if (building == null && active == null) active = NewScene("Untitled");
            AddRoot(go, building ?? active);
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            scene.roots.Add(go.transformComponent);
        }
        internal static void RemoveRoot(GameObject go) => go.sceneData?.roots.Remove(go.transformComponent);
        internal static List<Transform> RootTransforms(GameObject go) => go.sceneData.roots;

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.isAsset || root.sceneData == dontDestroy) return;
            RemoveRoot(root);
            AddRoot(root, dontDestroy);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var result = new List<GameObject>();
            void Walk(Transform t) { result.Add(t.gameObject); foreach (Transform c in t.children) Walk(c); }
            foreach (SceneData s in loaded.Concat(new[] { dontDestroy }))
                foreach (Transform root in s.roots.ToArray()) Walk(root);
            return result;
        }

        static SceneData NewScene(string name)
        {
            var scene = new SceneData { name = name, loaded = true, buildIndex = buildOrder.IndexOf(name) };
            loaded.Add(scene);
            return scene;
        }

        internal static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < buildOrder.Count ? buildOrder[buildIndex] : null;

        // Builds a scene now: its objects are made by the registered builder, then woken together.
        internal static SceneData LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in loaded.ToArray()) UnloadNow(s);
            SceneData scene = NewScene(name);
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            SceneData previous = building;
            building = scene;
            Lifecycle.Suspend();
            try
            {
                // A name with no registered builder still gives an empty, loaded scene that can
                // become the active one, whereas Unity logs an error and loads nothing for a scene
                // that is not in the build settings.
                if (builders.TryGetValue(name, out Action build)) build();
            }
            finally
            {
                building = previous;
                Lifecycle.Resume();
            }
            // Each load and unload prints a line, which Unity does not do.
            Engine.Print("[StandIn] scene loaded: " + name + " (" + mode + ")");
            SceneManager.RaiseLoaded(new Scene(scene), mode);
            return scene;
        }

        internal static void UnloadNow(SceneData scene)
        {
            if (!scene.loaded) return;
            foreach (Transform root in scene.roots.ToArray()) root.gameObject.DestroyNow();
            scene.loaded = false;
            loaded.Remove(scene);
            if (active == scene) active = loaded.FirstOrDefault();
            Engine.Print("[StandIn] scene unloaded: " + scene.name);
            SceneManager.RaiseUnloaded(new Scene(scene));
        }

        // Scene loads and unloads happen at the start of the next frame, as in Unity.
        internal static void Request(Action op) => pending.Add(op);
        internal static void ProcessPending()
        {
            Action[] ops = pending.ToArray();
            pending.Clear();
            foreach (Action op in ops) op();
        }
    }
}
