/*
 * Every random 1 to 5 seconds (default range), one randomly chosen direct child gets a ping-ponged
 * Z rotation tween. Start gathers the RectTransforms of the direct children and picks the first
 * delay. Update adds to the timer and, once it passes the delay, launches the tween, resets the
 * timer and picks a new delay.
 */
using UnityEngine;
using ELLEDEX;

namespace DORVEVO
{
    public class RotateUIChildren : MonoBehaviour
    {
        [SerializeField]
        Vector2 m_minMaxTimeToRotate = new Vector2(1.0f, 5.0f);

        [SerializeField]
        Vector2 m_targetAngleAndTime = new Vector2(5.0f, 0.05f);

        [SerializeField]
        int m_numberOfRepetitions = 5;

        RectTransform[] m_children;

        float m_timer;
        float m_timeMax;

        private void Start()
        {
            if (m_children == null)
            {
                m_children = new RectTransform[transform.childCount];
                for (int i = 0; i < m_children.Length; i++)
                {
                    m_children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                }
            }

            // With no children there is nothing to rotate, so the component removes itself.
            if (m_children == null || m_children.Length <= 0)
            {
                Destroy(this);
            }

            m_timeMax = Random.Range(m_minMaxTimeToRotate.x, m_minMaxTimeToRotate.y);
        }

        void Update()
        {
            m_timer += Time.deltaTime;

            if (m_timer > m_timeMax)
            {
                int randomChild = Random.Range(0, m_children.Length);

                // The x and y of m_targetAngleAndTime are passed as the second and third arguments
                // of LaunchRotationZ.
                Tween.LaunchRotationZ(m_children[randomChild].gameObject, m_targetAngleAndTime.x, m_targetAngleAndTime.y, null)
                    .setLoopPingPong(m_numberOfRepetitions)
                    .setEaseInOutSine();

                m_timer = 0.0f;
                m_timeMax = Random.Range(m_minMaxTimeToRotate.x, m_minMaxTimeToRotate.y);
            }
        }
    }
}
