/*
 * Moves a follower along a 3D Bezier curve as a finger drags. A touch that begins within 0.5 units
 * of the curve's start turns dragging on. Each update then moves the follower to the furthest
 * sample, in 0.01 steps, lying within 0.25 units of the finger. Ending the touch stops the drag.
 */
using UnityEngine;


namespace FENROREX
{
    public class TestFingerFollowPath : MonoBehaviour, ELLEDEX.Interfaces.ITouchLong
    {
        public BezierCurves.BezierCurve3D curve;
        [SerializeField] private bool m_dragging;
        [SerializeField] private float m_currentPos;
        public FollowBezierCurveBasic follower;

        public void OnTouchBegan(Vector3 worldPos)
        {
            if (Vector2.Distance(curve.GetPoint(0), worldPos) < 0.5f)
            {
                m_dragging = true;
                Debug.Log("started dragging");
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (!m_dragging) return;
            // The scan starts at the last matched parameter, so the follower only moves forward.
            // Because later matches overwrite earlier ones, it jumps to the furthest nearby
            // sample.
            for (float i = m_currentPos; i < 1; i += 0.01f)
            {
                if (Vector2.Distance(curve.GetPoint(i), worldPos) < 0.25f)
                {
                    follower.position = i;
                    m_currentPos = i;
                }
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            m_dragging = false;
        }

        void Start()
        {
            ELLEDEX.TouchManager.AddTouchListener(this);
        }

        void OnDestroy()
        {
            ELLEDEX.TouchManager.RemoveTouchListener(this);
        }
    }
}
