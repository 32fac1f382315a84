/*
 * Acts as a trigger zone on the road: when the player's car enters, it applies a configured set of
 * changes, such as a road analytics event, a sound, car handling, camera framing or a custom
 * camera position, gravity, and clearing Physicstouch objects from view. Start caches the follow
 * camera and the car and records their current values as defaults. If no car exists yet, LateStart
 * is subscribed to DataRoadworks.OnCarSet to do this later. ChangeValues applies the settings on
 * entry, OnTriggerStay2D keeps re-applying some of them every physics step, and Update eases the
 * camera. On exit, ReturnToDefaults restores values, and ExitTrigger can disable the collider so
 * the zone acts only once.
 */
namespace CR
{
    using ELLEDEX;
    using ELLEDEX.Functions;
    using CR.Managers;
    using UnityEngine;

    [RequireComponent(typeof(BoxCollider2D))]
    public class CarlTriggerBehaviour : MonoBehaviour, ISoundLoader
    {
        [Header("Firebase Event")]
        public bool triggerFirebaseEvent;
        public string eventName = string.Empty;
        public bool exitEventOnlyIfCarIsForward;

        [Header("Camera Triggers")]
        public bool changeCamValues;
        public float ortographicSize = 20;
        public float zoomTime = 1;
        public float carScreenPosAmplitude = 0.85f;
        public Vector3 fixedScreenOffset = new Vector3(0.5f, 0.13f, 0);

        [Header("Custom Camera Position")]
        public bool changeCamToCustom;
        public Transform customCamPosition;
        /// <summary>
        /// Orthographic size that Update eases the main camera toward, over camTimeToPosition,
        /// while the follow script is disabled by this zone.
        /// </summary>
        public float camSize = 20.7f;
        /// <summary>
        /// followTime given to the follow camera when it is re-enabled on exit. From there, Update
        /// eases followTime back to the recorded startFollowTime.
        /// </summary>
        public float camFollowTime = 1;
        public float camTimeToPosition = 1;
        public float camTimeToReturnToDefault = 1;
        /// <summary>
        /// When false, the custom camera keeps its current y and only x is eased toward
        /// customCamPosition.
        /// </summary>
        public bool changeYCamPos;

        [Header("Car Triggers")]
        public bool changeCarValues;
        public bool allowCarMovement = true;
        public bool allowLifting = true;
        public bool slowCar;
        /// <summary>
        /// Target for car.slowedSpeed, tweened on entry with sine easing over timeToSlow. On exit
        /// the value is tweened back to 1.
        /// </summary>
        public float slowedSpeed = 0.3f;
        public float timeToSlow = 1f;
        public float accelerationTime = 1;
        public float brakeTime = 0.7f;
        public bool autoMove;

        [Header("Gravity Changer")]
        public bool changeGravity;
        public float newGravity = 3;
        /// <summary>
        /// Uses the car's own startingGravity instead of newGravity while the car is in the zone.
        /// </summary>
        public bool setToStartGravity;

        [Header("Sound Launcher")]
        public bool playSound;
        public string soundName = string.Empty;
        [Tooltip("x = volume, y = pitch, z = loop lerp speed")]
        public Vector3 soundValues = new Vector3(1, 1, 0.5f);
        [Tooltip("x = volume, y = pitch, z = loop lerp speed")]
        public Vector3 bgSoundVolume = new Vector3(1, 1, 1);
        public bool playPNJEventSound;
        /// <summary>
        /// Moves the one-shot sound from entry to exit. While this is set, no sound, looping or
        /// one-shot, starts on entry.
        /// </summary>
        public bool playOnExit;
        public bool isLoopSound;
        /// <summary>
        /// Delay in seconds for the one-shot entry sound. It is scheduled through Invoke by method
        /// name, so PlaySoundWithDelay must keep its name.
        /// </summary>
        public float soundDelay = 0f;
        public bool dependsOnCarMoveSpeed;

