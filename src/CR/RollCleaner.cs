using System.Collections.Generic;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// The carwash roll: keeps the dirt bubbles under it that are still to clean.
    /// </summary>
    public class RollCleaner : MonoBehaviour
    {
        public List<GameObject> visibleBubbles = new List<GameObject>();

        void Update()
        {
            visibleBubbles.Clear();
            foreach (ShowerBubbleSpawned bubble in GetComponentsInChildren<ShowerBubbleSpawned>())
                visibleBubbles.Add(bubble.gameObject);
        }
    }
}
