/*
 * Runs the road scene's finale once the player's car enters this trigger. OnTriggerEnter2D takes
 * the car away from the player and starts automatic driving. Update then steers the car toward
 * carFinalPos until it is within 2 units, and only then starts the PNJ's jump tweens, ending with
 * OneLastJump. A timer then triggers the wink and, 2.4 seconds later, the garage load.
 * FollowCameraCR reads isInEnding, screenZoom and screenPosTransform from here, so moving
 * screenPosTransform is what steers the camera.
 */
using CR.Managers;
using ELLEDEX;
using UnityEngine;

namespace CR
{
    /// <summary>
    /// animation at the end of carl's ending : pnj doing flips on the truck and getting back to the menu.
    /// It is placed onto the road scene and waits for the player to enter its trigger. When it does, the player and pnj
    /// animations begin and camera is set to a specific zone. It then waits for the animations to finish and loads main menu.
    /// </summary>
    public class EndGameAnimationController : MonoBehaviour
    {
        [Header("Tom Animation")]
        public GeneratePNJ pnjGenerator;

        /// <summary>
        /// Set by AssignAndInitPNJ. If it is still null once the car is positioned, Update skips
        /// the jumps and goes straight to the closing timer.
        /// </summary>
        [HideInInspector]
        public GameObject pnjCar;

        public Transform pnjPos;
        public Transform carJumpPos;
        public Transform screenPosTransform;

        public float targetMoveDir = 0.2f;

        public float carJumpTime = 0.5f;

        [Range(2, 5)]
        public int carNumOfJumps = 2;

        [Header("Screen values")]
        public float screenZoom = 100;

        public float camAnimationTime = 1;

        /// <summary>
        /// Counted from the frame after the jumps are launched. The wink fires once waitingTime has
        /// passed and the scene load after waitingTime + 2.4, so the default of 2 gives 2 s and 4.4
        /// s.
        /// </summary>
        [Header("Return To Main Menu")]
        public float waitingTime = 2;

        public Transform carFinalPos;
        public bool isInEnding = false;

        public GameObject particlesParent;
        private WheelJointCarMovement carScript;

        private float startCarDir;
        private float startDistanceToPos;

        private float startCarMoveDir;

        private float distanceToPos;

        private FollowCameraCR cam;
        private bool isPositioned = false;
        private Vector3 camFinalPos;
        private bool pnjJumped = false;
        private float timer = 0;

        private bool sceneLoaded = false;

        private bool carlWinked = false;

        void Awake()
        {
            if (pnjGenerator == null)
                pnjGenerator = GetComponentInChildren<GeneratePNJ>();

            if (pnjGenerator )
                pnjGenerator.AddOnGeneratedActionOrCallIfAlreadyGenerated(AssignAndInitPNJ);

            particlesParent.SetActive(false);
        }

        private void Start()
        {
            cam = Camera.main.GetComponent<FollowCameraCR>();
            camFinalPos = screenPosTransform.position;
            camFinalPos.z = cam.transform.position.z;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (DataRoadworks.GetCar() == null) return;

            // The player is recognised by a collider on layer 9 whose root is the selected car
            // when DataRoadworks exists, or otherwise by any collider under a
            // WheelJointCarMovement flagged as the player.
            if ((Singleton<DataRoadworks>.Instance != null && other.gameObject.layer == 9 &&
                 other.transform.root.Equals(DataRoadworks.GetCar().transform))
                || (Singleton<DataRoadworks>.Instance == null && other.GetComponentInParent<WheelJointCarMovement>()
                    && other.GetComponentInParent<WheelJointCarMovement>().isPlayer))
            {
                GaManagerRoadworks.EndRoadLevel(LogEventCallback.Finished, true);
                GaManagerRoadworks.EndRoadMode(LogEventCallback.Finished, true);

                isInEnding = true;

                carScript = Singleton<DataRoadworks>.Instance.selectedCar;
                carScript.allowLifting = false;
                var carInputScript = carScript.GetComponentInChildren<MoveCarInput>();
                carInputScript.allowCarMovement = false;
                carInputScript.isInEnding = true;

                // A car moving at 0.25 or less, stopped or reversing, is given full forward drive
                // of 1, while a car at 0.6 keeps 0.6.
                startCarMoveDir = carScript.moveDir <= 0.25 ? 1 : carScript.moveDir;

                startCarDir = Mathf.Abs(carScript.moveDir);

                startDistanceToPos = carScript.transform.position.x - carFinalPos.position.x;

                carScript.SetAutomaticDrive(true, startCarMoveDir);

                cam.isInEnding = true;

                // The camera target first snaps to where the camera already is and is then tweened
                // to the authored spot, so the camera glides instead of jumping. camFinalPos was
                // captured in Start, before this move.
                screenPosTransform.position = cam.transform.position;

                ELLEDEX.Tween.Launch(LeanTween.move(screenPosTransform.gameObject, camFinalPos, camAnimationTime));

                particlesParent.SetActive(true);
            }
        }