        [Header("Physics Touch Triggers")]
        public bool makeScreenPhysicsTouchFallDownOnEnter;
        public bool makeScreenPhysicsTouchFallDownInsideZone;

        [Header("Dig Zone")]
        public bool zoneWithPNJ = false;

        [Header("Misc")]
        public bool launchTriggerOnStart = false;
        public bool hideGoForwardArrow;
        public bool activateGroundCam;
        public bool activateFirstLiquidCam;
        public bool activateSecondLiquidCam;

        [HideInInspector]
        public bool triggeredManually;

        [Header("On Exit Values")]
        public bool returnToDefaultOnExit = true;
        public bool disableOnExit = true;

        // default start
        private float startAccelerationTime = 1;
        /// <summary>
        /// Fallback defaults for when no car or camera is found. Start and LateStart overwrite them
        /// with live values, so an exit restores what was in place before the zone.
        /// </summary>
        private float startBrakeTime = 0.7f;
        private float startCarScreenPosAmplitude = 0.85f;
        private float startFollowTime = 0.5f;
        private float startZoomAmplitude = 3.5f;
        private float startZoomTime = 1;
        private Vector3 startFixedScreenOffset = new Vector3(0.5f, 0.13f, 0);

        /// <summary>
        /// Once set, later entries skip ChangeValues. Every place that sets it also disables the
        /// collider.
        /// </summary>
        private bool disabledBecauseFinished;
        private bool startLaunched = true;

        /// <summary>
        /// Set by enter and stay for the player, and cleared by ExitTrigger. Update drives the
        /// custom camera only while it is true.
        /// </summary>
        private bool insideZone;
        /// <summary>
        /// Set when the custom camera takes over. Once outside the zone, Update eases followTime
        /// back until it is within 0.01 of the default, then clears it.
        /// </summary>
        private bool camRepositioning;
        /// <summary>
        /// Stay time summed over all Physicstouch colliders inside the zone. Each time it passes 2
        /// seconds, the Physicstouch being processed is pushed off screen and the sum restarts.
        /// </summary>
        private float tickTimerPhysicsTouchDisappear;
        /// <summary>
        /// SmoothDamp velocity shared by the orthographic-size easing inside the zone and the
        /// followTime easing after exit.
        /// </summary>
        private float smoothSizeTime;
        private Vector3 smoothPosTime;

        private FollowCameraCR cam;
        private WheelJointCarMovement car;
        [SerializeField]
        private HelpMovementCanvas goArrow;
        private SMLoopSound loopSound;

        void Awake()
        {
            if (this.launchTriggerOnStart)
            {
                this.startLaunched = false;
            }
        }

        void Start()
        {
            // Zones without an IInteractable on the same object are moved to layer 27;
            // interactable ones keep their layer.
            if (this.GetComponent<CR.Interfaces.IInteractable>() == null)
            {
                this.gameObject.layer = 27;
            }
            // The collider is forced on and into trigger mode, since all the zone logic runs
            // through trigger callbacks.
            this.GetComponent<BoxCollider2D>().enabled = true;
            this.GetComponent<BoxCollider2D>().isTrigger = true;

            this.cam = Camera.main.GetComponent<FollowCameraCR>();
            this.car = DataRoadworks.GetCar();

            if (this.car == null)
            {
                // With no car yet, LateStart fills in the car and its defaults when DataRoadworks
                // announces one.
                DataRoadworks.OnCarSet += this.LateStart;
            }

            this.goArrow = FindObjectOfType<HelpMovementCanvas>();

            if (car)
            {
                startAccelerationTime = car.accelerationTime;
                startBrakeTime = car.brakeTime;
            }
            if (cam)
            {
                startZoomTime = cam.zoomTime;
                startCarScreenPosAmplitude = cam.carScreenPosAmplitude;
                startFixedScreenOffset = cam.fixedScreenOffset;
                startFollowTime = cam.followTime;
                startZoomAmplitude = cam.zoomAmplitude;
            }
            // With a custom camera, the follow script is turned off and the camera jumps straight
            // to customCamPosition before ChangeValues runs. Entry callbacks become active only
            // after that.
            if (this.launchTriggerOnStart)
            {
                Debug.Log("launching start");
                if (this.changeCamToCustom)
                {
                    var savedCamera = this.cam;
                    Debug.Log("changing custom cam");
                    this.camRepositioning = false;
                    this.cam.enabled = false;
                    this.cam.transform.position = this.customCamPosition.position;
                    this.cam = null;
                    this.cam = savedCamera;
                }

                this.ChangeValues();
                this.startLaunched = true;
            }
        }

