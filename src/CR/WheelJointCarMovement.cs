using CR.Interfaces;
using Spine.Unity;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// The 2D wheel-joint truck: each physics step eases dirSpeed toward moveDir × maxFwdSpeed (over
    /// accelerationTime when speeding up, brakeTime when slowing) and drives its wheel joints' motors
    /// with it. Automatic drive holds moveDir for it.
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
        public bool allowLifting = true;
        public bool isSlowed;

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
        public bool isLifted;
        public bool isDigging;
        public bool isUsingTool;
        public bool isPlayer;
        public RoadworksEvent currentEvent;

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

        void FixedUpdate()
        {
            float target = moveDir * maxFwdSpeed;
            bool speedingUp = Mathf.Abs(target) > Mathf.Abs(dirSpeed);
            float time = speedingUp ? accelerationTime : brakeTime;
            dirSpeed = time <= 0f ? target : Mathf.MoveTowards(dirSpeed, target, maxFwdSpeed * Time.fixedDeltaTime / time);

            for (int i = 0; i < wheelJoints.Length && i < wheelsMotors.Length; i++)
            {
                wheelsMotors[i].motorSpeed = dirSpeed;
                wheelJoints[i].motor = wheelsMotors[i];
            }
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

        public void OnTouchBegan()
        {
        }

        public void OnTouchFixedUpdate()
        {
        }

        public void OnTouchEnded()
        {
        }
    }
}
