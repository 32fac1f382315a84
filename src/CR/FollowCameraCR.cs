/*
 * Moves the main camera each physics step in one of three modes: following the player car, framing
 * the car's current event, or framing the ending set up by EndGameAnimationController. Following
 * starts only after OnCarInitialized has stored the car and base zoom, either from Start when
 * target is set in the inspector or from a caller. Before any mode runs, a camera position left in
 * DataRoadworks is forced on the camera for 26 steps and then cleared. LoadLevel writes that
 * position, along with the car's, just before changing scene.
 */
using UnityEngine;
using CR.Managers;
using MM.Constants;
using ELLEDEX.Functions;
using UnityEngine.SceneManagement;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace CR
{
    /// <summary>
    /// Camera following the car
    /// </summary>
    public class FollowCameraCR : MonoBehaviour
    {
        #region serializable fields

        public LayerMask CameraRaycastGroundLayer;
        public Transform target;
        public WheelJointCarMovement carScript;
        public Camera mainCam;
        public GameObject liquidCam;
        public GameObject camMinPos;
        public float followTime;
        public Vector3 fixedScreenOffset;//1 = bottom left corner ; 0 = up right corner ; 0.5 : center

        #endregion

        #region camAmplitude

        /// <summary>
        /// Horizontal screen shift that trails the car's drive direction. The event and ending
        /// modes reset it to zero, so normal following resumes with no shift.
        /// </summary>
        private float calculatedAmplitude;
        public bool useCustomCamAmplitude;
        public float inputFollowTime = 0.7f;
        public float carScreenPosAmplitude = 0.75f;

        #endregion

        #region zoom

        private float zoom; //camera's max zoom
        public float zoomTime;
        /// <summary>
        /// OnCarInitialized rescales this field in place, so its aspect correction is applied once
        /// per call, while zoom restarts from startzoom each time.
        /// </summary>
        public float zoomAmplitude;
        public float customCamSize = 20;
        public float mainMenuStartZoomBigRatio = 16;
        public float mainMenuStartZoomSmallRatio = 12;
        public float minigamesCitySumSize = 8;
        
        private float startzoom;

        #endregion

        private Vector3 xVelocity, yVelocity;
        private float tVelocity;
        private float zVelocity;


        #region ending

        public bool isInEnding;

        [SerializeField]
        private EndGameAnimationController endingController;
        
        #endregion

        /// <summary>
        /// Counts forced-position steps. Start sets it to 26 when nothing is saved, so the forcing
        /// block is skipped.
        /// </summary>
        private int checkedCamPosTimes = 0;

        private bool m_init = false;

        void Start()
        {
            mainCam = Camera.main;
            startzoom = Camera.main.orthographicSize;

            //setting os the camera said by data roadworks
            if (Singleton<DataRoadworks>.Instance != null)
            {
                // The left-bound object is looked up by name on regular maps and destroyed on
                // minigame maps, which removes the clamp there.
                if (!Singleton<DataRoadworks>.Instance.isMinigameMap && !camMinPos)
                    camMinPos = GameObject.Find("CamMinPos");
                else if (Singleton<DataRoadworks>.Instance.isMinigameMap && camMinPos)
                    Destroy(camMinPos.gameObject);

                if (Singleton<DataRoadworks>.Instance.cameraPos != Vectors.Zero)
                    transform.position = Singleton<DataRoadworks>.Instance.cameraPos;
                else
                    checkedCamPosTimes = 26;
            }

            if (target != null)
                OnCarInitialized(target);
        }

        public void OnCarInitialized(Transform trg)
        {
            target = trg;
            carScript = target.GetComponent<WheelJointCarMovement>();
            carScript.SetIsPlayer(true);

            mainCam = Camera.main;
            
            //set up zoom starting values
            zoom = startzoom;
            // The orthographic size is half the screen height, so multiplying by 1.3333 and
            // dividing by the aspect keeps the visible width fixed. With startzoom 10, the size is
            // 10 at 4:3 and about 7.5 at 16:9, and both show about 26.7 units across.
            zoom *= 1.3333f;
            zoom /= ScreenInfo.GetAspectRatio();
            zoomAmplitude *= 1.3333f;
            zoomAmplitude /= ScreenInfo.GetAspectRatio();
            mainCam.orthographicSize = zoom;

            m_init = true;
        }

        void FixedUpdate()
        {
            // Steps 0 through 25 pin the camera to the saved position, 26 steps in all, and the
            // last one clears the saved value. Returning here keeps the follow logic from pulling
            // the camera away in the meantime.
            if(checkedCamPosTimes <= 25 && Singleton<DataRoadworks>.Instance != null && Singleton<DataRoadworks>.Instance.cameraPos != Vectors.Zero)
            {
                transform.position = Singleton<DataRoadworks>.Instance.cameraPos;
                if (checkedCamPosTimes >= 25)
                {
                    Singleton<DataRoadworks>.Instance.cameraPos = Vectors.Zero;
                }
                checkedCamPosTimes++;
                return;
            }

            if (!target || !m_init)
                return;

            if ((!carScript.currentEvent && !isInEnding) ||
                (carScript.currentEvent && !carScript.currentEvent.eventEnabled && !isInEnding))
            {
                if (!useCustomCamAmplitude)
                {
                    // Speed becomes a 0 to 1 fraction of maxFwdSpeed. At dirSpeed 5 and
                    // maxFwdSpeed 10, the size eases toward zoom plus half of zoomAmplitude, plus
                    // the minigame extra on minigame maps.
                    var speed = Mathf.Abs(carScript.dirSpeed);
                    //car follows on screen according to car's speed
                    float no = Mathf.InverseLerp(0, Mathf.Abs(carScript.maxFwdSpeed), Mathf.Abs(speed));

                    /*
                     * if main map is minigame city, screensize must be smaller
                     */
                    var additionalSize = Singleton<DataRoadworks>.Instance.isMinigameMap ? minigamesCitySumSize : 0;

                    //zoom depending of speed
                    mainCam.orthographicSize = Mathf.SmoothDamp(mainCam.orthographicSize,
                        Mathf.Lerp(zoom + additionalSize, zoom + zoomAmplitude + additionalSize, no), ref zVelocity,
                        zoomTime);
                }
                else
                {
                    mainCam.orthographicSize = Mathf.SmoothDamp(mainCam.orthographicSize, customCamSize, ref zVelocity,
                        zoomTime);
                }


                var tempFollowTime = inputFollowTime;

                // Screen shift from drive direction: moveDir 1 with an amplitude of 0.75 gives
                // 0.75. This is cut to 0.6 while digging or 0.225 while slowed, both with a
                // quicker 0.5 s smoothing.
                var tempScreenOffset = carScript.moveDir * carScreenPosAmplitude;

                if (carScript.isDigging)
                {
                    tempScreenOffset *= 0.8f;
                    tempFollowTime = 0.5f;
                }
                else if (carScript.isSlowed)
                {
                    tempScreenOffset *= 0.3f;
                    tempFollowTime = 0.5f;
                }

                calculatedAmplitude = Mathf.SmoothDamp(calculatedAmplitude, tempScreenOffset, ref tVelocity, tempFollowTime);


                // The smoothed shift is subtracted from the horizontal screen fraction, and the
                // world point at that fraction sets where the car should sit.
                float screenOffset = fixedScreenOffset.x;
                float finalOffset = screenOffset - calculatedAmplitude;

                Vector3 screenPos = Vectors.Zero;
                screenPos = Camera.main.ScreenToWorldPoint(new Vector3(
                    mainCam.pixelWidth * finalOffset,
                    mainCam.pixelHeight * fixedScreenOffset.y,
                    0));

                // The target is the car's position plus the vector from that screen point to the
                // car.
                Vector3 pos = carScript.transform.position
                              + (carScript.transform.position - screenPos);

                float maxUpDist = carScript.isDigging ? 30 : 15;

                //cast a ray down from target to know how far it can move up
                var hit = Physics2D.Raycast(target.position, -Vector2.up, 100, CameraRaycastGroundLayer);

                if (hit.collider != null)
                {
                    pos = new Vector3(pos.x, Mathf.Clamp(pos.y, hit.point.y - 1000000, hit.point.y + maxUpDist), pos.z);
                }

                var smoothDampDelay = followTime;

                if (carScript.isLifted)
                    smoothDampDelay *= 3;



                pos = Vector3.SmoothDamp(transform.position, pos, ref yVelocity,
                    smoothDampDelay);

                pos = new Vector3(pos.x, pos.y, -10);

                if (camMinPos != null)
                    pos.x = Mathf.Max(pos.x, camMinPos.transform.position.x);

                transform.position = pos;
            }
            //crash event initialization

            else if (!isInEnding)
            {
                // Event mode eases size and position toward the event's own values, with fixed
                // 0.65 s and 0.5 s smoothing.
                mainCam.orthographicSize = Mathf.SmoothDamp(mainCam.orthographicSize,
                    carScript.currentEvent.screenZoom, ref zVelocity, 0.65f);
                Vector3 pos = Vector3.SmoothDamp(transform.position,
                    carScript.currentEvent.screenPosTransform.position, ref yVelocity, 0.5f);

                pos = new Vector3(pos.x, pos.y, transform.position.z);
                transform.position = pos;

                calculatedAmplitude = 0;
            }
            //ending controller had been called for at the end
            else
            {
                //find ending controller if null
                if (endingController == null && Singleton<DataRoadworks>.Instance != null && Singleton<DataRoadworks>.Instance.mapID != -1 && FindObjectOfType<MapGenerator2>() != null)
                {
                    // The controller is looked up only on generated maps, where mapID is not -1.
                    // If none is found, the camera stays where it is for the ending.
                    endingController = FindObjectOfType<MapGenerator2>().endingController;
                }

                //moving camera towards ending
                if (endingController)
                {
                    mainCam.orthographicSize = Mathf.SmoothDamp(mainCam.orthographicSize,
                        endingController.screenZoom, ref zVelocity, 0.65f);
                    Vector3 pos = Vector3.SmoothDamp(transform.position,
                        endingController.screenPosTransform.position, ref yVelocity, 0.5f);

                    pos = new Vector3(pos.x, pos.y, transform.position.z);
                    transform.position = pos;

                    calculatedAmplitude = 0;
                }
            }
        }

        /// <summary>
        /// called by garage controller that needs a smaller zoom
        /// </summary>
        public void SetCameraMenu()
        {
            // Only changes the base zoom used by normal following. A 16:9 screen (1.78) picks the
            // big-ratio value, and a 4:3 screen (1.33) picks the small one.
            zoom = ScreenInfo.GetAspectRatio() > 1.55
                ? mainMenuStartZoomBigRatio
                : mainMenuStartZoomSmallRatio;
        }

        public void ChangeCar()
        {
            // carID cycles through 0, 1, 2 and 3, then back to 0, before the road scene reloads.
            Singleton<DataRoadworks>.Instance.carID++;

            if (Singleton<DataRoadworks>.Instance.carID > 3)
                Singleton<DataRoadworks>.Instance.carID = 0;

            RestartLevel();
        }

        public void RestartLevel()
        {
            // Run by the scenes manager: this camera goes with the scene the routine unloads.
            if (Singleton<ELLEDEX.ScenesManager>.Instance != null)
                Singleton<ELLEDEX.ScenesManager>.Instance.StartCoroutine(Tools.Scenes.ReloadRoadSceneCR(false));
            else
                SceneManager.LoadScene("Roadworks_Game");
        }

        public void LoadLevel(string levelName, bool autoCarPos = true)
        {
            if (Singleton<ELLEDEX.ScenesManager>.Instance != null)
            {
                // The car position, raised by one unit, and the camera position are stored for the
                // next scene. Start and FixedUpdate use the camera position.
                if (Singleton<DataRoadworks>.Instance != null && autoCarPos)
                {
                    Singleton<DataRoadworks>.Instance.carPos = carScript.transform.position;
                    Singleton<DataRoadworks>.Instance.carPos.y++;
                    Singleton<DataRoadworks>.Instance.cameraPos = transform.position;
                }

                //avoiding to use a ccscene manager from another project
                ELLEDEX.DebugManager.Log("Reloading RoadScene via CCScenesManager");

                Singleton<ELLEDEX.ScenesManager>.Instance.FadeAndLoadSceneAddressable(levelName);
            }
            else
            {
                SceneManager.LoadScene(levelName);
            }
        }

        public void ToolMode()
        {
            // Does nothing without a current event. Otherwise it starts or stops the tool on that
            // event, depending on isUsingTool.
            if (carScript.currentEvent == null)
                return;

            if (!carScript.isUsingTool)
                carScript.currentEvent.ToolStart();
            else
                carScript.currentEvent.ToolInitiateStop();
        }

        public void SetGroundCams(bool mainLiquidCam)
        {
            //only liquid cam needed now
            liquidCam.SetActive(mainLiquidCam);
        }

        public void SetGroundColor(Color color)
        {
            // Only applies while the liquid camera is active. Reading material gives the renderer
            // its own material instance, so the color is not shared with other renderers.
            if (liquidCam.activeInHierarchy)
                liquidCam.GetComponentInChildren<MeshRenderer>().material
                    .SetColor("_Color", color);
        }
    }
}
