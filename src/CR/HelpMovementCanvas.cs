/*
 * Shows a pulsing forward arrow that prompts the player to move when idle. It fades in at start,
 * then Update runs a timer-driven state machine each frame. After an initial idle period, the
 * arrow fades back in when the selected car has no event and either no touches are active or an
 * event was just left. It fades out when touches persist past touchTimeToDisappear. BlockArrow
 * hides it, ShowArrow brings it back on the next idle check, and once the end-game controller
 * reports its ending the arrow fades out and Update stops changing it.
 */
using UnityEngine;
using ELLEDEX;
using CR.Managers;

namespace CR {
    [RequireComponent(typeof(CanvasGroup))]
    public class HelpMovementCanvas : MonoBehaviour {
        #region Public variables
        public GameObject goForwardImage;
        /// <summary>
        /// Seconds of idleness before the arrow reappears, and also the length of the initial
        /// period before Update reacts.
        /// </summary>
        public float idleTime = 3.0f;
        public float alphaTarget = 0.6f;
        public float alphaSpeed = 0.5f;
        public float scaleSpeed = 0.5f;
        public float scaleMultiplier = 0.8f;

        public float touchTimeToDisappear = 1.0f;

        public bool isInZoneWithEvent;
        #endregion


        #region Private variables
        [SerializeField] private EndGameAnimationController endingController;
        [SerializeField] private float timer;
        /// <summary>
        /// Counts how long the arrow stays up while it should be hidden. Reaching
        /// touchTimeToDisappear fades it out.
        /// </summary>
        [SerializeField] private float disTimer;
        private bool isFirstArrow = true;
        private bool disappearMade;
        private CanvasGroup group;

        private bool isInEvent;
        private bool lastInEvent;
        private bool exitedEvent;

        private bool blockShowingArrowEntered;
        [SerializeField] private bool blockArrow;
        private bool blockArrowFadeDone;
        #endregion


        #region Methods
        private void Start() {
            if (!goForwardImage) {
                goForwardImage = gameObject;
            }

            blockArrow = false;

            isFirstArrow = true;

            group = GetComponent<CanvasGroup>();
            group.alpha = 0.0f;
            // The initial fade starts after 0.8 s. The scale tween ping-pongs endlessly between
            // the current scale and scaleMultiplier times it (0.8 by default).
            Fade(alphaTarget, 0.8f);
            Tween.Launch(LeanTween.scale(goForwardImage, goForwardImage.transform.localScale * scaleMultiplier, scaleSpeed).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1));
        }

        private void Update() {
            if (!TouchManagerCR.Instance || !DataRoadworks.Instance) {
                return;
            }

            // Caches the ending controller once a map is selected and its end block exists. Until
            // then, FindObjectOfType runs every frame.
            if (endingController == null && DataRoadworks.Instance.mapID != -1 && FindObjectOfType<MapGenerator2>().endBlock != null) {
                endingController = FindObjectOfType<MapGenerator2>().endingController;
            }

            if (isFirstArrow) {
                timer += Time.deltaTime;
                if (timer > idleTime) {
                    isFirstArrow = false;
                    timer = 0.0f;
                }
                return;
            }

            if (blockArrow) {
                if (!blockArrowFadeDone) {
                    Fade(0.0f);
                    blockArrowFadeDone = true;
                }
                return;
            }

            // Inside an event zone the idle timer is held at zero, so the arrow does not reappear
            // there.
            if (isInZoneWithEvent) {
                timer = 0.0f;
                return;
            }

            if (DataRoadworks.Instance.selectedCar != null) {
                isInEvent = DataRoadworks.Instance.selectedCar.currentEvent != null;

                if (lastInEvent != isInEvent) {
                    if (!isInEvent) {
                        // Setting the timer to idleTime makes the next idle check (timer >
                        // idleTime) pass almost at once. exitedEvent lets that check run even
                        // while fingers are down.
                        timer = idleTime;
                        exitedEvent = true;
                    }
                    lastInEvent = isInEvent;
                }
            }

            if (!isFirstArrow && !blockShowingArrowEntered && endingController != null) {
                if (endingController.isInEnding) {
                    Fade(0.0f, 0.0f);
                    blockShowingArrowEntered = true;
                }
            }

            if (blockShowingArrowEntered) {
                return;
            }

            timer += Time.deltaTime;
            if (TouchManagerCR.Instance.NumberOfTouches <= 0 || exitedEvent) {
                if (DataRoadworks.Instance.selectedCar != null && DataRoadworks.Instance.selectedCar.currentEvent == null) {
                    if (timer > idleTime) {
                        timer = 0.0f;
                        // exitedEvent is cleared 2.5 s later, after which active touches again
                        // keep the arrow from reappearing.
                        Invoke("SetExitEventFalse", 2.5f);
                        if (group.alpha < alphaTarget) {
                            disappearMade = false;
                            Fade(alphaTarget);
                        }
                    }
                    disTimer = 0.0f;
                    return;
                }
            }
            // Reached when touches are active without a recent event exit, or when the car is
            // missing or in an event. With touchTimeToDisappear at 1.0, about one second here
            // fades the arrow out once.
            if (!disappearMade) {
                disTimer += Time.deltaTime;
                if (disTimer > touchTimeToDisappear) {
                    disTimer = 0.0f;
                    Fade(0.0f);
                    disappearMade = true;
                }
            }

            timer = 0.0f;
        }

        //------------------------------------------------------
        // ShowArrow()
        //------------------------------------------------------
        public void ShowArrow() {
            if (blockArrow) {
                return;
            }

            blockArrowFadeDone = false;
            isInZoneWithEvent = false;
            // Setting the timer to idleTime makes the next idle check in Update fade the arrow
            // back in.
            timer = idleTime;
        }

        //------------------------------------------------------
        // BlockArrow()
        //------------------------------------------------------
        public void BlockArrow(bool block) {
            blockArrowFadeDone = false;
            // Clearing blockArrowFadeDone lets Update run the fade-out once for each new block.
            blockArrow = block;
        }

        #region Auxiliary methods
        private void Fade(float alpha, float delay = 0.0f, System.Action onComplete = null) {
            Tween.Launch(LeanTween.alphaCanvas(group, alpha, alphaSpeed).setEase(LeanTweenType.easeInOutSine).setDelay(delay), onComplete);
        }

        private void ResetBlocking(bool value) {
            if (endingController == null || (endingController != null && !endingController.isInEnding)) { 
                blockShowingArrowEntered = value;
            }
        }

        private void SetExitEventFalse() {
            exitedEvent = false;
        }
        #endregion
        #endregion
    }
}
