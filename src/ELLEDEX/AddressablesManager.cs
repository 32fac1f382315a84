/*
 * Static front end over the Addressables API that keeps lists of what has been loaded so it can be
 * released in bulk. The asset and instance loaders pass straight to Addressables and, when the
 * singleton instance exists, subscribe their own handler before the caller's, so a successful
 * result is already in loadedObjects, loadedObjectsPersistent or loadedInstances when the caller
 * sees it. Scene loads are recorded in loadedScenes the same way. The release and unload methods
 * walk these lists from the end, hand each entry back to Addressables and remove it. Start runs
 * Addressables initialization and fires OnAddressablesInitialized once when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;

namespace ELLEDEX
{
    public class AddressablesManager : Singleton<AddressablesManager>
    {
        [System.Serializable]
        public class AddressableLoadedObjectData
        {
            public string name;
            public UnityEngine.Object addressable;
            public bool isPersistent;

            public AddressableLoadedObjectData(UnityEngine.Object addressable, string name, bool isPersistent)
            {
                this.name = name;
                this.addressable = addressable;
                this.isPersistent = isPersistent;
            }
        }

        /// <summary>
        /// Invoked once after initialization and then cleared, so handlers added afterwards are not
        /// called unless Initialize runs again.
        /// </summary>
        public static System.Action OnAddressablesInitialized;

        /// <summary>
        /// Objects that UnloadAllScenes destroys and removes when asked to unload all assets.
        /// </summary>
        public static List<GameObject> dontDestroyOnLoadGameObjects = new List<GameObject>();

        #region Loaded Objects
        /// <summary>
        /// Static so callers can check readiness without the instance; false until
        /// Addressables.Initialize completes.
        /// </summary>
        public static bool IsAddressablesInitialized = false;
        public List<AddressableLoadedObjectData> loadedObjects = new List<AddressableLoadedObjectData>();
        public List<AddressableLoadedObjectData> loadedObjectsPersistent = new List<AddressableLoadedObjectData>();
        /// <summary>
        /// Instances from Instantiate, released through ReleaseInstance by the unload methods.
        /// </summary>
        public List<UnityEngine.Object> loadedInstances = new List<UnityEngine.Object>();
        public List<UnityEngine.SceneManagement.Scene> loadedScenes = new List<Scene>();
        /// <summary>
        /// Filled by OnSceneRetrieved, that is by the AssetReference and location overloads of
        /// LoadScene; ReleaseInstance removes entries by object name.
        /// </summary>
        public List<string> loadedSceneNames = new List<string>();
        #endregion

        #region region INIT ADDRESSABLES
        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(Initialize());
        }

        IEnumerator Initialize()
        {
            IsAddressablesInitialized = false;
            // Yielding the init operation waits for it to finish before the flag is set.
            yield return Addressables.Initialize();
            IsAddressablesInitialized = true;
            if (OnAddressablesInitialized != null)
            {
                OnAddressablesInitialized();
                OnAddressablesInitialized = null;
            }
        }

        #endregion

        #region RELEASE ADDRESABLE
        /// <summary>
        /// Finds entries in both lists whose object has the same hash code as key and, for each
        /// match, releases key through Addressables and removes the entry, so a key tracked twice
        /// is released twice. A null key or a missing instance does nothing. The loops run
        /// backwards so RemoveAt does not shift entries not yet visited.
        /// </summary>
        public static void ReleaseAsset<TObject>(TObject key) where TObject : UnityEngine.Object
        {
            if (key != null && Singleton<AddressablesManager>.Instance != null)
            {
                // search and release non persistent
                int count = Singleton<AddressablesManager>.Instance.loadedObjects.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    if (Singleton<AddressablesManager>.Instance.loadedObjects[i].addressable.GetHashCode().Equals(key.GetHashCode()))
                    {
                        UnityEngine.AddressableAssets.Addressables.ReleaseAsset(key);
                        Singleton<AddressablesManager>.Instance.loadedObjects.RemoveAt(i);
                    }
                }

                // search and release persistent
                count = Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    if (Singleton<AddressablesManager>.Instance.loadedObjectsPersistent[i].addressable.GetHashCode().Equals(key.GetHashCode()))
                    {
                        UnityEngine.AddressableAssets.Addressables.ReleaseAsset(key);
                        Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Sweeps both lists by exact, case-sensitive name, releasing each matching entry's own
        /// object and removing it. Every entry with that name goes, so two loads of 'Logo' are both
        /// released.
        /// </summary>
        public static void ReleaseAsset(string name)
        {
            if (name != null && Singleton<AddressablesManager>.Instance != null)
            {
                // search and release non persistent
                int count = Singleton<AddressablesManager>.Instance.loadedObjects.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    if (Singleton<AddressablesManager>.Instance.loadedObjects[i].name.Equals(name))
                    {
                        UnityEngine.AddressableAssets.Addressables.ReleaseAsset(Singleton<AddressablesManager>.Instance.loadedObjects[i].addressable);
                        Singleton<AddressablesManager>.Instance.loadedObjects.RemoveAt(i);
                    }
                }

                // search and release persistent
                count = Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    if (Singleton<AddressablesManager>.Instance.loadedObjectsPersistent[i].name.Equals(name))
                    {
                        UnityEngine.AddressableAssets.Addressables.ReleaseAsset(Singleton<AddressablesManager>.Instance.loadedObjectsPersistent[i].addressable);
                        Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Index into loadedObjects only; an index at or past the count does nothing.
        /// </summary>
        public static void ReleaseAssetAt(int index)
        {
            if (Singleton<AddressablesManager>.Instance != null
                && Singleton<AddressablesManager>.Instance.loadedObjects.Count > index)
            {
                UnityEngine.AddressableAssets.Addressables.ReleaseAsset(Singleton<AddressablesManager>.Instance.loadedObjects[index].addressable);
                Singleton<AddressablesManager>.Instance.loadedObjects.RemoveAt(index);
            }
        }

        /// <summary>
        /// Persistent-list counterpart of ReleaseAssetAt.
        /// </summary>
        public static void ReleaseAssetPersistentAt(int index)
        {
            if (Singleton<AddressablesManager>.Instance != null
                && Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Count > index)
            {
                UnityEngine.AddressableAssets.Addressables.ReleaseAsset(Singleton<AddressablesManager>.Instance.loadedObjectsPersistent[index].addressable);
                Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.RemoveAt(index);
            }
        }

        /// <summary>
        /// Checks that the record is still listed, then releases by its object. That goes through
        /// the hash-matching sweep above, so other entries for the same object are dropped too.
        /// </summary>
        public static void ReleaseAsset(AddressableLoadedObjectData addressableData)
        {
            if (addressableData != null && Singleton<AddressablesManager>.Instance != null)
            {
                if (Singleton<AddressablesManager>.Instance.loadedObjects.Contains(addressableData))
                {
                    ReleaseAsset(addressableData.addressable);
                }
                else if (Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Contains(addressableData))
                {
                    ReleaseAsset(addressableData.addressable);
                }
            }
        }

        // similar to dispose
        public static void ReleaseInstance<TObject>(TObject key) where TObject : UnityEngine.Object
        {
            // When the instance exists, removes the key from loadedInstances and one entry equal
            // to its name from loadedSceneNames. Addressables.ReleaseInstance is then called
            // either way, including for null or untracked keys.
            if (key != null && Singleton<AddressablesManager>.Instance != null)
            {
                Singleton<AddressablesManager>.Instance.loadedSceneNames.Remove(key.name);
                Singleton<AddressablesManager>.Instance.loadedInstances.Remove(key);
            }

            UnityEngine.AddressableAssets.Addressables.ReleaseInstance(key);
        }


        #endregion

        #region ASSETS OPERATIONS
        /// <summary>
        /// Starts a dependency download for the reference and hooks the callback; for a null
        /// reference it logs an error and returns null. Nothing is added to the tracking lists.
        /// </summary>
        public static IAsyncOperation PreloadDependencies(AssetReference assetReference, System.Action<IAsyncOperation> OnCompleted)
        {
            if (assetReference != null)
            {
                IAsyncOperation loadOp = UnityEngine.AddressableAssets.Addressables.PreloadDependencies(assetReference);

                if (OnCompleted != null)
                {
                    loadOp.Completed += OnCompleted;
                }

                    return loadOp;
            }

            Debug.LogError("asset reference not found");
            return null;
        }

        /// <summary>
        /// String-address variant with the same null handling.
        /// </summary>
        public static IAsyncOperation PreloadDependencies(string address, System.Action<IAsyncOperation> OnCompleted)
        {
            if (address != null)
            {
                IAsyncOperation loadOp = UnityEngine.AddressableAssets.Addressables.PreloadDependencies(address);

                if (OnCompleted != null)
                {
                    loadOp.Completed += OnCompleted;
                }

                return loadOp;
            }

            Debug.LogError("asset reference not found");
            return null;
        }


        /// <summary>
        /// Loads one asset by address or AssetReference. The result is tracked (persistent or not)
        /// before the caller's callback runs.
        /// </summary>
        public static IAsyncOperation<TObject> LoadAsset<TObject>(object key, System.Action<IAsyncOperation<TObject>> OnCompleted = null, bool persistent = false) where TObject : UnityEngine.Object
        {
            IAsyncOperation<TObject> loadOp = UnityEngine.AddressableAssets.Addressables.LoadAsset<TObject>(key);

            // With no singleton instance the load still runs but is not tracked, so the release
            // methods will not find it.
            if (Singleton<AddressablesManager>.Instance != null)
            {
                // The flag picks the list; persistent entries survive
                // UnloadNotPersistentLoadedAssets.
                if (persistent)
                {
                    loadOp.Completed += Singleton<AddressablesManager>.Instance.OnAddressablePersistentAssetLoaded;
                }
                else
                {
                    loadOp.Completed += Singleton<AddressablesManager>.Instance.OnAddressableAssetLoaded;
                }
            }

            if (OnCompleted != null)
            {
                loadOp.Completed += OnCompleted;
            }

            return loadOp;
        }

        /// <summary>
        /// Loads every asset of an address or label; each one is tracked before perItem runs.
        /// </summary>
        public static IAsyncOperation<IList<TObject>> LoadAssets<TObject>(object key, System.Action<IAsyncOperation<TObject>> perItem, System.Action<IAsyncOperation<IList<TObject>>> OnCompleted) where TObject : UnityEngine.Object
        {
            // Per-item tracking always goes to the non-persistent list, so these assets are
            // dropped by UnloadNotPersistentLoadedAssets.
            IAsyncOperation<IList<TObject>> loadOp = UnityEngine.AddressableAssets.Addressables.LoadAssets<TObject>(key, (IAsyncOperation<TObject> itemOp) =>
            {
                if (Singleton<AddressablesManager>.Instance != null)
                {
                    Singleton<AddressablesManager>.Instance.OnAddressableAssetLoaded(itemOp);
                }

                if (perItem != null)
                {
                    perItem(itemOp);
                }
            });

            if (OnCompleted != null)
            {
                loadOp.Completed += OnCompleted;
            }

            return loadOp;
        }

        /// <summary>
        /// Instantiates the prefab at an address; the instance is tracked before the caller's
        /// callback runs.
        /// </summary>
        public static IAsyncOperation<TObject> Instantiate<TObject>(object key, System.Action<IAsyncOperation<TObject>> OnCompleted = null, Transform parent = null) where TObject : UnityEngine.Object
        {
            // Instances go to loadedInstances and are released through ReleaseInstance, not
            // ReleaseAsset.
            IAsyncOperation<TObject> instantiateOp = UnityEngine.AddressableAssets.Addressables.Instantiate<TObject>(key, parent);

            if (Singleton<AddressablesManager>.Instance != null)
            {
                instantiateOp.Completed += Singleton<AddressablesManager>.Instance.OnAddressableInstanceRetrieved;
            }

            if (OnCompleted != null)
            {
                instantiateOp.Completed += OnCompleted;
            }

            return instantiateOp;
        }

        #endregion

        #region SCENES OPERATIONS

        // LOAD SCENE
        public static IAsyncOperation<Scene> LoadScene(object key, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            var loadScene = UnityEngine.AddressableAssets.Addressables.LoadScene(key, loadMode);

            if (Singleton<AddressablesManager>.Instance != null)
            {
                // This overload records the scene through OnNewSceneLoaded, which adds it to
                // loadedScenes but not to loadedSceneNames, unlike the other two overloads.
                loadScene.Completed += Singleton<AddressablesManager>.Instance.OnNewSceneLoaded;
            }
            
            return loadScene;
        }

        /// <summary>
        /// A null reference logs an error and returns null. A successful load adds the scene to
        /// both loadedScenes and loadedSceneNames.
        /// </summary>
        public static IAsyncOperation<Scene> LoadScene(AssetReference assetReference, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            if (assetReference != null)
            {
                var loadScene = UnityEngine.AddressableAssets.Addressables.LoadScene(assetReference, loadMode);

                if (Singleton<AddressablesManager>.Instance != null)
                {
                    loadScene.Completed += Singleton<AddressablesManager>.Instance.OnSceneRetrieved;
                }

                return loadScene;
            }
            
            Debug.LogError("No asset reference found");
            return null;
        }

        public static IAsyncOperation<Scene> LoadScene(IResourceLocation location, LoadSceneMode loadMode = LoadSceneMode.Single)
        {
            var loadScene = UnityEngine.AddressableAssets.Addressables.LoadScene(location, loadMode);

            if (Singleton<AddressablesManager>.Instance != null)
            {
                loadScene.Completed += Singleton<AddressablesManager>.Instance.OnSceneRetrieved;
            }

            return loadScene;
        }

        /// <summary>
        /// Optionally releases every tracked asset and instance, persistent ones included. It then
        /// drops the scene from loadedScenes and asks Addressables to unload it; this method does
        /// not itself touch loadedSceneNames.
        /// </summary>
        public static IAsyncOperation<Scene> UnloadScene (Scene scene, bool removeAllLoadedAssets = false)
        {
            if (Singleton<AddressablesManager>.Instance != null)
            {
                // remove all assets
                if (removeAllLoadedAssets)
                {
                    Singleton<AddressablesManager>.Instance.UnloadAllLoadedAssets();
                }

                Singleton<AddressablesManager>.Instance.loadedScenes.Remove(scene);
            }

            var op = UnityEngine.AddressableAssets.Addressables.UnloadScene(scene);

            return op;
        }

        #endregion

        #region HELPERS
        /// <summary>
        /// Keeps the text after the last '/' and then the part before the last '.'. For example,
        /// 'A/B/icon.png' gives 'icon' and 'a.b.c' gives 'b'; a name with neither character is
        /// returned unchanged.
        /// </summary>
        public static string GetNameWithoutPathOrExtensions(string name)
        {
            string res = name;
            string[] split = res.Split('/');
            if (split != null && split.Length >= 2)
            {
                res = split[split.Length - 1];
            }

            split = res.Split('.');
            if (split != null && split.Length >= 2)
            {
                res = split[split.Length - 2];
            }

            return res;
        }

        #endregion

        #region CALLBACKS
        /// <summary>
        /// Logs the scene name under a filter and adds the scene to loadedScenes.
        /// </summary>
        public void OnNewSceneLoaded(IAsyncOperation<Scene> op)
        {
            if (Singleton<AddressablesManager>.Instance)
            {
                var scene = op.Result;

                ConsoleProDebug.LogToFilter("Finish scene loading! Scene is: " + scene.name, "Player");

                if (Singleton<AddressablesManager>.Instance != null)
                {
                    Singleton<AddressablesManager>.Instance.loadedScenes.Add(scene);
                }
            }
        }

        /// <summary>
        /// The name is taken from the loaded object, so name lookups match that and not the address
        /// it was loaded by. Failed loads are not recorded.
        /// </summary>
        public void OnAddressableAssetLoaded<TObject>(IAsyncOperation<TObject> operation) where TObject : UnityEngine.Object
        {
            if (Singleton<AddressablesManager>.Instance != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                AddressableLoadedObjectData loadedObjectData = new AddressableLoadedObjectData(operation.Result, operation.Result.name, false);

                Singleton<AddressablesManager>.Instance.loadedObjects.Add(loadedObjectData);
            }
        }

        /// <summary>
        /// Same as above for the persistent list, but a failed load or a missing instance logs an
        /// error instead of passing silently.
        /// </summary>
        public void OnAddressablePersistentAssetLoaded<TObject>(IAsyncOperation<TObject> operation) where TObject : UnityEngine.Object
        {
            if (Singleton<AddressablesManager>.Instance != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                AddressableLoadedObjectData loadedObjectData = new AddressableLoadedObjectData(operation.Result, operation.Result.name, true);
               
                Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Add(loadedObjectData);
            }
            else
            {
                Debug.LogError("OBJECT NOT ADDED!");
            }

        }

        public void OnAddressableInstanceRetrieved<TObject>(IAsyncOperation<TObject> operation) where TObject : UnityEngine.Object
        {
            // Only successful instantiations are recorded.
            if (Singleton<AddressablesManager>.Instance != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                Singleton<AddressablesManager>.Instance.loadedInstances.Add(operation.Result);
            }
        }

        public void OnSceneRetrieved(IAsyncOperation<Scene> operation)
        {
            // Unlike OnNewSceneLoaded, checks the status first and also records the scene's name.
            if (operation.Status == AsyncOperationStatus.Succeeded
                && Singleton<AddressablesManager>.Instance != null)
            {
                Singleton<AddressablesManager>.Instance.loadedScenes.Add(operation.Result);
                Singleton<AddressablesManager>.Instance.loadedSceneNames.Add(operation.Result.name);
            }
        }
        #endregion

        #region UNLOAD METHODS
        /// <summary>
        /// With unloadAllAssets set, it first destroys and clears dontDestroyOnLoadGameObjects and
        /// releases every tracked asset. It then unloads each tracked scene from the last, and
        /// UnloadScene removes each one from loadedScenes as it goes. Passing the flag on makes
        /// each UnloadScene repeat the release, which then finds the lists already empty.
        /// </summary>
        public void UnloadAllScenes(bool unloadAllAssets = false)
        {
            int count = dontDestroyOnLoadGameObjects.Count;
            if (unloadAllAssets)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    // Unity defers the actual destruction to the end of the frame, while the list
                    // entry is removed immediately.
                    Destroy(dontDestroyOnLoadGameObjects[i]);
                    dontDestroyOnLoadGameObjects.RemoveAt(i);
                }

                Singleton<AddressablesManager>.Instance.UnloadAllLoadedAssets();
            }

            count = loadedScenes.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                UnloadScene(loadedScenes[i], unloadAllAssets);
            }
        }

        /// <summary>
        /// Releases every tracked instance, then every non-persistent asset by index from the end,
        /// and leaves loadedObjectsPersistent as it is. ReleaseInstance removes each instance from
        /// the list, so the backward loop visits each index once.
        /// </summary>
        public void UnloadNotPersistentLoadedAssets()
        {
            int count = loadedInstances.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                ReleaseInstance(loadedInstances[i]);
            }

            count = Singleton<AddressablesManager>.Instance.loadedObjects.Count;
            for (int i = Singleton<AddressablesManager>.Instance.loadedObjects.Count - 1; i >= 0; i--)
            {
                ReleaseAssetAt(i);
            }
        }

        /// <summary>
        /// Like UnloadNotPersistentLoadedAssets, but also empties the persistent list.
        /// </summary>
        public void UnloadAllLoadedAssets()
        {
            int count = loadedInstances.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                ReleaseInstance(loadedInstances[i]);
            }

            count = Singleton<AddressablesManager>.Instance.loadedObjects.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                ReleaseAssetAt(i);
            }
            count = Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                ReleaseAssetPersistentAt(i);
            }

        }

        #endregion

        #region LOADED OBJECTS OPERATIONS
        /// <summary>
        /// Strips a path and one extension in the same way as GetNameWithoutPathOrExtensions, so
        /// 'UI/icon.png' searches for 'icon'. Returns the last matching index in loadedObjects,
        /// otherwise in loadedObjectsPersistent, otherwise -1. The returned index does not say
        /// which list it belongs to.
        /// </summary>
        public int FindIndex (string name)
        {
            int count = Singleton<AddressablesManager>.Instance.loadedObjects.Count;

            string nameToSearch = name;
            if (name.Contains("/"))
            {
                string[] split = name.Split('/');
                nameToSearch = split[split.Length - 1];
            }
            if (nameToSearch.Contains("."))
            {
                string[] split = nameToSearch.Split('.');
                nameToSearch = split[split.Length - 2];
            }

            for (int i = count-1; i >= 0; i--)
            {
                if (Singleton<AddressablesManager>.Instance.loadedObjects[i].name.Equals(nameToSearch))
                {
                    return i;
                }
            }

            count = Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (Singleton<AddressablesManager>.Instance.loadedObjectsPersistent[i].name.Equals(nameToSearch))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Exact name match in either list; unlike FindIndex, the argument is not stripped of a
        /// path or extension.
        /// </summary>
        public bool Contains(string randomBG)
        {
            int count = Singleton<AddressablesManager>.Instance.loadedObjects.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (Singleton<AddressablesManager>.Instance.loadedObjects[i].name.Equals(randomBG))
                {
                    return true;
                }
            }

            count = Singleton<AddressablesManager>.Instance.loadedObjectsPersistent.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                if (Singleton<AddressablesManager>.Instance.loadedObjectsPersistent[i].name.Equals(randomBG))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the exact scene name tested below releases everything, persistent assets included.
        /// Any other name, including the empty default, keeps persistent assets and releases the
        /// rest.
        /// </summary>
        public void UnloadDataOnSceneLoaded(string sceneName = "")
        {
            // unload everything on the game selection scene
            if (sceneName == "JALRITO_Game_Selection")
            {
                UnloadAllLoadedAssets();
            }
            else
            {
                UnloadNotPersistentLoadedAssets();
            }
        } 

        #endregion
    }
}
