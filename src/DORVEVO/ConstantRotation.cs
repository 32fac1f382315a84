/*
 * Spins the object around its local Z axis at speed degrees per second, but only while the
 * player-distance manager drives it. It registers in Start and unregisters in OnDestroy. The start
 * and end hooks are empty, and the other interface members just store values.
 */
using UnityEngine;

namespace DORVEVO
{
    public class ConstantRotation : MonoBehaviour, Manager.IUpdateDependsOnPlayerDistance
    {
        public float speed = 1f;
        float m_distanceFromPlayer;
        bool m_updating;

        void Start()
        {
            Manager.UpdateOnPlayerDistanceManager.AddListener(this);
        }

        private void OnDestroy()
        {
            Manager.UpdateOnPlayerDistanceManager.RemoveListener(this);
        }

        #region Implementation of IUpdateDependsOnPlayerDistance
        public float CurrentDistanceFromPlayer()
        {
            return m_distanceFromPlayer;
        }

        public bool IsUpdating()
        {
            return m_updating;
        }

        public void OnEndedUpdating()
        {
        }

        public void OnStartUpdating()
        {
        }

        public void OnUpdate()
        {
            // Unity reports localEulerAngles in 0 to 360, so a negative speed needs the lower wrap
            // below.
            Vector3 rot = transform.localEulerAngles;
            rot.z += Time.deltaTime * speed;

            // Wraps the angle: 359.9 plus 0.2 gives 360.1, which becomes 0. Going the other way,
            // -0.02 becomes 359.8.
            if (rot.z >= 360.01f)
            {
                rot.z = 0f;
            }
            else if (rot.z <= -0.01f)
            {
                rot.z = 359.80f;
            }
            transform.localEulerAngles = rot;
        }

        public void SetCurrentDistance(float distance)
        {
            m_distanceFromPlayer = distance;
        }

        public void SetUpdating(bool update)
        {
            m_updating = update;
        }

        public Transform Transform()
        {
            return transform;
        }
        #endregion
    }
}
