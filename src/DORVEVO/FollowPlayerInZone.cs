/*
 * Moves an object toward a point beside the player while the player is inside a fixed rectangle,
 * and can turn two pivots to face that point. Start fixes the rectangle from the spawn position
 * and registers with UpdateOnPlayerDistanceManager. The class has no Update of its own, so all
 * work happens when OnUpdate is called from outside. OnUpdate claims a free entry of
 * PlayerController.Movement.followingSlots when the player enters the rectangle and frees it when
 * the player leaves. FollowTarget and LookAtTarget then steer toward the claimed slot's transform,
 * and OnDestroy releases any slot still held.
 */
using UnityEngine;
using DORVEVO.Manager;
using ELLEDEX;
using Functions = ELLEDEX.Functions;
using DG.Tweening;
using UnityEngine.Events;
using System;

namespace DORVEVO
{
    public class FollowPlayerInZone : MonoBehaviour, IUpdateDependsOnPlayerDistance
    {
        public enum MovementType { Horizontal, Vertical, All, None };

        [Header("Target")]
        public bool followPlayer = true;
        public Transform currentTarget;

        [Header("Follow Params")]

        public bool followTarget = true;
        public float speed = 10f;

        /// <summary>
        /// Distances (x = start, y = end) that FollowTarget remaps to a speed factor, which is then
        /// clamped to 0..1.
        /// </summary>
        public Vector2 startAndEndDistancesToAccelerate = new Vector3(10f, 20f);
        public FollowPlayerInZone.MovementType movementType = MovementType.All;

        [Header("Zone Size And Offset")]
        public Vector2 followingZoneOffset;
        public Vector2 followingZoneSize;

        [Header("Look Params")]
        public bool lookAtTarget = false;
        public Transform rotationZPivot;
        public Transform rotationXPivot;
        public float targetRotationSpeed = 0.8f;

        [Header("Sine Movement (Without Fish Component)")]
        public bool useSinWave = false;
        public float sinAmplitude = 1f;
        public float sinFrequency = 1f;

        [Header("Read Values")]
        [SerializeField] private float deltaSpeed = 1f;
        [SerializeField] private float distance;
        /// <summary>
        /// Zone edges in world units, computed once in Start from the position at that moment, so
        /// later movement of this object does not shift the zone. Example: x 5, offset 1 and size 4
        /// give left 4 and right 8.
        /// </summary>
        [SerializeField] private float leftLimit, rightLimit, topLimit, bottomLimit;

        private FishAnimator m_fishAnimator;
        private Vector3 m_startPos;
        /// <summary>
        /// Index into PlayerController.Movement.followingSlots held by this object, or -1 when none
        /// is held.
        /// </summary>
        private int m_currentSlotIndex = -1;
        /// <summary>
        /// Value of followTarget at the previous OnUpdate; it starts false, so the first call with
        /// the player inside claims a slot.
        /// </summary>
        private bool m_lastFollowTarget;
        /// <summary>
        /// Sine offset already applied, so each call adds only the difference from it.
        /// </summary>
        private float m_lastSinOffset;


        //IUpdateDependsOnPlayerDistance implementation
        private bool m_updating = true;
        private float m_distanceFromPlayer;

        void Start()
        {
            m_fishAnimator = GetComponent<FishAnimator>();
            m_startPos = transform.position;
            rightLimit = transform.position.x + followingZoneOffset.x + followingZoneSize.x / 2;
            leftLimit = transform.position.x + followingZoneOffset.x - followingZoneSize.x / 2;
            topLimit = transform.position.y + followingZoneOffset.y + followingZoneSize.y / 2;
            bottomLimit = transform.position.y + followingZoneOffset.y - followingZoneSize.y / 2;
            UpdateOnPlayerDistanceManager.AddListener(this);
        }

        void OnDestroy()
        {
            UpdateOnPlayerDistanceManager.RemoveListener(this);
            // Frees the held slot only while the player's movement component exists and the index
            // is still within the slot array.
            if (m_currentSlotIndex >= 0 && PlayerController.Movement != null && m_currentSlotIndex < PlayerController.Movement.followingSlots.Length)
                PlayerController.Movement.followingSlots[m_currentSlotIndex].free = true;
            m_currentSlotIndex = -1;
        }

