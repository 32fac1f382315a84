/*
 * Turns a held mouse button in the editor, or screen touches on a device, into a drive direction
 * on the parent car's WheelJointCarMovement at each physics step. A press right of the forward
 * threshold gives a positive moveDir, and a press left of the backward threshold gives a negative
 * one. The value grows with distance toward an outer edge and never drops below minMovedir. It
 * reads touch bookkeeping from TouchManagerCR and marks the chosen touch as moving the car.
 * Releasing input zeroes moveDir and may play a brake sound.
 */
using UnityEngine;
using CR.Managers;

namespace CR {
    public class MoveCarInput : MonoBehaviour
    {

        [Header("Movement")]
        public bool allowCarMovement = true;
        /// <summary>
        /// Fraction of screen width right of which a press drives forward; with 0.7 on a 1000 px
        /// wide screen, that means x above 700.
        /// </summary>
        [Range(0f, 1f)]
        public float maxPosToMove = .7f;
        /// <summary>
        /// Fraction of screen width left of which a press drives backward.
        /// </summary>
        [Range(0f, 1f)]
        public float minPosToMove = .3f;
        /// <summary>
        /// Smallest magnitude moveDir takes once a press is inside a drive zone, so a press just
        /// past a threshold still moves the car at this speed.
        /// </summary>
        public float minMovedir = .5f;
        /// <summary>
        /// Fraction of screen height above which a press in the leftmost 15% of the width gives no
        /// movement.
        /// </summary>
        [Range(0f, 1f)]
        public float maxYPosToMove = .75f;

        [HideInInspector]
        public TouchInfoCR movingCarTouch;

        [HideInInspector]
        public bool touchFound;

        [HideInInspector]
        public bool isInEnding;

        WheelJointCarMovement carScript;

        bool isMovingCarForward;
        bool isMovingCarBackward;

        /// <summary>
        /// Touch count at the end of the previous step; the device path only steers when it matches
        /// the current count.
        /// </summary>
        int lastNumberOfTouches;

        /// <summary>
        /// Set while driving when the previous moveDir exceeded 0.8 in magnitude, and used on
        /// release to play one brake sound.
        /// </summary>
        [HideInInspector]
        public bool carBrake;

        // Use this for initialization
        void Start()
        {
            if (carScript == null) {
                carScript = GetComponentInParent<WheelJointCarMovement>();
            }
            // Seeds the count so the first FixedUpdate has something to compare against.
            lastNumberOfTouches = TouchManagerCR.Instance.NumberOfTouches;
        }