        /// <summary>
        /// ISoundLoader hooks: this zone preloads nothing, and KeepSounds asks for nothing to be
        /// kept.
        /// </summary>
        public void LoadSounds()
        {
            // Intentionally left empty
        }

        public void UnloadSounds()
        {
            // Intentionally left empty
        }

        public bool KeepSounds()
        {
            return false;
        }

        /// <summary>
        /// Same default capture as Start, run once a car is set. It does not record zoom time or
        /// zoom amplitude, so those keep their field or Start values.
        /// </summary>
        private void LateStart(WheelJointCarMovement carPlayer)
        {
            this.cam = Camera.main.GetComponent<FollowCameraCR>();
            this.car = carPlayer;

            if (car)
            {
                startAccelerationTime = car.accelerationTime;
                startBrakeTime = car.brakeTime;
            }
            if (this.cam)
            {
                startCarScreenPosAmplitude = cam.carScreenPosAmplitude;
                startFixedScreenOffset = cam.fixedScreenOffset;
                startFollowTime = cam.followTime;
            }
        }

        /// <summary>
        /// Nothing happens until a car is known. Outside the zone it only finishes the followTime
        /// easing; inside, it eases the camera toward the custom position and size.
        /// </summary>
        void Update()
        {
            if (this.car == null)
            {
                return;
            }

            if (!this.insideZone)
            {
                if (this.camRepositioning)
                {
                    this.cam.followTime = Mathf.SmoothDamp(cam.followTime, this.startFollowTime, ref this.smoothSizeTime, this.camTimeToReturnToDefault);
                    if (Mathf.Abs(this.cam.followTime - this.startFollowTime) < 0.01f)
                    {
                        this.cam.followTime = this.startFollowTime;
                        this.camRepositioning = false;
                    }
                }
                return;
            }

            // A disabled follow camera is the sign that ChangeValues handed the camera over. The
            // camera keeps its own z, so only x, and optionally y, move.
            if (this.changeCamToCustom && !this.cam.enabled)
            {
                Vector3 pos = this.customCamPosition.position;
                pos.z = Camera.main.transform.position.z;
                if (!this.changeYCamPos)
                {
                    pos.y = Camera.main.transform.position.y;
                }
                Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, pos, ref this.smoothPosTime, this.camTimeToPosition);
                Camera.main.orthographicSize = Mathf.SmoothDamp(Camera.main.orthographicSize, this.camSize, ref this.smoothSizeTime, this.camTimeToPosition);
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            // Physicstouch objects that enter are pushed off screen; only the player's colliders
            // go on to the zone logic below.
            if (this.makeScreenPhysicsTouchFallDownOnEnter && col.GetComponent<Physicstouch>() != null)
            {
                col.GetComponent<Physicstouch>().MakeDisappearFromScreen();
            }
            if (!CR.Managers.DataRoadworks.PlayerIsCollider(col))
            {
                return;
            }

            this.insideZone = true;

            if (this.car == null)
            {
                this.car = DataRoadworks.GetCar();
            }

            // PlayerIsCollider filters out non-player colliders. Here the collider must also sit
            // under the car's own root, and startLaunched holds entries back until a
            // start-launched zone has applied itself.
            if (this.car == null || !col.transform.root.gameObject.Equals(this.car.gameObject) || !this.startLaunched)
            {
                return;
            }

            if (!this.goArrow)
            {
                this.goArrow = FindObjectOfType<HelpMovementCanvas>();
            }

            if (this.zoneWithPNJ)
            {
                this.car.digZoneWithPNJ = true;
            }
            // Values are applied only while the zone is not marked finished. The ground cameras
            // and the arrow are still handled below.
            if (!this.disabledBecauseFinished)
            {
                this.ChangeValues();
            }
            if (this.activateGroundCam)
            {
                Camera.main.GetComponent<FollowCameraCR>().SetGroundCams(this.activateFirstLiquidCam);
            }
            if (this.hideGoForwardArrow && this.goArrow != null)
            {
                this.goArrow.BlockArrow(true);
            }
        }

