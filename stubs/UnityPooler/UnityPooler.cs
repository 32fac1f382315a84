// Stand-in for the UnityPooler plug-in (not on this machine): a working pool of inactive copies per prefab; handed-out copies sit under one movable container.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace UnityPooler
{
    public class PoolableGameObject : MonoBehaviour
    {
        public bool persistAcrossScenes;
        public bool useCap;
        public int capAmount = 100;
        // The prefab whose pool this copy belongs to (null on a prefab or an object made outside a pool).
        [NonSerialized] internal GameObject poolPrefab;

        // Where the copies handed out by Get are placed; made on first use, a root object of the current scene.
        public static Transform parentedContainter => GameObjectPool.Container;

        public static void SetParentedContainerParent(Transform parent, bool worldPositionStays) =>
            GameObjectPool.Container.SetParent(parent, worldPositionStays);

        public void PopulatePool(int amount) => GameObjectPool.PopulatePool(gameObject, amount);
        public PoolableGameObject Get() => GameObjectPool.Get(gameObject).GetComponent<PoolableGameObject>();
        public void Release() => GameObjectPool.Release(gameObject);
    }

    public static class GameObjectPool
    {
        sealed class Pool
        {
            internal readonly List<GameObject> idle = new List<GameObject>();
            internal readonly List<GameObject> handedOut = new List<GameObject>();
        }

        static readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>(ReferenceEqualityComparer.Instance);
        static Transform container;

        static GameObjectPool() => Engine.OnReset(() => { pools.Clear(); container = null; });

        internal static Transform Container
        {
            get
            {
                if (container == null) container = new GameObject("Pooled Objects").transform;
                return container;
            }
        }

        static Pool PoolOf(GameObject prefab)
        {
            if (!pools.TryGetValue(prefab, out Pool pool)) pools[prefab] = pool = new Pool();
            pool.idle.RemoveAll(go => go == null);
            pool.handedOut.RemoveAll(go => go == null);
            return pool;
        }

        // Makes inactive copies ready for Get.
        public static void PopulatePool(GameObject prefab, int amount)
        {
            Pool pool = PoolOf(prefab);
            for (int i = 0; i < amount; i++)
            {
                GameObject copy = MakeCopy(prefab);
                Park(copy);
                // A copy whose OnDisable releases itself is already back in the pool.
                if (!pool.idle.Contains(copy)) pool.idle.Add(copy);
            }
        }

        // An active copy under the container: an idle one if there is one, else (with a cap reached) the oldest one handed out, else a new one.
        public static GameObject Get(GameObject prefab)
        {
            Pool pool = PoolOf(prefab);
            PoolableGameObject settings = prefab.GetComponent<PoolableGameObject>();
            GameObject copy;
            if (pool.idle.Count > 0)
            {
                copy = pool.idle[0];
                pool.idle.RemoveAt(0);
            }
            else if (settings != null && settings.useCap && settings.capAmount > 0 && pool.handedOut.Count >= settings.capAmount)
            {
                copy = pool.handedOut[0];
                pool.handedOut.RemoveAt(0);
                copy.SetActive(false);
            }
            else copy = MakeCopy(prefab);
            copy.transform.SetParent(Container, true);
            copy.SetActive(true);
            pool.handedOut.Add(copy);
            return copy;
        }

        // Deactivates the object and takes it out of its parent; a pooled copy goes back to its pool.
        public static void Release(GameObject obj)
        {
            if (obj == null) return;
            Park(obj);
            PoolableGameObject poolable = obj.GetComponent<PoolableGameObject>();
            if (poolable == null || poolable.poolPrefab == null) return;
            Pool pool = PoolOf(poolable.poolPrefab);
            pool.handedOut.Remove(obj);
            if (!pool.idle.Contains(obj)) pool.idle.Add(obj);
        }

        static GameObject MakeCopy(GameObject prefab)
        {
            GameObject copy = UnityEngine.Object.Instantiate(prefab);
            copy.name = prefab.name;
            PoolableGameObject poolable = copy.GetComponent<PoolableGameObject>() ?? copy.AddComponent<PoolableGameObject>();
            poolable.poolPrefab = prefab;
            return copy;
        }

        static void Park(GameObject obj)
        {
            obj.SetActive(false);
            obj.transform.SetParent(null, true);
            PoolableGameObject poolable = obj.GetComponent<PoolableGameObject>();
            if (poolable != null && poolable.persistAcrossScenes) UnityEngine.Object.DontDestroyOnLoad(obj);
        }
    }
}
