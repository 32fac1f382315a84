/*
 * Oscillates an object along a chosen direction and around its z axis with sine waves. Start
 * records the world position and the z rotation, then registers with
 * UpdateOnPlayerDistanceManager. OnUpdate does the motion; it runs from outside through that
 * registration, or from Update when updateOnPlayerDistance is off. ResetStartPosition moves the
 * world anchor and restarts the waves.
 */
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;

namespace DORVEVO
{
    public class WaveSineMovement : MonoBehaviour, IUpdateDependsOnPlayerDistance
    {
        [Header("Movement")]
        public bool move = true;
        public bool updateOnPlayerDistance = true;

        /// <summary>
        /// Scales the shared sine value per axis; a zero component leaves that axis alone.
        /// </summary>
        [SerializeField] private Vector2 movementVector = Vector2.up;

        [SerializeField] private bool useLocalPos = true;
        [SerializeField] private float movementAmplitude = 0.1f;
        /// <summary>
        /// A negative frequency inverts the phase, since sin(-x) = -sin(x).
        /// </summary>
        [SerializeField] private float movementFrequency = -1f;

        [Header("Rotation")]
        [SerializeField] private float rotationAmplitude;
        [SerializeField] private float rotationFrequency;

        [Header("Read Values")]
        [SerializeField] private float sinMovement;
        [SerializeField] private float sinRotation;

        private float startRot;
        private Vector3 startPos;
        private float time;

        //IUpdateDependsOnPlayerDistance implementation
        private bool m_updating = false;
        private float m_distanceFromPlayer;

        void Start()
        {
            time = 0;
            startPos = transform.position;
            startRot = transform.localEulerAngles.z;
            UpdateOnPlayerDistanceManager.AddListener(this);
        }

        void Update()
        {
            if (!updateOnPlayerDistance)
                OnUpdate();
        }

        private void OnDestroy()
        {
            UpdateOnPlayerDistanceManager.RemoveListener(this);
        }

        public void OnStartUpdating()
        {
        }

        public void OnUpdate()
        {
            if (!move)
                return;

            time += Time.deltaTime;
            if (time >= float.MaxValue)
                time = 0f;

            Vector3 newPosition = transform.localPosition;

            // Example: amplitude 0.1, frequency 1 and time pi/2 give 0.1; with movementVector
            // (0,1) the y offset is then 0.1.
            sinMovement = Mathf.Sin(time * movementFrequency) * movementAmplitude;
            sinRotation = Mathf.Sin(time * rotationFrequency) * rotationAmplitude;

            // In local mode an active axis is set directly to the sine value, so it oscillates
            // around the parent's origin on that axis; inactive axes keep their current local
            // value.
            if (movementVector.y != 0f)
                newPosition.y = sinMovement * movementVector.y;

            if (movementVector.x != 0f)
                newPosition.x = sinMovement * movementVector.x;

            // In world mode active axes oscillate around the recorded startPos. Inactive axes and
            // z are set to the current world values, replacing the local values copied above.
            if (!useLocalPos)
            {
                if (movementVector.x != 0f)
                    newPosition.x += startPos.x;
                else
                    newPosition.x = transform.position.x;

                if (movementVector.y != 0f)
                    newPosition.y += startPos.y;
                else
                    newPosition.y = transform.position.y;

                newPosition.z = transform.position.z;
            }

            if (useLocalPos)
                transform.localPosition = newPosition;
            else
                transform.position = newPosition;

            // Rotation is written only when both amplitude and frequency are non-zero; otherwise
            // the z angle is left as it is.
            if (rotationAmplitude != 0f && rotationFrequency != 0f)
                transform.localEulerAngles = new Vector3(
                    transform.localEulerAngles.x, transform.localEulerAngles.y, startRot + sinRotation);
        }

        public void OnEndedUpdating()
        {
        }

        public Transform Transform()
        {
            return transform;
        }

        public bool IsUpdating()
        {
            return m_updating;
        }

        public void SetUpdating(bool update)
        {
            m_updating = update;
        }

        public float CurrentDistanceFromPlayer()
        {
            return m_distanceFromPlayer;
        }

        public void SetCurrentDistance(float distance)
        {
            m_distanceFromPlayer = distance;
        }

        /// <summary>
        /// Only world mode reads startPos; resetting time also restarts both waves at zero phase.
        /// </summary>
        public void ResetStartPosition(Vector3 worldPos)
        {
            time = 0;
            startPos = worldPos;
        }
    }
}
