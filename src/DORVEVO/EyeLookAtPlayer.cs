/*
 * Makes an eye look toward a target. Each frame it shifts the eye's local position from where it
 * started toward the player, or toward the finger's long-touch point. The offset reaches at most
 * rotationVectorForce units, and the eye moves at most speedStep units per frame. When the target
 * is within minDistanceToUpdate of the parent, it eases back to its start position. A parent
 * transform is required.
 */
using UnityEngine;

namespace DORVEVO
{
    public class EyeLookAtPlayer : MonoBehaviour
    {
        public bool lookAtFinger;
        public float rotationVectorForce = 1f;
        public float speedStep = .1f;
        public float minDistanceToUpdate = 1.5f;

        Vector2 m_currentLookAtPos = Vector3.zero;
        Vector3 m_directionVector, m_startLocalPos;
        Vector3 m_lookAtTargetPos;

        void Start()
        {
            m_startLocalPos = transform.localPosition;
        }

        void Update()
        {
            // Falls back to the world origin when looking at the player and no player exists.
            m_lookAtTargetPos = ELLEDEX.Constants.Vectors.Zero;
            if (lookAtFinger)
            {
                m_lookAtTargetPos = Singleton<ELLEDEX.TouchManager>.Instance.GetLongTouchPosition();
            }
            else if (DORVEVO.Manager.PlayerController.Transform != null)
            {
                m_lookAtTargetPos = DORVEVO.Manager.PlayerController.Transform.position;
            }

            // Vector2 conversion drops Z, so this distance is measured in the XY plane from the
            // parent.
            if (Vector2.Distance(m_lookAtTargetPos, transform.parent.position) < minDistanceToUpdate)
            {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_startLocalPos, speedStep);
                return;
            }

            // Flattens Z so the direction uses only XY.
            m_lookAtTargetPos.z = transform.position.z;
            m_directionVector = (m_lookAtTargetPos - transform.position).normalized;

            // With start (0,0), direction (0.6,0.8) and force 1, the goal is (0.6,0.8). The step
            // is per frame, not per second.
            m_currentLookAtPos = m_startLocalPos;
            m_currentLookAtPos.x += (m_directionVector.x * rotationVectorForce);
            m_currentLookAtPos.y += (m_directionVector.y * rotationVectorForce);
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_currentLookAtPos, speedStep);
        }
    }
}