        /// <summary>
        /// Runs every physics step while a collider stays inside. For the player, it re-applies
        /// gravity and car flags each step, so changes made elsewhere are overwritten while the car
        /// is in the zone. allowLifting can only be switched on here, and with allowCarMovement
        /// false the car is held with moveDir 0.
        /// </summary>
        void OnTriggerStay2D(Collider2D col)
        {
            if (this.makeScreenPhysicsTouchFallDownInsideZone && col.GetComponent<Physicstouch>() != null)
            {
                this.tickTimerPhysicsTouchDisappear += Time.deltaTime;
                if (this.tickTimerPhysicsTouchDisappear > 2)
                {
                    col.GetComponent<Physicstouch>().MakeDisappearFromScreen();
                    this.tickTimerPhysicsTouchDisappear = 0;
                }
            }
            if (!CR.Managers.DataRoadworks.PlayerIsCollider(col))
            {
                return;
            }

            this.insideZone = true;
            if (this.changeGravity)
            {
                this.car.carRigidbody2D.gravityScale = this.setToStartGravity ? this.car.startingGravity : this.newGravity;
            }
            if (this.changeCarValues)
            {
                if (this.slowCar)
                {
                    this.car.isSlowed = true;
                }
                if (!this.car.allowLifting)
                {
                    this.car.allowLifting = this.allowLifting;
                }
                if (!this.allowCarMovement)
                {
                    this.car.carMove.allowCarMovement = false;
                    this.car.moveDir = 0;
                }
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            // A zone with returnToDefaultOnExit off does nothing on exit and keeps its changes
            // after the car leaves.
            if (!this.returnToDefaultOnExit || !CR.Managers.DataRoadworks.PlayerIsCollider(col))
            {
                return;
            }
            if (this.disableOnExit)
            {
                // Only a car more than 20 units past the zone's x disables the collider, so
                // reversing out of the zone leaves it active for another entry.
                if (this.car.transform.position.x > this.transform.position.x + 20f)
                {
                    this.disabledBecauseFinished = true;
					this.GetComponent<Collider2D>().enabled = false;
                }
            }
            if (this.zoneWithPNJ)
            {
                this.car.digZoneWithPNJ = false;
            }
            // Passes true, so ExitTrigger keeps the collider unless the distance check above
            // already disabled it.
            this.ExitTrigger(true);
        }

        /// <summary>
        /// Can be called from elsewhere to end the zone. With the default false, it also marks the
        /// zone finished and disables its collider. It does nothing outside play mode.
        /// </summary>
        public void ExitTrigger(bool stayActiveAfterExit = false)
        {
            if (!Application.isPlaying) return;
            this.insideZone = false;
            this.tickTimerPhysicsTouchDisappear = 0;
            this.ReturnToDefaults();
            if (this.activateGroundCam)
            {
                Camera.main.GetComponent<FollowCameraCR>().SetGroundCams(false);
            }
            if (this.hideGoForwardArrow && this.goArrow)
            {
                this.goArrow.BlockArrow(false);
                this.goArrow.ShowArrow();
            }
            if (!stayActiveAfterExit)
            {
                this.disabledBecauseFinished = true;
                this.GetComponent<Collider2D>().enabled = false;
            }
        }

        public void ChangeValues()
        {
            if (this.triggerFirebaseEvent)
            {
                Managers.GaManagerRoadworks.StartEventInRoad(this.eventName);
            }
            if (this.playSound && !this.playOnExit)
            {
                if (this.playPNJEventSound)
                {
                    // The event sound comes from the PNJManagerRoadworks singleton's pnjInfo.
                    // Volume and pitch are applied only when a sound object comes back.
                    var sound = SoundManager.PlaySound(Singleton<PNJManagerRoadworks>.Instance.pnjInfo.onEventActionSound);
                    if (sound != null)
                    {
                        sound.SetPitch(this.soundValues.y).SetVolume(this.soundValues.x);
                    }
                }
                else
                {
                    if (this.isLoopSound)
                    {
                        // The handle is kept so ReturnToDefaults can stop this loop, fading with
                        // soundValues.z.
                        this.loopSound = SoundManager.PlayLoopSound(this.soundName, this.soundValues.x, this.soundValues.y);
                        this.loopSound.SetTargetValues(this.soundValues.x, this.soundValues.y, this.soundValues.z);
                    }
                    else
                    {
                        this.Invoke("PlaySoundWithDelay", this.soundDelay);
                    }
                }
            }
            if (this.car != null && this.changeCarValues)
            {
                // All handling fields are overwritten as one set, including allowCarMovement and
                // autoMove, so the zone's own defaults take effect even for fields it is not meant
                // to change.
                this.car.accelerationTime = this.accelerationTime;
                this.car.brakeTime = this.brakeTime;
                this.car.carMove.allowCarMovement = this.allowCarMovement;
                this.car.allowLifting = this.allowLifting;
                this.car.autoMove = this.autoMove;
                this.car.isSlowed = this.slowCar;
                // slowedSpeed is tweened from its current value after a 0.01 second delay. For
                // example, with the defaults it goes from 1 to 0.3 over 1 second.
                Tween.Launch(LeanTween.value(this.gameObject, this.car.slowedSpeed, this.slowedSpeed, this.timeToSlow).setEaseInOutSine().setOnUpdate((float value) =>
                    {
                        this.car.slowedSpeed = value;
                    }).setDelay(0.01f), null);
            }
            if (this.cam != null && this.changeCamValues)
            {
                // When both changeCamValues and changeCamToCustom are set, changeCamValues wins.
                this.cam.useCustomCamAmplitude = true;
                this.cam.carScreenPosAmplitude = this.carScreenPosAmplitude;
                this.cam.fixedScreenOffset = this.fixedScreenOffset;
                this.cam.customCamSize = this.ortographicSize;
                this.cam.zoomTime = this.zoomTime;
            }
            else if (this.cam != null && this.changeCamToCustom && this.customCamPosition != null)
            {
                // Disabling the follow script hands the camera to this zone's Update, and
                // camRepositioning queues the followTime easing for after exit.
                this.cam.enabled = false;
                this.camRepositioning = true;
            }
            if (this.car != null && this.changeGravity)
            {
                this.car.carRigidbody2D.gravityScale = this.setToStartGravity ? this.car.startingGravity : this.newGravity;
            }
            if (this.makeScreenPhysicsTouchFallDownOnEnter)
            {
                // Scans every Physicstouch in the scene and pushes off those whose renderer bounds
                // are on screen.
                var physicsTouchs = FindObjectsOfType<Physicstouch>();
                for (int i = 0; i < physicsTouchs.Length; i++)
                {
                    if (ScreenInfo.IsInsideScreen(physicsTouchs[i].transform, physicsTouchs[i].rend.bounds))
                    {
                        physicsTouchs[i].MakeDisappearFromScreen();
                    }
                }
            }
        }

        /// <summary>
        /// Target of the by-name Invoke in ChangeValues. Volume and pitch are set only when a sound
        /// is returned.
        /// </summary>
        public void PlaySoundWithDelay()
        {
            var sound = SoundManager.PlaySound(this.soundName);
            if (sound != null)
            {
                sound.SetPitch(this.soundValues.y).SetVolume(this.soundValues.x);
            }
        }

        /// <summary>
        /// Undoes each category the zone changed. Car handling goes back to fixed values (movement
        /// on, lifting on, autoMove off) plus the recorded acceleration and brake times, not to
        /// whatever was set before entry.
        /// </summary>
        public void ReturnToDefaults()
        {
            if (this.triggerFirebaseEvent)
            {
                if (!this.exitEventOnlyIfCarIsForward)
                {
                    GaManagerRoadworks.EndEventInRoad(this.eventName);
                }
                else
                {
                    if (this.car.transform.position.x > this.transform.position.x || this.triggeredManually)
                    {
                        GaManagerRoadworks.EndEventInRoad(this.eventName);
                        this.triggeredManually = false;
                    }
                    else if (this.car.transform.position.x < this.transform.position.x && !this.triggeredManually)
                    {
                        GaManagerRoadworks.EndEventInRoad(this.eventName);
                    }
                }
            }
            if (this.car != null && this.changeCarValues && this.returnToDefaultOnExit)
            {
                this.car.carMove.allowCarMovement = true;
                this.car.allowLifting = true;
                this.car.autoMove = false;
                this.car.accelerationTime = this.startAccelerationTime;
                this.car.brakeTime = this.startBrakeTime;
                // slowedSpeed is tweened back to 1. ResetSlowCar clears isSlowed 0.2 seconds after
                // that tween completes.
                Tween.Launch(LeanTween.value(this.gameObject, this.car.slowedSpeed, 1, this.timeToSlow).setEaseInOutSine().setOnUpdate((float value) =>
                    {
                        this.car.slowedSpeed = value;
                    }).setDelay(0.01f), () =>
                    {
                        this.Invoke("ResetSlowCar", 0.2f);
                    });
            }
            if (this.cam != null && this.changeCamValues && this.returnToDefaultOnExit)
            {
                this.cam.useCustomCamAmplitude = false;
                this.cam.carScreenPosAmplitude = this.startCarScreenPosAmplitude;
                this.cam.fixedScreenOffset = this.startFixedScreenOffset;
                this.cam.zoomAmplitude = this.startZoomAmplitude;
                this.cam.zoomTime = this.startZoomTime;
            }
            else if (this.cam != null && this.changeCamToCustom && this.returnToDefaultOnExit)
            {
                this.cam.enabled = true;
                this.cam.followTime = camFollowTime;
                this.cam.carScreenPosAmplitude = this.startCarScreenPosAmplitude;
                this.cam.fixedScreenOffset = this.startFixedScreenOffset;
            }
            if (this.car != null && this.changeGravity && this.returnToDefaultOnExit)
            {
                // Gravity is reset to the car's startingGravity, not to a value recorded on entry.
                this.car.carRigidbody2D.gravityScale = this.car.startingGravity;
            }
            if (this.playSound)
            {
                if (this.playOnExit)
                {
                    // One-shot exit sound for zones using playOnExit.
                    SoundManager.PlaySound(this.soundName).SetVolume(this.soundValues.x).SetPitch(this.soundValues.y);
                }
                else
                {
                    if (this.isLoopSound)
                    {
                        // Stops the loop started in ChangeValues, fading with soundValues.z.
                        SoundManager.StopLoopSound(this.loopSound, true, this.soundValues.z);
                    }
                }
            }
        }

        /// <summary>
        /// Called by name through Invoke once the slow-down tween back to 1 has ended.
        /// </summary>
        private void ResetSlowCar()
        {
            this.car.isSlowed = false;
        }
    }
}
