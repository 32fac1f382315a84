/*
 * Drives the main camera as a singleton. Each LateUpdate it smooth-damps toward a target
 * transform, the player by default, and smooth-damps the orthographic size. While it follows the
 * player, the height is clamped between the top and bottom markers of a clamp object, either found
 * in the scene or loaded by scene name. The size also grows with player speed. Callers can send
 * the camera to another transform or to a custom size, with completion callbacks, and InPosition
 * reports when both have arrived.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using ELLEDEX.Functions;
using DORVEVO.Constants;
using ELLEDEX;
using UnityEngine.Events;
using SceneNames = DORVEVO.Constants.SceneNames;
using System.Runtime.CompilerServices;

namespace DORVEVO.Manager
{
    [ExecuteInEditMode]
    public class MainCamera : Singleton<MainCamera>
    {

        [Header("References")]
        public Camera cam;
        public ClamperTopBottomPositions clampPositions;
        /// <summary>
        /// The active scene name is appended with an underscore, so the Underwater_Summer_Map scene
        /// loads "Prefabs/Maps/camera_clamp_positions_Underwater_Summer_Map".
        /// </summary>
        private const string kCameraClampPositionsFromResources = "Prefabs/Maps/camera_clamp_positions";

        public CinematicWidescreenEffect WidescreenEffect;

        [Header("Movement Values")]
        public float smoothTime = 0.5f;
        public float dragSmoothTime = 1.0f;
        public float dragIncreasedOrtographicSize = 0.5f;
        public float marginsSmoothTime = 1.0f;
        /// <summary>
        /// This is the extra size added on top of the base size. LateUpdate scales it by the
        /// player's DeltaSpeed and, outside drag mode, also by NormalizedDistance.
        /// </summary>
        public float carlMovingIncreasedOrtographicSize = 2;

        [Header("Camera Sizes")]
        public float ortographicSizeBigRatio = 12f;
        public float ortographicSizeSmallRatio = 12f;

        [Header("Read Values")]
        public Transform target;
        public bool usingSmallRatio;

        /// <summary>
        /// This flag and m_goodPosition back InPosition. The request methods clear them, and
        /// LateUpdate sets them again once the camera has arrived.
        /// </summary>
        [SerializeField] bool m_goodSize = true;
        [SerializeField] bool m_goodPosition = true;
        /// <summary>
        /// When true, LateUpdate eases toward m_customSize instead of the speed-based size.
        /// </summary>
        [SerializeField] bool m_customOrtographicSize = false;

        float m_customSize = 14;
        float m_ortographicSize;
        float m_currentSizeVelocity;
        float m_startingOrtographicSize = 12;

        Vector3 m_targetPosition;
        Vector3 m_currentPosVelocity;

        /// <summary>
        /// True while a GoToPosition move is pending. LateUpdate clears it once arrival is
        /// confirmed and the callback has fired.
        /// </summary>
        bool m_customTarget = false;

        Transform m_camTopPosition;

        Transform m_camBottomPosition;

        /// <summary>
        /// The place action is cleared after it fires. The size action is kept but fires only when
        /// m_goodSize turns from false back to true.
        /// </summary>
        UnityAction m_onPlaceAction;
        UnityAction m_onCustomSizePlacedAction;

        void Start()
        {

            if (Instance == null)
                Init(null);

            if (cam == null)
                cam = GetComponent<Camera>();

            if (cam == null)
                cam = GetComponentInChildren<Camera>();

            // A ratio below 1.55, such as 1.33, selects ortographicSizeSmallRatio, while 1.78
            // selects ortographicSizeBigRatio.
            usingSmallRatio = ScreenInfo.GetAspectRatio() < 1.55f;

            m_ortographicSize = usingSmallRatio ? ortographicSizeSmallRatio : ortographicSizeBigRatio;

            cam.orthographicSize = m_ortographicSize;
            m_startingOrtographicSize = cam.orthographicSize;

            if(clampPositions == null)
            {
                // The first clamper whose type is Camera wins; clampers of other types are
                // ignored.
                var clampers = FindObjectsOfType<ClamperTopBottomPositions>();
                for (int i = 0; i < clampers.Length; i++)
                {
                    if (clampers[i].Type.Equals(ClamperTopBottomPositions.ClamperType.Camera))
                    {
                        clampPositions = clampers[i];
                        break;
                    }
                }

                if (clampPositions == null)
                {
                    // The clamp prefab loads asynchronously, so it is not yet assigned when the
                    // lines below run; the load callback sets top and bottom.
                    AssignCameraClampPositions();
                }
            }

            if (clampPositions)
            {
                clampPositions.transform.position = Vector3.zero;
                m_camTopPosition = clampPositions.topPos;
                m_camBottomPosition = clampPositions.bottomPos;
            }


            if (WidescreenEffect == null)
                WidescreenEffect = FindObjectOfType<CinematicWidescreenEffect>();


            // Snaps the camera onto the player at start while keeping its own z, so the first
            // frames do not smooth-damp in from the camera's scene position.
            if (PlayerController.Transform != null)
            {
                m_targetPosition = PlayerController.Transform.position;
                m_targetPosition.z = cam.transform.position.z;
                transform.position = m_targetPosition;

            }

            if (target == null)
                FollowPlayer();
        }

        void AssignCameraClampPositions()
        {
            // If the load fails, nothing is assigned and the camera runs without vertical
            // clamping, because LateUpdate clamps only when both markers exist.
            AddressablesManager.LoadAsset<GameObject>(kCameraClampPositionsFromResources + "_" + SceneManager.GetActiveScene().name, (op) => {
                if (op.Status == UnityEngine.ResourceManagement.AsyncOperationStatus.Succeeded)
                {
                    clampPositions = GameObject.Instantiate(op.Result).GetComponent<ClamperTopBottomPositions>();
                    if (clampPositions)
                    {
                        clampPositions.transform.position = Vector3.zero;
                        m_camTopPosition = clampPositions.topPos;
                        m_camBottomPosition = clampPositions.bottomPos;
                    }
                }
            },false);
        }

        private void LateUpdate()
        {
            if (target != null)
            {
                m_targetPosition = target.position;
                m_targetPosition.z = cam.transform.position.z;

                // Drag mode uses its own smoothing time, so the camera lag differs while the
                // player is being dragged.
                float time = PlayerController.Movement.InDragMode ? dragSmoothTime : smoothTime;

                // Clamping applies only while the target is the player and both markers exist; a
                // custom target is approached unclamped.
                if (target.gameObject.Equals(PlayerController.GameObject) && m_camTopPosition && m_camBottomPosition)
                {
                    m_targetPosition.y = Mathf.Clamp(target.position.y, m_camBottomPosition.position.y, m_camTopPosition.position.y);
                    // In the top part of the map, and outside drag mode, the camera locks to the
                    // top marker height and eases there using the margins smoothing time.
                    if (PlayerController.Movement.IsInTopMap && !PlayerController.Movement.InDragMode)
                    {
                        time = marginsSmoothTime;
                        m_targetPosition.y = m_camTopPosition.position.y;
                    }
                }

                // m_currentPosVelocity is carried across frames by SmoothDamp, which keeps the
                // motion continuous when the target changes.
                Vector3 newPos = Vector3.SmoothDamp(cam.transform.position, m_targetPosition, ref m_currentPosVelocity, time);

                cam.transform.position = newPos;

                // For GoToPosition, coming within 1 unit counts as positioned. The callback still
                // waits until the size is good and the player's movement reports InPosition, so
                // this check repeats every frame until then.
                if (m_customTarget)
                {
                    m_goodPosition = false;

                    float distance = Vector3.Distance(cam.transform.position, m_targetPosition);

                    if (distance < 1)
                    {
                        m_goodPosition = true;
                        if(m_goodSize && PlayerController.Movement.InPosition())
                        {
                            if (m_onPlaceAction != null)
                                m_onPlaceAction();

                            m_onPlaceAction = null;

                            m_customTarget = false;
                        }
                    }
                }
            }

            if (!m_customOrtographicSize)
            {
                // With carlMovingIncreasedOrtographicSize 2, DeltaSpeed 0.5 and NormalizedDistance
                // 0.5, the size grows by 0.5. In drag mode the distance factor is 1, so the same
                // speed adds 1.
                float dragOrtograficSize = carlMovingIncreasedOrtographicSize * PlayerController.Movement.DeltaSpeed * (PlayerController.Movement.InDragMode ? 1 : PlayerController.Movement.NormalizedDistance);


                float newCamSize = Mathf.SmoothDamp(cam.orthographicSize, m_ortographicSize + dragOrtograficSize, ref m_currentSizeVelocity, smoothTime);
                cam.orthographicSize = newCamSize;
            }
            else
            {
                float newCamSize = Mathf.SmoothDamp(cam.orthographicSize, m_customSize, ref m_currentSizeVelocity, smoothTime);
                cam.orthographicSize = newCamSize;

                // The size counts as reached within 0.2 units. Checking !m_goodSize makes the size
                // callback fire only once per SetOrtographicSize request.
                if (!m_goodSize && Mathf.Abs(cam.orthographicSize - m_customSize) < 0.2f)
                {
                    m_goodSize = true;

                    if (m_onCustomSizePlacedAction != null)
                        m_onCustomSizePlacedAction();
                }
            }
        }

        public bool InPosition()
        {
            return m_goodPosition && m_goodSize;
        }

        /// <summary>
        /// Clears both flags and the pending place action, so InPosition returns false until later
        /// requests complete and set the flags again.
        /// </summary>
        public void SetNotInPosition()
        {
            m_goodPosition = false;
            m_goodSize = false;
            m_onPlaceAction = null;
        }

        public void GoToPosition(Transform targetPosition, UnityAction onEnded = null)
        {
            // A null target counts as already positioned. It leaves the current target untouched
            // and never calls onEnded.
            if(targetPosition == null)
            {
                m_goodPosition = true;
                return;
            }

            m_goodPosition = false;
            target = targetPosition;
            m_onPlaceAction = onEnded;
            m_customTarget = true;
        }

        public void FollowPlayer()
        {
            m_customTarget = false;
            target = PlayerController.Transform;
        }

        public void SetOrtographicSize(bool useCustomSize, float size , float time = 0f, UnityAction onEnded = null)
        {
            // Passing false only marks the size as reached; size is ignored and custom-size mode
            // stays on until SetToStartingOrtographicSize is called.
            if (!useCustomSize)
            {
                m_goodSize = true;

                return;
            }

            m_customOrtographicSize = true;
            m_goodSize = false;

            m_customSize = size;

            m_onCustomSizePlacedAction = onEnded;
        }


        /// <summary>
        /// LateUpdate returns to the aspect-ratio base size plus the speed-based increase.
        /// m_goodSize is left as it is.
        /// </summary>
        public void SetToStartingOrtographicSize()
        {
            m_customOrtographicSize = false;
        }
    }
}
