/*
 * Plays a Spine skeleton's idle animation at random intervals and switches to a touch animation
 * when the object is touched through IInteractable, or, with touchRunAtScreen, when it first
 * enters the middle band of the screen. Update counts idleAnimTimer down and replays the idle clip
 * unless isAnimBlocked is set. LaunchTouchAnim sets that flag, plays the touch clip with an
 * optional sound and move tween, and for non-looping clips hooks the skeleton's Complete event so
 * OnAnimationFinishedAction clears it again. A touch stops the selected car, and the car is
 * released on touch end or when the touch clip completes.
 */
namespace CR
{
    using System;
    using UnityEngine;
    using Spine.Unity;
    using CR.Managers;
    using ELLEDEX;
    using ELLEDEX.Functions;
    using CR.Interfaces;

    public class Animationtouch : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// Target for the move tween. Start looks it up by the child name "moveTransform" only when
        /// moveAtTouch is set, and LaunchTouchAnim reads it only under that same flag.
        /// </summary>
        private Transform moveTransform;

        [Header("Animations parameters")]
        public SkeletonAnimation skeleton;
        public string idleAnimationName;
        public string touchAnimationName;
        /// <summary>
        /// Bounds in seconds for the random wait between idle replays, so with the defaults the
        /// idle clip restarts every 0.1 to 0.2 seconds.
        /// </summary>
        public float idleAnimFrequencyMin = 0.1f;
        public float idleAnimFrequencyMax = 0.2f;
        public bool idleLooping;
        public bool touchLooping;
        /// <summary>
        /// Written to the track entry's TrackTime right after SetAnimation, so the idle clip starts
        /// this many seconds in rather than at zero.
        /// </summary>
        public float skipIdleAnimToSecond;
        public float skipTouchAnimToSecond;
        /// <summary>
        /// Honoured only for non-looping touch clips, because the destroy happens inside the
        /// Complete handler.
        /// </summary>
        public bool destroyAfterTouch;
        public bool touchRunAtScreen;
        /// <summary>
        /// Latch for touchRunAtScreen. It is set once the object is inside the screen band so the
        /// touch clip fires once per entry, and it is cleared when the object leaves the band.
        /// </summary>
        private bool autoAnimLaunched;
        /// <summary>
        /// Percentage cut from each screen edge for the auto-trigger band. With 20, the clip fires
        /// while the x position is strictly between 20 and 80 percent of screen width.
        /// </summary>
        public float touchRunAtScreenCrop = 20f;

        public bool moveAtTouch;
        public bool faceDirection;
        public float moveTime = 1f;

        [Header("Sounds")]
        public string idleAnimationSound = string.Empty;
        public string touchAnimationSound = string.Empty;
        private bool isInteractable = true;

        private float idleAnimTimer;
        /// <summary>
        /// True from the start of a touch clip until its Complete handler runs. It blocks idle
        /// replays and further touch launches.
        /// </summary>
        private bool isAnimBlocked;
        /// <summary>
        /// Set when a touch clip starts, and reset by Update once the skeleton shows a different
        /// animation name.
        /// </summary>
        private bool animationChanged;
        /// <summary>
        /// Keeps the first idle playback silent, because the timer starts at zero and idle
        /// therefore plays on the very first frame.
        /// </summary>
        private bool isFirstIdle = true;

        private Collider2D col;

        // IInteractable properties
        public bool IsInteractable
        {
            get { return this.isInteractable; }
            set { this.isInteractable = value; }
        }

        /// <summary>
        /// Forces the collider into trigger mode. When no skeleton is assigned, it looks for one on
        /// this object and then in its children. If none is found, it destroys this component but
        /// not the GameObject.
        /// </summary>
        void Start()
        {
            this.col = this.GetComponent<Collider2D>();
            if (col)
            {
                col.isTrigger = true;
            }
            if (this.skeleton == null)
            {
                this.skeleton = this.GetComponent<SkeletonAnimation>();
                if (!skeleton)
                {
                    this.skeleton = this.GetComponentInChildren<SkeletonAnimation>();
                }
            }
            if (this.skeleton == null)
            {
                Debug.LogError("No Skeleton data found for animationtouch");
                Destroy(this);
            }
            if (this.moveAtTouch)
            {
                this.moveTransform = transform.Find("moveTransform");
            }
        }

