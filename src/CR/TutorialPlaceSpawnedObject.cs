using UnityEngine;

namespace CR
{
    /// <summary>
    /// Drag tutorial hand: while animate is on it moves from its place to target and back, again and
    /// again; turning animate off stops it.
    /// </summary>
    public class TutorialPlaceSpawnedObject : MonoBehaviour
    {
        public bool animate = true;
        public Transform target;
        public float moveTime = 1.5f;

        Vector3 startPos;
        float timer;

        void Start()
        {
            startPos = transform.position;
        }

        void Update()
        {
            if (!animate || target == null)
                return;

            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(startPos, target.position, Mathf.PingPong(timer / moveTime, 1f));
        }
    }
}
