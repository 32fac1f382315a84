// Stand-in for Addressables 0.x's static API (the package is not on this machine): loads, instances, labels and scenes resolved through the stand-in's asset store and scenes, finished a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.Exceptions;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Objects made by Addressables.Instantiate, which ReleaseInstance destroys.
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();

        static Addressables() => Engine.OnReset(() => instances.Clear());

        public static string RuntimePath => Path.Combine(Application.dataPath, "StreamingAssets", "aa");

        /// <summary>
        /// This stub loads no settings or catalog and succeeds a frame later with a null result,
        /// while Addressables reads its runtime data here before loads can resolve.
        /// </summary>
        public static IAsyncOperation Initialize()
        {
            var op = new AsyncOp<object>("Initialize");
            OpRunner.Later(() => op.Succeed(null));
            return op;
        }

        public static IAsyncOperation<TObject> LoadAsset<TObject>(object key) where TObject : class
        {
            var op = new AsyncOp<TObject>(key);
            OpRunner.Later(() =>
            {
                string address = Address(key);
                if (Find(address, typeof(TObject)) is TObject found) op.Succeed(found);
                else Fail(op, key);
            });
            return op;
        }

        // Every asset under a label (or at an address), each handed to callback as it loads, then the list.
        public static IAsyncOperation<IList<TObject>> LoadAssets<TObject>(object key, Action<IAsyncOperation<TObject>> callback) where TObject : class
        {
            var op = new AsyncOp<IList<TObject>>(key);
            OpRunner.Later(() =>
            {
                string address = Address(key);
                List<Object> sources = address == null ? null : Assets.Label(address);
                if (sources == null && !(key is AssetLabelReference)) sources = new List<Object> { Find(address, typeof(TObject)) };
                var items = (sources ?? new List<Object>()).Select(o => As(o, typeof(TObject)) as TObject).Where(o => o != null).ToList();
                if (items.Count == 0) { Fail(op, key); return; }
                foreach (TObject item in items)
                {
                    var itemOp = new AsyncOp<TObject>(key);
                    itemOp.Succeed(item);
                    if (callback != null)
                    {
                        try { callback(itemOp); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
                }
                op.Succeed(items);
            });
            return op;
        }

        public static IAsyncOperation<TObject> Instantiate<TObject>(object key, Transform parent = null, bool instantiateInWorldSpace = false) where TObject : Object
            => InstantiateOp<TObject>(key, prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace));

        public static IAsyncOperation<TObject> Instantiate<TObject>(object key, Vector3 position, Quaternion rotation, Transform parent = null) where TObject : Object
            => InstantiateOp<TObject>(key, prefab => Object.Instantiate(prefab, position, rotation, parent));

        static IAsyncOperation<TObject> InstantiateOp<TObject>(object key, Func<GameObject, GameObject> clone) where TObject : Object
        {
            var op = new AsyncOp<TObject>(key);
            OpRunner.Later(() =>
            {
                string address = Address(key);
                GameObject prefab = Assets.Resolve(address, typeof(GameObject)) as GameObject;
                if (prefab == null && typeof(Component).IsAssignableFrom(typeof(TObject)))
                    prefab = (Assets.Resolve(address, typeof(TObject)) as Component)?.gameObject;
                if (prefab == null) { Fail(op, key); return; }
                GameObject copy = clone(prefab);
                if (!(As(copy, typeof(TObject)) is TObject result))
                {
                    Object.DestroyImmediate(copy);
                    Fail(op, key);
                    return;
                }
                instances.Add(copy);
                op.Succeed(result);
            });
            return op;
        }

        // Destroys an object made by Addressables.Instantiate; anything else is left alone.
        public static bool ReleaseInstance(Object instance, float delay = 0f)
        {
            GameObject go = instance as GameObject ?? (instance as Component)?.gameObject;
            if (ReferenceEquals(go, null) || !instances.Remove(go)) return false;
            Object.Destroy(go, delay);
            return true;
        }

        // Assets stay in the stand-in's store for the whole run, so there is nothing to unload.
        public static void ReleaseAsset<TObject>(TObject asset) where TObject : class { }

        // Everything is local here: no bundles to download, so a key completes a frame later.
        public static IAsyncOperation<IList<object>> PreloadDependencies(object key)
        {
            var op = new AsyncOp<IList<object>>(key);
            OpRunner.Later(() =>
            {
                if (string.IsNullOrEmpty(Address(key))) Fail(op, key);
                else op.Succeed(new List<object>());
            });
            return op;
        }

        // A scene address loads like SceneManager.LoadSceneAsync: at the start of the next frame, from its registered builder (none: an empty scene).
        public static IAsyncOperation<Scene> LoadScene(object key, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            var op = new AsyncOp<Scene>(key);
            string address = Address(key);
            if (string.IsNullOrEmpty(address)) { OpRunner.Later(() => Fail(op, key)); return op; }
            string sceneName = SceneName(address);
            Scenes.Request(() => op.Succeed(new Scene(Scenes.LoadNow(sceneName, loadMode))));
            return op;
        }

        public static IAsyncOperation<Scene> LoadScene(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single)
            => LoadScene((object)location, loadMode);

        public static IAsyncOperation<Scene> UnloadScene(Scene scene)
        {
            var op = new AsyncOp<Scene>(scene.name);
            SceneData data = scene.data;
            Scenes.Request(() =>
            {
                if (data == null || !data.loaded) { op.Fail(new ArgumentException("Scene is not loaded.")); return; }
                Scenes.UnloadNow(data);
                op.Succeed(scene);
            });
            return op;
        }

        // The address a key stands for: a string, an AssetReference's key, a label, or a location's address.
        static string Address(object key)
        {
            switch (key)
            {
                case null: return null;
                case string s: return s;
                case AssetReference r: return r.RuntimeKey as string ?? r.RuntimeKey?.ToString();
                case AssetLabelReference l: return l.labelString;
                case IResourceLocation loc: return string.IsNullOrEmpty(loc.PrimaryKey) ? loc.InternalId : loc.PrimaryKey;
                default: return key.ToString();
            }
        }

        static string SceneName(string address)
        {
            if (Scenes.builders.ContainsKey(address)) return address;
            return address.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(address) : address;
        }

        // An asset asked for as a base type (Object) is the file's main asset type, guessed from its extension.
        static readonly (string ext, string type)[] MainAssetTypes =
        {
            (".svg", "SVGImporter.SVGAsset"), (".png", "UnityEngine.Texture2D"), (".jpg", "UnityEngine.Texture2D"),
            (".jpeg", "UnityEngine.Texture2D"), (".wav", "UnityEngine.AudioClip"), (".mp3", "UnityEngine.AudioClip"),
            (".ogg", "UnityEngine.AudioClip"),
        };

        static Object Find(string address, Type type)
        {
            if (string.IsNullOrEmpty(address)) return null;
            Object found = Assets.Resolve(address, type);
            if (found != null) return found;
            string ext = Path.GetExtension(address).ToLowerInvariant();
            foreach (var (e, name) in MainAssetTypes)
            {
                Type main = e == ext ? typeof(Object).Assembly.GetType(name) : null;
                if (main != null && main != type && type.IsAssignableFrom(main)) return Assets.Resolve(address, main);
            }
            return null;
        }

        static Object As(Object obj, Type type)
        {
            if (Object.IsNull(obj)) return null;
            if (type.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static void Fail<T>(AsyncOp<T> op, object key)
        {
            Engine.Print("[StandIn] Addressables: nothing at key '" + Address(key) + "'");
            op.Fail(new InvalidKeyException(Address(key)));
        }
    }
}