        void FollowTarget()
        {
            Vector3 dest = PlayerController.Transform.position;
            // The destination is the target clamped into the zone, so the follower stays in its
            // rectangle even when the target leaves it; z keeps the current depth.
            dest = currentTarget.position;
            dest.x = Mathf.Clamp(dest.x, leftLimit, rightLimit);
            dest.y = Mathf.Clamp(dest.y, bottomLimit, topLimit);
            dest.z = transform.position.z;
            // Horizontal and Vertical pin the other axis to the current position and measure
            // distance along one axis only.
            switch (movementType)
            {
                case MovementType.Horizontal:
                    dest.y = transform.position.y;
                    distance = Mathf.Abs(dest.x - transform.position.x);
                    break;
                case MovementType.Vertical:
                    dest.x = transform.position.x;
                    distance = Mathf.Abs(dest.y - transform.position.y);
                    break;
                case MovementType.All:
                    distance = Vector3.Distance(dest, transform.position);
                    break;
            }

            deltaSpeed = Functions.Math.TransformValueInNewRange(distance, startAndEndDistancesToAccelerate.x,
                startAndEndDistancesToAccelerate.y, 0f, 1f);

            // The clamp keeps the factor within 0..1 whatever the remap returns. Example: speed
            // 10, a 0.02 s frame and a factor of 0.5 give a step of 0.1 units.
            deltaSpeed = Mathf.Clamp(deltaSpeed, 0f, 1f);


            float step = speed * Time.deltaTime * deltaSpeed;
            // Factors at or below 0.001 skip the move entirely.
            if (deltaSpeed > 0.001f)
            {
                Vector3 newPos = Vector3.MoveTowards(transform.position, dest, step);
                transform.position = newPos;
            }

            // Bob only when there is no FishAnimator. Only the change in offset since the last call
            // is added, so the bob stays within the amplitude on top of the follow motion.
            if (!m_fishAnimator && useSinWave)
            {
                Vector3 newPos = Vector3.zero;
                float movement = Mathf.Sin(Time.time * sinFrequency) * sinAmplitude;
                newPos.y = movement - m_lastSinOffset;
                m_lastSinOffset = movement;
                transform.position += newPos;
            }
        }

        void LookAtTarget()
        {
            // The Z pivot eases toward the angle of the target direction; Slerp by deltaTime times
            // targetRotationSpeed covers a fraction of the remaining turn each call, so it
            // approaches the angle without snapping.
            Vector3 dir = currentTarget.position - rotationZPivot.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            Quaternion targetRotQuat = Quaternion.AngleAxis(angle, Vector3.forward);
            Quaternion newQuat = Quaternion.Slerp(rotationZPivot.rotation, targetRotQuat, Time.deltaTime * targetRotationSpeed);
            rotationZPivot.rotation = newQuat;

            //mirror Y
            float angleAbs = Mathf.Abs(angle);
            // When the target lies to the left (|angle| above 90) the X pivot turns 180 degrees
            // about the right axis, so the turned visual is mirrored rather than upside down. This
            // turn eases 2.5 times faster than the Z turn.
            targetRotQuat = Quaternion.AngleAxis(angleAbs <= 90f ? 0f : 180f, Vector3.right);
            newQuat = Quaternion.Slerp(rotationXPivot.localRotation, targetRotQuat, Time.deltaTime * targetRotationSpeed * 2.5f);
            rotationXPivot.localRotation = newQuat;
        }

        public void OnUpdate()
        {
            // Returns early while the player transform is missing or its object is inactive, so
            // slots and targets keep their last state.
            if (!PlayerController.Transform || !PlayerController.GameObject.activeInHierarchy)
                return;

            Vector3 playerPos = PlayerController.Transform.position;
            // The comparisons are strict, so a player exactly on an edge counts as outside.
            followTarget = ((playerPos.x > leftLimit && playerPos.x < rightLimit) &&
                           (playerPos.y > bottomLimit && playerPos.y < topLimit));

            // Slots change only on a transition. On entry the first free slot is taken; if none is
            // free, currentTarget keeps its earlier value. On exit the slot is freed but
            // currentTarget stays set, so the follower keeps moving toward it, clamped to the
            // zone.
            if (m_lastFollowTarget != followTarget)
            {
                if (followTarget)
                {
                    for (int i = 0; i < PlayerController.Movement.followingSlots.Length; i++)
                    {
                        if (PlayerController.Movement.followingSlots[i].free)
                        {
                            PlayerController.Movement.followingSlots[i].free = false;
                            currentTarget = PlayerController.Movement.followingSlots[i].transform;
                            m_currentSlotIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    if (m_currentSlotIndex >= 0 && m_currentSlotIndex < PlayerController.Movement.followingSlots.Length)
                        PlayerController.Movement.followingSlots[m_currentSlotIndex].free = true;
                    m_currentSlotIndex = -1;
                }

                m_lastFollowTarget = followTarget;
            }

            // Nothing moves until a target exists, either from a claimed slot or one assigned in
            // the inspector.
            if (currentTarget)
            {
                FollowTarget();
                if (lookAtTarget)
                {
                    LookAtTarget();
                }
            }
        }

        public void OnStartUpdating()
        {
        }

        public void OnEndedUpdating()
        {
        }

        public Transform Transform()
        {
            return transform;
        }

        /// <summary>
        /// The flag is only stored and returned here; OnUpdate does not read it.
        /// </summary>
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
    }
}
