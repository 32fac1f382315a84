/*
 * Drives the generated PNJ car so it trails the player's car while the player is inside this
 * trigger, then lets it leave. SetPNJ, registered with the GeneratePNJ in Awake, takes the car's
 * WheelJointCarMovement and sets init; until then every handler returns early. Entering starts
 * automatic drive and following, and FixedUpdate then steers toward a point followDist behind the
 * player, slowing as it closes in. Leaving past the trigger's x sets exitedForward. FixedUpdate
 * then speeds the car away, plays the exit sounds, and once it is off screen hands it to
 * PNJManagerRoadworks, deactivates it and removes this script.
 */
using UnityEngine;
using ELLEDEX;
using Functions = ELLEDEX.Functions;

namespace CR
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class PNJFollowPlayer : MonoBehaviour
    {
        [Header("Following")]
        public float followSpeed = 0.32f;
        public float followDist = 15f;
        public float startDistBrakeValue = 5f;
        public GeneratePNJ generator;
        public bool disableTriggerWhenExitForward = false;
        public bool carAcceleratesAtEnding = true;
        [Header("Sounds")]
        public bool playSoundOnExit = true;
        public string soundExitName = "SFX/MAIN_GAME/J_CARL_Event_Finished";
        public bool playSoundOnStartMoving = true;
        [Header("Kill trigger at exit")]
        public CarlTriggerBehaviour[] triggersToKill;
        [Header("Read Only Values")]
        public Vector3 targetPos;
        public float distance;
        public float trueMoveDir = 1f;

        [SerializeField]
        private bool following = false;
        public bool exitedForward = false;

        private bool init = false;

        private WheelJointCarMovement carPnj;
        private WheelJointCarMovement carScript;

        private bool exitSoundPlayed = false;
        private bool followingSoundPlayed = false;

        private float carSpeedAfterExitingTrigger = 3f;

        /// <summary>
        /// 1 when the target is at or ahead of the PNJ car on x, -1 when it is behind, and 0 before
        /// the player car is known.
        /// </summary>
        private int Direction
        {
            get
            {
                return (carScript) ? (targetPos.x >= carPnj.transform.position.x) ? 1 : -1 : 0;
            }
        }
        
        private void Awake()
        {
            GetComponent<BoxCollider2D>().isTrigger = true;

            following = false;
            // A far-ahead target makes Direction 1 on the first entry, so the car first drives
            // forward at trueMoveDir, which starts at followSpeed.
            targetPos.x = 99999;
            trueMoveDir = followSpeed;

            if (generator == null)
            {
                Debug.LogError("PNJ Generator not assigned to follower script. Please, manually assign", gameObject);
                // Destroy takes effect later in the frame, which is why the next check tests
                // generator again rather than relying on this call.
                Destroy(this);
            }

            if (generator != null)
                generator.AddOnGeneratedActionOrCallIfAlreadyGenerated(SetPNJ);
        }
        
        private void FixedUpdate()
        {
            if (!init)
                return;

            // No steering happens while the PNJ car is digging.
            if (carPnj.isDigging)
                return;

            if (following && carScript && carPnj)
            {
                targetPos = carScript.transform.position;
                targetPos.x -= followDist;
                distance = Mathf.Abs(carPnj.transform.position.x - targetPos.x);
                
                // Speed comes from the horizontal gap to the target, passed through
                // TransformValueInNewRange over 0..startDistBrakeValue into 0..followSpeed. It is
                // then capped at followSpeed and cut to 0 below 0.1, so the car stops instead of
                // creeping.
                trueMoveDir = Functions.Math.TransformValueInNewRange(distance, 0f, startDistBrakeValue, 0f, followSpeed);
                trueMoveDir = Mathf.Min(trueMoveDir, followSpeed);

                if (trueMoveDir < 0.1)
                    trueMoveDir = 0;

                // The sign comes from Direction: a target behind the car makes it reverse.
                carPnj.moveDir = trueMoveDir * Direction;
            }
            else if(!following && exitedForward && carScript && carPnj)
            {
                if(carAcceleratesAtEnding)
                {
                    if (carPnj.isGrounded)
                        carSpeedAfterExitingTrigger = carSpeedAfterExitingTrigger * 1.1f;

                    if (playSoundOnExit && !exitSoundPlayed)
                    {
                        SoundManager.PlaySound(soundExitName, false);

                        SoundManager.PlaySoundWithDelay(PNJManagerRoadworks.Instance.pnjInfo.onFinishEventSound, 0.5f, true, false);
                        exitSoundPlayed = true;
                    }

                    carPnj.SetAutomaticDrive(true, carSpeedAfterExitingTrigger);

                    // Once the car's bounds leave the screen, the listed triggers are exited
                    // manually. The car is given back to the manager if it holds none, then parked
                    // and deactivated, and this follower is removed.
                    if (!Functions.ScreenInfo.IsInsideScreen(carPnj.transform, carPnj.spineTransform.GetComponent<Renderer>().bounds, true))
                    {
                        if(triggersToKill.Length > 0)
                        {
                            for (int i = 0; i < triggersToKill.Length; i++)
                            {
                                triggersToKill[i].triggeredManually = true;
                                triggersToKill[i].ExitTrigger(false);
                            }
                        }

                        if (!PNJManagerRoadworks.PNJExists())
                        {
                            PNJManagerRoadworks.SetPNJCar(carPnj.gameObject);
                        }
                        PNJManagerRoadworks.SetPNJCarActive(false);
                        Destroy(this);
                    }
                }
                else
                {
                    // Without end acceleration, the car is stopped and exitedForward is reset, so
                    // this branch runs only once per forward exit.
                    carPnj.SetAutomaticDrive(false, 0);
                    exitedForward = false;
                }
            }
        }
        
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (!init)
                return;

            // Refreshed on every entry; it must be set before Direction is read below.
            carScript = CR.Managers.DataRoadworks.GetCar();

            if (carScript && col.transform.root.transform.Equals(CR.Managers.DataRoadworks.GetCar().transform))
            {
                if(carPnj == null)
                {
                    Debug.LogError("PNJ is not initialized when car entered the trigger, check why");
                    return;
                }

                if (playSoundOnStartMoving && !followingSoundPlayed)
                {
                    followingSoundPlayed = true;
                    SoundManager.PlaySoundWithDelay(PNJManagerRoadworks.Instance.pnjInfo.onEventActionSound, 1.0f, true, false);
                }

                carPnj.SetAutomaticDrive(true, trueMoveDir * Direction);
                following = true;
            }
        }

        private void OnTriggerExit2D(Collider2D col)
        {
            if (!init || carScript == null)
                return;

            if (carScript != null && col.transform.root.Equals(carScript.transform))
            {
                following = false;

                // A forward exit means the player car left on the side with greater x than this
                // trigger.
                if(carScript.transform.position.x > transform.position.x)
                {
                    exitedForward = true;

                    if (disableTriggerWhenExitForward)
                        GetComponent<BoxCollider2D>().enabled = false;
                }

                // Leaving backward stops the PNJ car where it is.
                if (!exitedForward)
                {
                    carPnj.SetAutomaticDrive(false, 0);
                }
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(targetPos, 1f);
        }

        private void SetPNJ()
        {
            Debug.Log("assigning PNJ Car");

            // Relies on the generator storing generatedPNJ before its callbacks run, which
            // OnPNJRecuperated does.
            carPnj = generator.generatedPNJ.GetComponent<WheelJointCarMovement>();

            if (carPnj)
            {
                init = true;
            }
            else
            {
                Debug.LogError("Car PNJ could not be found, check why");
            }
        }
    }
}