        void Update()
        {
            if (carScript != null && !isPositioned)
            {
                carScript.brakeTime = 0;
                Vector3 finalPos = carFinalPos.position;
                finalPos.y = carScript.transform.position.y;

                distanceToPos = carScript.transform.position.x - finalPos.x;

                // Remaps the current gap through the helper, with 8 and startDistanceToPos on one
                // side and 0 and startCarDir on the other. It then takes the size of the result
                // and raises it to at least targetMoveDir.
                var targetAccel = ELLEDEX.Functions.Math.TransformValueInNewRange(distanceToPos, 8, startDistanceToPos, 0, startCarDir);
                targetAccel = Mathf.Abs(targetAccel);

                targetAccel = Mathf.Max(targetMoveDir, targetAccel);

                // The sign points the car at the target: 5 units to its right with a strength of
                // 0.3 gives -0.3, while at or left of it gives +0.3.
                float targetDir = distanceToPos <= 0 ? targetAccel : -targetAccel;

                // Within 2 units on either side, driving stops, the brake sound plays, and
                // isPositioned lets the rest of Update run from this same frame on.
                if (Mathf.Abs(distanceToPos) > 2)
                {
                    carScript.SetAutomaticDrive(true, targetDir);
                    
                }
                else
                {
                    carScript.GetComponent<WheelJointCarMovement>().brakeTime = 0;
                    carScript.SetAutomaticDrive(false, 0);
                    isPositioned = true;
                    SoundManager.PlayRandomSound(carScript.brakeSounds);
                }
            }

            if (!isPositioned)
                return;

            if (!(bool)pnjCar)
                pnjJumped = true;

            if (!pnjJumped)
            {
                float pnjDelay = 1.8f;

                    SoundManager.PlaySoundWithDelay(Singleton<PNJManagerRoadworks>.Instance.pnjInfo.onEndingFinishSound, (pnjDelay + carJumpTime) - 0.2f);

                // Ping-pong tween between the PNJ's height and carJumpPos, playing the jump sound
                // on start. OneLastJump is passed to Tween.Launch with it.
                Tween.Launch(LeanTween.moveY(pnjCar, carJumpPos.position.y, carJumpTime)
                    .setEaseInExpo()
                    .setEaseOutExpo()
                    .setLoopPingPong(carNumOfJumps - 1)
                    .setDelay(pnjDelay)
                    .setOnStart(() => SoundManager.PlaySound(Singleton<PNJManagerRoadworks>.Instance.onEndingJumpSound)), OneLastJump);

                pnjJumped = true;
            }

            else if(!sceneLoaded)
            {
                timer += Time.deltaTime;

                if (!carlWinked && timer > waitingTime)
                {
                    carScript.PlayPonctualAnimation("wink");
                    carlWinked = true;
                }

                if (timer > 2.4 + waitingTime)
                {
                    DataRoadworks.RestartSaveParams();
                    //loading main menu

                    Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_Roadworks_SecondMenu");
                    sceneLoaded = true;
                }

            }
        }

        /// <summary>
        /// Generator callback. The PNJ is made unliftable and kept from rotating, and its sound
        /// controller is flagged for the ending. PlacePNJ then runs one second later by name
        /// through Invoke, so renaming PlacePNJ breaks this call.
        /// </summary>
        void AssignAndInitPNJ()
        {
            pnjCar = pnjGenerator.generatedPNJ.gameObject;
            
            var wheelScript = pnjCar.GetComponent<WheelJointCarMovement>();
            
            if (wheelScript)
            {
                wheelScript.allowLifting = false;
                wheelScript.carRigidbody2D.freezeRotation = true;
            }

            try
            {
                pnjCar.GetComponentInChildren<PNJSoundController>().isInEnding = true;
            }
            catch
            {
                Debug.Log("no pnjsoundcontroller in pnj generated");
            }

            this.Invoke("PlacePNJ", 1);
        }

        void OneLastJump()
        {
            // The touch-ground sound marks the landing from the earlier tween. The 0.4 s sound
            // delay matches the tween delay, so the jump sound starts with this jump, which goes
            // one unit higher than carJumpPos.
            SoundManager.PlaySound(Singleton<PNJManagerRoadworks>.Instance.onEndingTouchGroundSound);
            SoundManager.PlaySoundWithDelay(Singleton<PNJManagerRoadworks>.Instance.onEndingJumpSound, 0.4f);
            Tween.Launch(LeanTween.moveY(pnjCar, carJumpPos.position.y + 1, carJumpTime)
                .setEaseInExpo()
                .setEaseOutExpo()
                .setLoopPingPong(1)
                .setDelay(0.4f),
                () => SoundManager.PlaySound(Singleton<PNJManagerRoadworks>.Instance.onEndingTouchGroundSound));
        }

        void PlacePNJ()
        {
            // Physics on the PNJ is shut off first: body collision, wheel movement, every
            // collider, gravity and all rigidbody motion. After it is parented at pnjPos's origin
            // with no rotation, it moves only with pnjPos.
            if (pnjCar.GetComponentInChildren<CarBodyCollision>())
                pnjCar.GetComponentInChildren<CarBodyCollision>().enabled = false;
            pnjCar.GetComponent<WheelJointCarMovement>().enabled = false;
            var cols = pnjCar.GetComponentsInChildren<Collider2D>();

            foreach (Collider2D col in cols)
            {
                col.enabled = false;
            }

            var rigidbodies = pnjCar.GetComponentsInChildren<Rigidbody2D>();

            foreach (var rb in rigidbodies)
            {
                rb.gravityScale = 0;
                rb.constraints = RigidbodyConstraints2D.FreezeAll;
            }

            pnjCar.transform.rotation = Quaternion.identity;
            pnjCar.transform.parent = pnjPos;
            pnjCar.transform.localPosition = Vector3.zero;
        }
    }
}
