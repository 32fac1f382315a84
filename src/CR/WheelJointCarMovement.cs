using CR.Constants;
using CR.Interfaces;
using Spine.Unity;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// The 2D wheel-joint truck: each physics step eases dirSpeed toward moveDir × maxFwdSpeed
    /// (× slowedSpeed while slowed) over accelerationTime when speeding up, brakeTime when slowing,
    /// and drives its wheel joints' motors with it. Automatic drive holds moveDir for it. Touched
    /// while lifting is allowed, the truck is lifted and follows the finger until released.
    /// </summary>
    public class WheelJointCarMovement : MonoBehaviour, IInteractable
    {
        public int carID;

        [Header("Movement")]
        [Range(-1f, 1f)]
        public float moveDir;
        public float maxFwdSpeed = 800f;
        public float accelerationTime = 1f;
        public float brakeTime = 0.5f;
        public bool autoMove;
        public bool isSlowed;
        public float slowedSpeed = 1f;

        [Header("Lifting and jumps")]
        public bool allowLifting = true;
        public float liftFollowSpeed = 10f;
        public float ressortJumpForce = 20f;
        public bool isJumping;

        [Header("Parts")]
        public Rigidbody2D carRigidbody2D;
        public Transform[] wheels;
        public WheelJoint2D[] wheelJoints;
        public JointMotor2D[] wheelsMotors;
        public Transform toolTransform;
        public Transform additionalToolTransform;
        public Transform spineTransform;

        [Header("Sounds")]
        public bool playBrakeSounds = true;
        public string[] brakeSounds;

        [Header("Read Only")]
        public float dirSpeed;
        public float startingGravity;
        public bool isLifted;
        public bool isDigging;
        public bool isUsingTool;
        public bool isGrounded;
        public bool isTouchingBeton;
        public bool digZoneWithPNJ;
        public bool isPlayer;
        public RoadworksEvent currentEvent;
        public MoveCarInput carMove;

        bool isInteractable = true;
        public bool IsInteractable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        public float velocitySqrMagnitude
        {
            get { return carRigidbody2D != null ? carRigidbody2D.velocity.sqrMagnitude : 0f; }
        }

        void Awake()
        {
            if (carRigidbody2D == null)
                carRigidbody2D = GetComponent<Rigidbody2D>();
            startingGravity = carRigidbody2D.gravityScale;
            carMove = GetComponentInChildren<MoveCarInput>();
        }

        void FixedUpdate()
        {
            float target = moveDir * maxFwdSpeed * (isSlowed ? slowedSpeed : 1f);
            bool speedingUp = Mathf.Abs(target) > Mathf.Abs(dirSpeed);
            float time = speedingUp ? accelerationTime : brakeTime;
            dirSpeed = time <= 0f ? target : Mathf.MoveTowards(dirSpeed, target, maxFwdSpeed * Time.fixedDeltaTime / time);

            for (int i = 0; i < wheelJoints.Length && i < wheelsMotors.Length; i++)
            {
                wheelsMotors[i].motorSpeed = dirSpeed;
                wheelJoints[i].motor = wheelsMotors[i];
            }

            // A wheel on the wheels' ground (layer 8) grounds the truck.
            isGrounded = false;
            for (int i = 0; i < wheels.Length && !isGrounded; i++)
            {
                Collider2D wheel = wheels[i].GetComponent<Collider2D>();
                isGrounded = wheel != null && Physics2D.OverlapCircle(wheel.bounds.center, wheel.bounds.extents.x + 0.05f, Layers.GroundForWheelsMask) != null;
            }

            isDigging = isUsingTool && digZoneWithPNJ;
        }

        /// <summary>
        /// On: the truck drives itself at dir (input is ignored); off: it stops.
        /// </summary>
        public void SetAutomaticDrive(bool on, float dir)
        {
            autoMove = on;
            moveDir = on ? dir : 0f;
        }

        public void SetIsPlayer(bool isPlayer)
        {
            this.isPlayer = isPlayer;
        }

        /// <summary>
        /// Plays a one-shot animation of the truck's Spine skeleton, then its idle loop again.
        /// </summary>
        public void PlayPonctualAnimation(string animationName)
        {
            SkeletonAnimation skeleton = spineTransform != null ? spineTransform.GetComponent<SkeletonAnimation>() : null;
            if (skeleton == null)
                return;

            skeleton.AnimationState.SetAnimation(0, animationName, false);
            skeleton.AnimationState.AddAnimation(0, "idle", true, 0f);
        }

        /// <summary>
        /// The finger lifts the truck (without gravity) when lifting is allowed.
        /// </summary>
        public void OnTouchBegan()
        {
            if (!isInteractable || !allowLifting)
                return;

            isLifted = true;
            carRigidbody2D.gravityScale = 0f;
        }

        public void OnTouchFixedUpdate()
        {
            if (!isLifted)
                return;

            Vector3 finger = transform.GetCurrentTouchPosition();
            carRigidbody2D.MovePosition(Vector3.Lerp(transform.position, finger, liftFollowSpeed * Time.fixedDeltaTime));
        }

        /// <summary>
        /// Released, the truck gets its gravity back.
        /// </summary>
        public void OnTouchEnded()
        {
            if (!isLifted)
                return;

            isLifted = false;
            carRigidbody2D.velocity = Vector2.zero;
            carRigidbody2D.gravityScale = startingGravity;
        }
    }
}