        void FixedUpdate()
        {
            // A lifted car gets automatic drive switched off and ignores input entirely.
            if (carScript.isLifted) {
                carScript.SetAutomaticDrive(false, 0f);
                return;
            }
            // These states return before any reset, so moveDir keeps whatever value it had.
            if ((carScript.autoMove) || (!allowCarMovement) || (carScript.isUsingTool)) {
                return;
            }

            if (Application.isEditor)
            {
                // In the editor the mouse stands in for the first tracked touch, and only while
                // that touch is not claimed by other use.
                if (Input.GetMouseButton(0) && TouchManagerCR.Instance.currentTouches.Count > 0 && !TouchManagerCR.Instance.currentTouches[0].isUsingTouch)
                {
                    touchFound = false;
                    Vector3 touchPosition = Input.mousePosition;

                    if (!carScript.isUsingTool && !carScript.autoMove) {
                        // Presses in the middle band between the two thresholds leave moveDir
                        // unchanged.
                        if (touchPosition.x > Camera.main.pixelWidth * maxPosToMove || touchPosition.x < Camera.main.pixelWidth * minPosToMove) {
                            movingCarTouch = TouchManagerCR.Instance.currentTouches[0];

                            // While digging, the press is recorded but does not change the
                            // direction.
                            if (carScript.isDigging) {
                                lastNumberOfTouches = TouchManagerCR.Instance.currentTouches.Count;
                                return;
                            }
                            if (movingCarTouch.touchPos != Vector3.zero && !movingCarTouch.isUsingTouch)
                            {
                                TouchManagerCR.Instance.currentTouches[0].isMovingCar = true;
                                movingCarTouch.isMovingCar = true;
                                // Reads moveDir from the previous step, before it is recalculated
                                // below.
                                carBrake = Mathf.Abs(carScript.moveDir) > .8f;
                                touchFound = true;
                                if (!carScript.isDigging) {
                                    if (touchPosition.x > Camera.main.pixelWidth * maxPosToMove)
                                    {
                                        // Maps x from the forward threshold to 85% of the width
                                        // onto 0..1, then clamps it into [minMovedir, 1]. On a
                                        // 1000 px screen with the defaults, x=775 gives 0.5, x=720
                                        // gives 0.13 raised to 0.5, and x=900 gives 1.
                                        carScript.moveDir = Mathf.InverseLerp(Camera.main.pixelWidth * maxPosToMove, Camera.main.pixelWidth * .85f, touchPosition.x);
                                        carScript.moveDir = Mathf.Clamp(carScript.moveDir, minMovedir, 1f);
                                    }
                                    else if (touchPosition.x < Camera.main.pixelWidth * minPosToMove)
                                    {
                                        // Mirrors the forward case toward 15% of the width, then
                                        // negates it; with the defaults x=225 gives -0.5.
                                        carScript.moveDir = -Mathf.InverseLerp(Camera.main.pixelWidth * minPosToMove, Camera.main.pixelWidth * .15f, touchPosition.x);
                                        carScript.moveDir = Mathf.Clamp(carScript.moveDir, -1f, -minMovedir);
                                    }
                                    else
                                    {
                                        carScript.moveDir = 0f;
                                    }

                                    // The top-left corner produces no drive.
                                    if (touchPosition.y > Camera.main.pixelHeight * maxYPosToMove && touchPosition.x < Camera.main.pixelWidth * .15f) {
                                        carScript.moveDir = 0f;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no press, the car stops, the claimed touch is cleared, and a brake
                    // sound plays once if braking was flagged.
                    carScript.moveDir = 0f;
                    touchFound = false;
                    movingCarTouch.touchPos = Vector3.zero;
                    movingCarTouch.isMovingCar = false;
                    if (carScript.playBrakeSounds && carBrake) {
                        ELLEDEX.SoundManager.PlayRandomSound(carScript.brakeSounds, false);
                        carBrake = false;
                    }
                }
                // Returns here, so the editor path skips the touch-count update at the end of the
                // method.
                return;
            }
            else
            {
                Touch[] touches = TouchManagerCR.Instance.touchStates;
                // Steers only when the count is unchanged since the last step and the raw touch
                // array lines up index for index with currentTouches. Any change in count falls
                // through to the stop branch below.
                if (TouchManagerCR.Instance.currentTouches.Count > 0 && lastNumberOfTouches == TouchManagerCR.Instance.currentTouches.Count && touches.Length == TouchManagerCR.Instance.currentTouches.Count)
                {
                    touchFound = false;
                    for (int i = 0; i < TouchManagerCR.Instance.currentTouches.Count; i++)
                    {
                        // A touch is processed if it is in the backward zone in any phase, is
                        // moving, is stationary in the forward zone, or has just begun while no
                        // tool, automatic drive or other use claims it; every other touch is
                        // skipped.
                        if ((carScript.isUsingTool || carScript.autoMove || TouchManagerCR.Instance.currentTouches[i].isUsingTouch || touches[i].phase != TouchPhase.Began) && touches[i].phase != TouchPhase.Moved && !(touches[i].phase == TouchPhase.Stationary && touches[i].position.x > Camera.main.pixelWidth * maxPosToMove) && !(touches[i].position.x < Camera.main.pixelWidth * minPosToMove))
                        {
                            continue;
                        }

                        // Later qualifying touches overwrite moveDir, so the last one in the list
                        // wins.
                        movingCarTouch = TouchManagerCR.Instance.currentTouches[i];

                        if (carScript.isDigging) {
                            lastNumberOfTouches = TouchManagerCR.Instance.currentTouches.Count;
                            return;
                        }

                        if (movingCarTouch.touchPos != Vector3.zero && !movingCarTouch.isUsingTouch)
                        {
                            TouchManagerCR.Instance.currentTouches[i].isMovingCar = true;
                            movingCarTouch.isMovingCar = true;
                            carBrake = Mathf.Abs(carScript.moveDir) > .8f;
                            touchFound = true;
                            if (!carScript.isDigging) {
                                if (touches[i].position.x > Camera.main.pixelWidth * maxPosToMove)
                                {
                                    carScript.moveDir = Mathf.InverseLerp(Camera.main.pixelWidth * maxPosToMove, Camera.main.pixelWidth * .85f, touches[i].position.x);
                                    carScript.moveDir = Mathf.Clamp(carScript.moveDir, minMovedir, 1f);
                                }
                                else if (touches[i].position.x < Camera.main.pixelWidth * minPosToMove)
                                {
                                    carScript.moveDir = -Mathf.InverseLerp(Camera.main.pixelWidth * minPosToMove, Camera.main.pixelWidth * .15f, touches[i].position.x);
                                    carScript.moveDir = Mathf.Clamp(carScript.moveDir, -1f, -minMovedir);
                                }
                                else
                                {
                                    // Reached by a touch that began or moved in the middle band,
                                    // which stops the car.
                                    carScript.moveDir = 0f;
                                }

                                // Same top-left dead corner as in the editor path.
                                if (touches[i].position.y > Camera.main.pixelHeight * maxYPosToMove) {
                                    if (touches[i].position.x < Camera.main.pixelWidth * .15f) {
                                        carScript.moveDir = 0f;
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // Runs when there are no touches or the count changed, stopping the car for
                    // that step.
                    carScript.moveDir = 0f;
                    touchFound = false;
                    movingCarTouch.touchPos = Vector3.zero;
                    movingCarTouch.isMovingCar = false;
                    if (carScript.playBrakeSounds && carBrake) {
                        ELLEDEX.SoundManager.PlayRandomSound(carScript.brakeSounds, false);
                        carBrake = false;
                    }
                }                
            }
            // Records the count for the next step's comparison.
            lastNumberOfTouches = TouchManagerCR.Instance.currentTouches.Count;
        }

        private void OnDestroy()
        {
            
        }
    }

}
