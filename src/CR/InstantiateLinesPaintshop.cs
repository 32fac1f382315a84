/*
 * An edit-mode helper: while recalculate is ticked outside play mode, each editor Update deletes
 * every child of this object. It walks from the last index down so that removal does not shift the
 * indexes still to visit.
 */
using UnityEngine;

namespace CR
{
    [ExecuteInEditMode]
    public class InstantiateLinesPaintshop : MonoBehaviour
    {
        public bool recalculate;
        public GameObject linePrefab;
        public int numberOfLines = 15;

        void Update()
        {
            if (recalculate && !Application.isPlaying)
            {
                if (linePrefab == null)
                    return;

                Debug.Log(transform.childCount);
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    Debug.Log("destroying child");
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }
            }
        }
    }
}