        void Update()
        {
            this.idleAnimTimer -= 1 * Time.deltaTime;
            if (this.idleAnimTimer < 0)
            {
                if (!this.isAnimBlocked)
                {
                    this.skeleton.state.SetAnimation(0, this.idleAnimationName, idleLooping).TrackTime = skipIdleAnimToSecond;

                    if (!this.isFirstIdle)
                    {
                        // The idle sound plays only when the collider's bounds are on screen, so
                        // an object without a collider never plays it.
                        if (this.col != null && ScreenInfo.IsInsideScreen(transform, col.bounds))
                        {
                            SoundManager.PlaySound(this.idleAnimationSound);
                        }
                    }
                    this.isFirstIdle = false;
                }
                // The timer is rescheduled even while blocked, so idle resumes at the next expiry
                // after the touch clip completes rather than at once.
                this.idleAnimTimer = UnityEngine.Random.Range(this.idleAnimFrequencyMin, this.idleAnimFrequencyMax);
            }

            // Runs only after a touch clip has been replaced by another animation on the skeleton.
            if (this.skeleton != null && this.skeleton.AnimationName != null)
            {
                if (!this.skeleton.AnimationName.Equals(this.touchAnimationName))
                {
                    if (this.animationChanged)
                    {
                        skeleton.state.Complete -= a => OnAnimationFinishedAction();
                        this.animationChanged = false;
                    }
                }
            }

            if (this.touchRunAtScreen)
            {
                var screenPos = ScreenInfo.GetXScreenPositionInPorcentage(transform.position, false);
                if (screenPos < 100 - touchRunAtScreenCrop && screenPos > touchRunAtScreenCrop)
                {
                    if (!this.autoAnimLaunched)
                    {
                        if (!this.isAnimBlocked)
                        {
                            this.LaunchTouchAnim();
                        }
                        // Latched even when blocked, so a crossing that happened during a touch
                        // clip does not retry while the object stays in the band.
                        this.autoAnimLaunched = true;
                    }
                }
                else
                {
                    this.autoAnimLaunched = false;
                }
            }
        }

        /// <summary>
        /// Shared entry for real touches and the screen-band auto trigger. It is ignored while an
        /// earlier touch clip still blocks.
        /// </summary>
        public void LaunchTouchAnim()
        {
            if (!this.isAnimBlocked)
            {
                this.animationChanged = true;
                this.skeleton.state.SetAnimation(0, this.touchAnimationName, touchLooping).TrackTime = skipTouchAnimToSecond;
                if (!string.IsNullOrEmpty(this.touchAnimationSound))
                {
                    SoundManager.PlaySound(this.touchAnimationSound);
                }
                if (moveAtTouch)
                {
                    // Tweens the whole GameObject linearly to moveTransform's world position over
                    // moveTime seconds.
                    Tween.Launch(LeanTween.move(gameObject, moveTransform.position, moveTime).setEaseLinear(), null);
                }
                this.isAnimBlocked = true;
                if (!this.touchLooping)
                {
                    // The unblock and the optional destroy are hooked only for non-looping clips,
                    // so a looping touch clip leaves isAnimBlocked set and idle replays stop.
                    this.skeleton.state.Complete += a =>
                    {
                        OnAnimationFinishedAction();
                        if (this.destroyAfterTouch)
                        {
                            Destroy(this.gameObject);
                        }
                    };
                }
            }
        }

        // IInteractable implementation
        public void OnTouchFixedUpdate()
        {
            // Intentionally left empty
        }

        /// <summary>
        /// The touch is ignored when IsInteractable is off, or when a
        /// DesactivateInteractableOnScreenLimits reports the touch point out of scope. Otherwise
        /// the selected car is stopped before the clip starts, even if LaunchTouchAnim then refuses
        /// because a clip is still blocking.
        /// </summary>
        public void OnTouchBegan()
        {
            if (!this.isInteractable)
            {
                return;
            }
            DesactivateInteractableOnScreenLimits screenLimits = this.transform.GetComponentInAll<DesactivateInteractableOnScreenLimits>();
            if (screenLimits != null && screenLimits.IsOutsideScope(CCTouchInfo.GetCurrentTouchPosition(transform)))
            {
                return;
            }
            if (Singleton<DataRoadworks>.Instance)
            {
                Singleton<DataRoadworks>.Instance.selectedCar.carMove.allowCarMovement = false;
            }
            this.LaunchTouchAnim();
        }

        public void OnTouchEnded()
        {
            if (Singleton<DataRoadworks>.Instance)
            {
                var car = DataRoadworks.GetCar();
                if (car != null)
                {
                    // Movement comes back only when the car is neither in its ending nor in an
                    // event, so releasing a touch cannot free a car held by those states.
                    car.carMove.allowCarMovement = !car.carMove.isInEnding && car.currentEvent == null;
                }
            }
        }

        /// <summary>
        /// Runs from the Complete handler. It clears the block, and if the skeleton still shows the
        /// touch clip, it releases the car under the same conditions as OnTouchEnded.
        /// </summary>
        private void OnAnimationFinishedAction()
        {
            this.isAnimBlocked = false;
            if (this.skeleton.AnimationName.Equals(this.touchAnimationName))
            {
                if (Singleton<DataRoadworks>.Instance)
                {
                    var car = DataRoadworks.GetCar();
                    if (car != null)
                    {
                        ConsoleProDebug.LogToFilter("Chech how to get car if ti doesnt exist", "NotImplemented");
                        car.carMove.allowCarMovement = !car.carMove.isInEnding && car.currentEvent == null;
                    }
                }
            }
        }
    }
}
