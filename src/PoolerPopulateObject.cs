/*
 * Prefills a UnityPooler pool for one prefab at Start, then hands out and takes back instances,
 * keeping its own list of the instances it gave out.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolerPopulateObject : MonoBehaviour
{
    public GameObject prefab;
    public int numberToPopulate = 10;
    private List<GameObject> _createdObjs = new List<GameObject>();

    void Start()
    {
        UnityPooler.GameObjectPool.PopulatePool(prefab, numberToPopulate);
    }

    public GameObject InstantiateObject(Vector2 pos)
    {
        var obj = UnityPooler.GameObjectPool.Get(prefab);
        obj.transform.position = (Vector3)pos;

        // A recycled instance may come back from the pool again, so the check keeps it from being
        // listed twice.
        if (!_createdObjs.Contains(obj))
        {
            _createdObjs.Add(obj);
        }
        return obj;
    }

    public void ReleaseObject(GameObject obj)
    {
        // Only instances in this list are released; any other object only logs an error and is
        // left as it is.
        for(int i = 0; i < _createdObjs.Count; i++)
        {
            if(_createdObjs[i].Equals(obj))
            {
                UnityPooler.GameObjectPool.Release(_createdObjs[i]);
                _createdObjs.RemoveAt(i);
                return;
            }
        }
        Debug.LogError("Not foung bubble");
    }
}
