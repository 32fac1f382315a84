using System.Collections.Generic;
using ELLEDEX.Functions;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// Drops SpawnedDrop objects under the shower head every dropTime while animate, and takes back
    /// the ones that leave the screen to drop them again. It works out the screen's extents each
    /// frame, which the drops test themselves against.
    /// </summary>
    public class RainMaker : MonoBehaviour
    {
        public bool animate;
        public SpawnedDrop dropPrefab;
        public float dropTime = 0.05f;
        public float spawnWidth = 0.5f;

        readonly Queue<GameObject> freeDrops = new Queue<GameObject>();
        int dropCount;
        float timer;

        void Update()
        {
            ScreenInfo.Calculate();

            if (!animate)
                return;

            timer += Time.deltaTime;
            if (timer < dropTime)
                return;
            timer = 0f;

            GameObject drop = freeDrops.Count > 0 ? freeDrops.Dequeue() : NewDrop();
            drop.transform.position = transform.position + transform.right * Random.Range(-spawnWidth, spawnWidth);
            drop.transform.rotation = transform.rotation;
            drop.SetActive(true);
        }

        GameObject NewDrop()
        {
            SpawnedDrop drop = Instantiate(dropPrefab);
            drop.rainMaker = this;
            drop.index = dropCount++;
            return drop.gameObject;
        }

        public void ResetDrop(GameObject drop)
        {
            drop.SetActive(false);
            freeDrops.Enqueue(drop);
        }
    }
}
