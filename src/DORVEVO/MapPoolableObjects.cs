/*
 * Keeps a persistent registry of pooled prefabs, loaded through addressables and looked up by a
 * string code. Start makes one instance survive scene loads and waits up to 300 frames for the
 * addressables manager. It then fills pools for entries marked persistBetweenScenes and adds nine
 * persistent entries coded "1" to "9". Each later scene load fills the non-persistent entries
 * whose includedInScenes names that scene or is empty. Get takes an instance for a code from
 * GameObjectPool and records it in currentActive; Release removes it from that list and returns it
 * to the pool.
 */
using UnityEngine;
using UnityPooler;
using static DORVEVO.Constants.SceneNames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement;

namespace DORVEVO
{
    public class MapPoolableObjects : Singleton<MapPoolableObjects>
    {
        /// <summary>
        /// Set true once the addressables manager is found; Get refuses to hand out objects while
        /// it is false. It does not mean every pool has finished loading.
        /// </summary>
        public bool init;
        public List<PoolableObject> poolableObjects;
        /// <summary>
        /// Instances handed out by Get and not yet returned through Release.
        /// </summary>
        private List<GameObject> currentActive = new List<GameObject>();

        /// <summary>
        /// A second instance stops here and stays alive without persisting or subscribing to scene
        /// loads.
        /// </summary>
        IEnumerator Start()
        {
            //if another instance already exists then do nothing
            if (Singleton<MapPoolableObjects>.Instance != null && Singleton<MapPoolableObjects>.Instance != this)
                yield break;

            init = false;
            // DontDestroyOnLoad only applies to root objects, so the object is detached from its
            // parent first.
            transform.parent = null;
            Singleton<MapPoolableObjects>.Init();
            UnityEngine.Object.DontDestroyOnLoad(gameObject);

            // Subscribed before the wait below, and the handler does not check init.
            SceneManager.sceneLoaded += PopulateScenePoolableObjects;

            int count = 0;

            //300 frames until timeout
            while (Singleton<ELLEDEX.AddressablesManager>.Instance == null && count < 300)
            {
                count++;
                yield return null;
            }

            // The wait polls once per frame; after 300 frames without a manager, this logs, leaves
            // init false and stops.
            if (Singleton<ELLEDEX.AddressablesManager>.Instance == null)
            {
                Debug.LogError("Addressables Manager is Null!");
                yield break;
            }

            // Pools load asynchronously after this, so Get can still return null for an entry
            // until its own load finishes.
            init = true;
            int poolableCount = poolableObjects.Count;
            for (int i = 0; i < poolableCount; i++)
            {
                if (poolableObjects[i].persistBetweenScenes)
                {
                    poolableObjects[i].Populate();
                }
            }

            // Adds entries coded "1" to "9", each loading Prefabs/Globals/Number_i with one
            // starting instance and kept across scenes.
            for (int i = 1; i <= 9; i++)
            {
                PoolableObject n = new PoolableObject();
                n.persistBetweenScenes = true;
                n.code = i.ToString();
                n.resourcesPath = "Prefabs/Globals/Number_" + i.ToString();
                n.startingNumber = 1;
                poolableObjects.Add(n);
                n.Populate();
            }
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= PopulateScenePoolableObjects;
        }

        /// <summary>
        /// Persistent entries are skipped because Start already filled them. An entry with a null
        /// or empty includedInScenes fills on every scene load; otherwise it fills only on a name
        /// match. Example: with includedInScenes {X, Y} and scene Y loading, found becomes true at
        /// ii = 1 and Populate runs.
        /// </summary>
        public void PopulateScenePoolableObjects(Scene scene, LoadSceneMode loadMode)
        {
            int count = poolableObjects.Count;
            for (int i = 0; i < count; i++)
            {
                if (poolableObjects[i].persistBetweenScenes)
                {
                    continue;
                }

                if (poolableObjects[i].includedInScenes != null && poolableObjects[i].includedInScenes.Length > 0)
                {
                    int includedCount = poolableObjects[i].includedInScenes.Length;
                    bool found = false;
                    for (int ii = 0; ii < includedCount; ii++)
                    {
                        if(SceneNameEquals(scene, poolableObjects[i].includedInScenes[ii]))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        continue;
                    }
                }

                poolableObjects[i].Populate();
            }
        }

        /// <summary>
        /// Exact string comparison of the loaded scene's name with the name mapped from the enum
        /// value.
        /// </summary>
        private bool SceneNameEquals(Scene scene, SceneName name)
        {
            return scene.name.Equals(GetSceneFromEnum(name));
        }

