using UnityEngine;

namespace CR
{
    /// <summary>
    /// A dirt bubble on the car; with autoClean it shrinks away by itself.
    /// </summary>
    public class ShowerBubbleSpawned : MonoBehaviour
    {
        public bool autoClean;
        public float cleanTime = 0.5f;

        void Update()
        {
            if (!autoClean)
                return;

            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime / cleanTime);
            if (transform.localScale == Vector3.zero)
                Destroy(gameObject);
        }
    }
}
