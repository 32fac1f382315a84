/*
 * While animate is on, counts frame time up to a random limit from randomTimerMoveRange, then
 * restarts the count, draws a new limit and launches a z rotation tween that ping-pongs
 * numOfRotations times.
 */
using ELLEDEX;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// Idle wobble: while animate is on, the object rocks around z at random intervals.
    /// </summary>
    public class PingPongRotationInRandomTime : MonoBehaviour
    {
        public bool animate = true;
        public Vector2 randomTimerMoveRange = new Vector2(2f, 5f);
        public float rotationDestination = 15f;
        public float rotationTime = 0.2f;
        public int numOfRotations = 5;

        float timer;
        float maxTime;

        void Start()
        {
            maxTime = Random.Range(randomTimerMoveRange.x, randomTimerMoveRange.y);
        }

        void Update()
        {
            // Turning animate off pauses the count without resetting it, so it resumes where it
            // stopped.
            if (!animate)
                return;

            timer += Time.deltaTime;
            if (timer > maxTime)
            {
                timer = 0;
                maxTime = Random.Range(randomTimerMoveRange.x, randomTimerMoveRange.y);
                Tween.Launch(LeanTween.rotateZ(gameObject, rotationDestination, rotationTime).setLoopPingPong(numOfRotations));
            }
        }

        public void CancelTweens()
        {
            // Cancels every LeanTween on this object, not only the rotations.
            LeanTween.cancel(gameObject);
        }
    }
}