        /// <summary>
        /// Linear search by code through the singleton's list. The first match wins, so a later
        /// entry with the same code is never reached. If the match's pool has not loaded, this
        /// returns null without logging.
        /// </summary>
        public GameObject Get(string prefabInstanceCode)
        {
            if (!init)
            {
                Debug.LogError("Poolables not init. Object not retrieved: " + prefabInstanceCode);
                return null;
            }

            for (int i = 0; i < Singleton<MapPoolableObjects>.Instance.poolableObjects.Count; i++)
            {
                if (Singleton<MapPoolableObjects>.Instance.poolableObjects[i].code.Equals(prefabInstanceCode))
                {
                    GameObject go = Singleton<MapPoolableObjects>.Instance.poolableObjects[i].Get();
                    if (go != null)
                    {
                        currentActive.Add(go);
                        return go;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            Debug.LogError("could not find object in map pooler with code: " + prefabInstanceCode);
            return null;
        }

        /// <summary>
        /// Logs and returns null when no object was obtained; if the object lacks T, GetComponent
        /// returns null without a log.
        /// </summary>
        public T Get<T>(string prefabInstanceCode) where T : Component
        {
            GameObject g = Get(prefabInstanceCode);
            if (g)
            {
                return g.GetComponent<T>();
            }
            else
            {
                Debug.LogError("could not find component in map pooler with code: " + prefabInstanceCode);
                return null;
            }
        }

        /// <summary>
        /// Removing an untracked object from the list does nothing, and the object is still
        /// released to the pool.
        /// </summary>
        public void Release(GameObject gameObject)
        {
            currentActive.Remove(gameObject);
            GameObjectPool.Release(gameObject);
        }

        /// <summary>
        /// The delay runs on the singleton instance; nothing happens when there is none.
        /// </summary>
        public void ReleaseAfterTime(ref GameObject gameObject, float time)
        {
            if (Singleton<MapPoolableObjects>.Instance != null)
            {               
                Singleton<MapPoolableObjects>.Instance.StartCoroutine(ReleaseAfterTimeCR(gameObject, time));
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by callers alter the tracking itself.
        /// </summary>
        public List<GameObject> GetCurrentActivePoolableObjects()
        {
            return currentActive;
        }

        IEnumerator ReleaseAfterTimeCR(GameObject gameObject, float time)
        {
            yield return new WaitForSeconds(time);
            Release(gameObject);
            // This clears only the coroutine's own copy of the reference.
            gameObject = null;
        }
    }


    /// <summary>
    /// One pool entry: where its prefab lives, how many instances to prebuild, and whether it
    /// persists or which scenes trigger loading.
    /// </summary>
    [System.Serializable]
    public class PoolableObject
    {
        public string code;
        public string resourcesPath;
        public int startingNumber;
        public bool persistBetweenScenes;
        public SceneName[] includedInScenes;

        private GameObject prefab;
        private bool init;

        internal void Populate()
        {
            // Example: resourcesPath "Prefabs/Globals/Number_3" becomes CurrentApp +
            // "/Addressable_Resources/Prefabs/Globals/Number_3.prefab".
            string fullPath = ELLEDEX.Constants.Apps.CurrentApp + "/Addressable_Resources/" + resourcesPath + ".prefab";
            // The load is asynchronous; OnPopulated finishes the setup, and persistBetweenScenes
            // is passed to the loader too.
            ELLEDEX.AddressablesManager.LoadAsset<GameObject>(fullPath, OnPopulated, persistBetweenScenes);
        }

        /// <summary>
        /// Only a successful load with a non-null prefab fills the pool and sets init; on failure
        /// init keeps its previous value.
        /// </summary>
        private void OnPopulated(IAsyncOperation<GameObject> op)
        {
            if(op.Status == AsyncOperationStatus.Succeeded)
            {
                prefab = op.Result;
                if (prefab == null)
                {
                    Debug.LogError("prefab could not be retrieved from addressables. Path might be wrong: " + ELLEDEX.Constants.Apps.CurrentApp + "/Addressable_Resources/" + resourcesPath + ".prefab");
                    return;
                }

                // The prefab must carry PoolableGameObject; the entry's flag is copied so pooled
                // instances share its scene lifetime.
                prefab.GetComponent<PoolableGameObject>().persistAcrossScenes = persistBetweenScenes;
                // Prebuilds startingNumber instances, for example one for each number entry.
                GameObjectPool.PopulatePool(prefab, startingNumber);
                init = true;
            }
            else
            {
                Debug.LogError("Could not populate pool with addressable gameobjects: " + ELLEDEX.Constants.Apps.CurrentApp + "/Addressable_Resources/" + resourcesPath + ".prefab");
            }
        }

        /// <summary>
        /// Returns null until OnPopulated has succeeded for this entry.
        /// </summary>
        internal GameObject Get()
        {
            if (!init)
            {
                return null;
            }

            GameObject go = GameObjectPool.Get(prefab.gameObject);
            return go;
        }

        /// <summary>
        /// Before the pool is loaded there is nothing to return to, so the call is ignored.
        /// </summary>
        internal void Release(GameObject gameObject)
        {
            if (!init)
            {
                return;
            }

            GameObjectPool.Release(gameObject);
        }

        /// <summary>
        /// The delay runs on the MapPoolableObjects singleton, because this class cannot run
        /// coroutines itself.
        /// </summary>
        internal void ReleaseAfterTime(GameObject gameObject, float time)
        {
            if (Singleton<MapPoolableObjects>.Instance != null)
            {
                Singleton<MapPoolableObjects>.Instance.StartCoroutine(ReleaseAfterTimeCR(gameObject, time));
            }
            else
            {
                return;
            }
        }

        internal IEnumerator ReleaseAfterTimeCR(GameObject gameObject, float time)
        {
            yield return new WaitForSeconds(time);
            Release(gameObject);
        }
    }
}
