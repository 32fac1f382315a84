/*
 * Moves the player from touch input in one of three modes chosen each frame in Update. Touch
 * following or dragging runs while touch movement is allowed. A scripted walk to a point set by
 * GoToPosition runs otherwise, and failing that a scripted turn toward a transform set by
 * LookAtTarget. TouchManager callbacks write m_touchWorldPos and the drag flag, and Update
 * consumes them; FollowTarget and DragCarl both send their target through
 * ClampTargetPositionAndLaunchCallbacks, which holds it between the scene's top and bottom clamp
 * transforms and fires band enter/exit callbacks. SetCarlMoving couples the moving state to the
 * speed ramp, walk/idle animation and a looping motor sound that Update stops once faded. Scene
 * load events reset per-scene state and find clamp positions in the scene or through Addressables.
 */
using ELLEDEX;
using MM.Constants;
using MM.Interfaces;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.ResourceManagement;
using System;

namespace DORVEVO
{
    /// <summary>
    /// Implements ITouchLong so TouchManager delivers touch began/updated/ended; registered in
    /// Start and removed in OnDestroy.
    /// </summary>
    public class PlayerMovement : MonoBehaviour, ITouchLong
    {
        [Header("References")]
        [SerializeField]
        Transform player;
        public Transform rotationZPivot;
        public Transform rotationXPivot;
        public Transform camPositionMenu;

        /// <summary>
        /// Each child becomes one FollowingSlot in Awake; when this is null, followingSlots is left
        /// unassigned.
        /// </summary>
        public Transform followingSlotsParent;
        [HideInInspector]
        public FollowingSlot[] followingSlots;

        /// <summary>
        /// Looked up only on scenes whose name contains "Map" and only while still null, so once
        /// found it is kept for later loads.
        /// </summary>
        [HideInInspector]
        public ClamperTopBottomPositions clampPositions;

        [Header("Sounds")]
        public string motorSound = "SFX/sfx_ingame_submarine_walk";
        /// <summary>
        /// Its x, y and z are passed in that order to SetTargetValues when SetCarlMoving starts the
        /// motor loop.
        /// </summary>
        public Vector3 motorTargetVolumePitchAndFadeStep = new Vector3(.5f, 1, 1);
        public float targetDragPitch = 1.2f;

        [Header("Params")]
        public bool allowMovementAfterPlacingInAnimation = true;
        public bool allowDragAfterPlacingInAnimation = true;
        /// <summary>
        /// Copied into m_startTargetSpeed in Awake so ResetTargetSpeed can undo SetTargetSpeed.
        /// </summary>
        public float targetSpeed = 10;
        public float targetRotationSpeed = 1;
        [Range(0,2f)]
        public float accelerationTime = 0.5f;
        /// <summary>
        /// Player-to-finger distance is remapped from this range into 0..1 and clamped, and the
        /// result scales follow speed.
        /// </summary>
        public Vector2 minMaxStartFollowingFingerRange = new Vector2(4, 7);
        [SerializeField]
        float m_distanceToPassToDragMode = 1;
        [SerializeField]
        bool m_useMarginDistance = true;
        [SerializeField]
        float m_dragMarginsDistance = 8;

        [Header("Read Values")]
        [SerializeField]
        bool m_allowTouchMovement = true;
        [SerializeField]
        bool m_inDragMode;
        [SerializeField]
        bool m_allowDragMode = true;

        /// <summary>
        /// Set when a touch ends as a tap; the next OnTouchBegan uses it to re-enable touch
        /// movement that the tap's GoToPosition turned off.
        /// </summary>
        bool m_shortTouch;
        /// <summary>
        /// Changed only through SetCarlMoving; chooses whether Update ramps m_deltaSpeed up or
        /// down.
        /// </summary>
        [SerializeField]
        bool m_deltaSpeedMoving;
        /// <summary>
        /// Acceleration factor kept in 0..1 by Update and multiplied into follow speed.
        /// </summary>
        [SerializeField]
        float m_deltaSpeed;
        [SerializeField]
        float m_currentSpeed;
        /// <summary>
        /// Distance factor in 0..1 written by FollowTarget; also a speed multiplier.
        /// </summary>
        [SerializeField]
        float m_normalizedDistance;

        [SerializeField]
        bool m_inPosition;
        /// <summary>
        /// Vectors.Zero means no touch: Update only follows when this is non-zero, and the
        /// AllowTouchMovement setter clears it.
        /// </summary>
        [SerializeField]
        Vector3 m_touchWorldPos = Vector3.zero;

        [SerializeField]
        bool m_isInTop;
        [SerializeField]
        bool m_isInBottom;
        /// <summary>
        /// Copied from the current flags at the end of Update, so
        /// ClampTargetPositionAndLaunchCallbacks sees a band change against the previous frame.
        /// </summary>
        bool m_lastIsInTop;
        bool m_lastIsInBottom;

        /// <summary>
        /// Set by GoToPosition; when false, a scripted walk runs at full distance factor 1 until
        /// arrival.
        /// </summary>
        bool m_lerpFollowingCustomTarget = true;
        /// <summary>
        /// Turning movement off also clears the touch target so Update stops following at once.
        /// </summary>
        public bool AllowTouchMovement
        {
            get { return m_allowTouchMovement; }
            set
            {
                ConsoleProDebug.LogToFilter("Changed State Allow Touch Movement: " + value.ToString(), "Player");
                m_allowTouchMovement = value;
                if (!m_allowTouchMovement)
                {
                    m_touchWorldPos = Vectors.Zero;
                }
            }
        }
        public bool InDragMode
        {
            get
            {
                return m_inDragMode;
            }
        }
        public bool AllowDragMode
        {
            get { return m_allowDragMode; }
            set
            {
                ConsoleProDebug.LogToFilter("Changed State Allow Drag: " + value.ToString(), "Player");
                m_allowDragMode = value;
            }
        }
        public bool IsInBottomMap
        {
            get
            {
                return m_isInBottom;
            }
        }
        public bool IsInTopMap
        {
            get
            {
                return m_isInTop;
            }
        }
        /// <summary>
        /// 1 when the player is at or left of the last target computed by FollowTarget or DragCarl,
        /// otherwise -1; used to face 0 or 180 degrees.
        /// </summary>
        public int PlayerDirection
        {
            get
            {
                return (DORVEVO.Manager.PlayerController.Transform.position.x <= m_currentTargetPosition.x) ? 1 : -1;
            }
        }
        public float DeltaSpeed
        {
            get
            {
                return m_deltaSpeed;
            }
        }
        public float NormalizedDistance
        {
            get
            {
                return m_normalizedDistance;
            }
        }
        public bool MovingCarl
        {
            get
            {
                return m_deltaSpeedMoving;
            }
        }

        /// <summary>
        /// Cleared by the first OnTouchBegan of a scene after OnFirstSceneTouch fires;
        /// OnSceneLoaded sets it again.
        /// </summary>
        bool m_isFirstSceneTouch = true;

        bool m_stoppingSound = false;
        /// <summary>
        /// Overwritten in Start with the X pivot's authored local x angle; LookAtAngle uses it as
        /// the right-facing tilt.
        /// </summary>
        float m_startXRotationCorrection = -2.5f;

        /// <summary>
        /// Sums frame time across OnTouchUpdated calls; at touch end, 0.75 s or more counts as a
        /// hold, less as a tap.
        /// </summary>
        float m_timeMovingCarl = 0f;

        float m_startTargetSpeed;

        /// <summary>
        /// Non-zero means a scripted walk is pending; Update acts on it only while touch movement
        /// is off, which GoToPosition ensures.
        /// </summary>
        Vector3 m_carlTargetCustomPosition;
        Vector3 m_currentTargetPosition;

        Transform m_carlTargetCustomLookAt;

        Transform m_topPlayerPosition;
        Transform m_bottomPlayerPosition;

        /// <summary>
        /// Scratch rotations reused by LookAtAngle for the Z pivot and then the X pivot.
        /// </summary>
        Quaternion lookAtRotationInOneAxis = new Quaternion();
        Quaternion lookAtLerpedRotation = new Quaternion();

        UnityAction m_onTargetPositioned;
        UnityAction m_onTargetLookingAt;

        SMLoopSound m_SMMotorSound;

        /// <summary>
        /// Static, so every listener hears the first touch of each scene, with the touch's world
        /// position.
        /// </summary>
        static public UnityAction<Vector3> OnFirstSceneTouch;

        /// <summary>
        /// Captures the inspector speed before any SetTargetSpeed call and builds one free slot per
        /// child of followingSlotsParent.
        /// </summary>
        void Awake()
        {
            m_startTargetSpeed = targetSpeed;
            if (followingSlotsParent != null)
            {
                followingSlots = new FollowingSlot[followingSlotsParent.childCount];

                for (int i = 0; i < followingSlots.Length; i++)
                {
                    followingSlots[i] = new FollowingSlot();
                    followingSlots[i].transform = followingSlotsParent.GetChild(i);
                    followingSlots[i].free = true;
                }
            }
        }

        /// <summary>
        /// Runs OnSceneLoaded for the scene already active, then subscribes for later loads and
        /// registers for touch input.
        /// </summary>
        void Start()
        {
            OnSceneLoaded(SceneManager.GetActiveScene().name);
            ScenesManager.OnBeforeSceneUnloaded += OnBeforeSceneUnloaded;
            ScenesManager.OnSceneLoaded += OnSceneLoaded;

            TouchManager.AddTouchListener(this);

            // Read after the OnSceneLoaded call above, so that call's LookAtAngle uses the initial
            // -2.5 tilt.
            m_startXRotationCorrection = rotationXPivot.localEulerAngles.x;
        }

        /// <summary>
        /// Leaves drag mode and drops any speed override so the next scene starts from the
        /// inspector speed.
        /// </summary>
        void OnBeforeSceneUnloaded(string sceneName)
        {
            m_inDragMode = false;
            ResetTargetSpeed();
        }
        /// <summary>
        /// Clears touch, scripted look-at and scripted position, re-allows drag and snaps rotation
        /// straight, before any map-specific setup.
        /// </summary>
        void OnSceneLoaded(string sceneName)
        {
            m_isFirstSceneTouch = true;
            m_allowDragMode = true;
            ResetTouchPosition();
            m_carlTargetCustomLookAt = null;
            m_carlTargetCustomPosition = ELLEDEX.Constants.Vectors.Zero;
            LookAtAngle(0, false);

            if (sceneName.Contains("Map"))
            {
                if (clampPositions == null)
                {
                    // Takes the first clamper whose Type is Player; others in the scene are
                    // ignored.
                    var clampers = GameObject.FindObjectsOfType<ClamperTopBottomPositions>();
                    for (int i = 0; i < clampers.Length; i++)
                    {
                        if (clampers[i].Type.Equals(ClamperTopBottomPositions.ClamperType.Player))
                        {
                            clampPositions = clampers[i];
                            break;
                        }
                    }

                    if (!clampPositions)
                    {
                        LoadClampPositionsFromAddressables();
                    }
                    else
                    {
                        // Detached and placed at the origin before topPos and bottomPos are read,
                        // then the current position is snapped into the band, which may also fire
                        // band callbacks.
                        clampPositions.transform.SetParent(null);
                        clampPositions.transform.position = Vector3.zero;
                        m_topPlayerPosition = clampPositions.topPos;
                        m_bottomPlayerPosition = clampPositions.bottomPos;
                        transform.position = ClampTargetPositionAndLaunchCallbacks(transform.position, true);
                    }

                }
            }
        }

        /// <summary>
        /// Loads a clamp prefab named after the active scene; only if that load fails does it try
        /// the shared prefab. The result is set up the same way as a clamper found in the scene,
        /// and each load handle is released at the end of its callback.
        /// </summary>
        void LoadClampPositionsFromAddressables()
        {
            AddressablesManager.LoadAsset<GameObject>("Underwater/Addressable_Resources/Prefabs/Maps/player_clamp_positions_" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ".prefab", (op) =>
            {
                if (op.Status == AsyncOperationStatus.Succeeded)
                {
                    var resGO = Instantiate(op.Result);

                    clampPositions = resGO.GetComponent<ClamperTopBottomPositions>();
                    if (clampPositions != null)
                    {
                        clampPositions.transform.SetParent(null);
                        clampPositions.transform.position = Vector3.zero;
                        m_topPlayerPosition = clampPositions.topPos;
                        m_bottomPlayerPosition = clampPositions.bottomPos;
                        transform.position = ClampTargetPositionAndLaunchCallbacks(transform.position, true);
                    }
                }
                else
                {
                    AddressablesManager.LoadAsset<GameObject>("Underwater/Addressable_Resources/Prefabs/Maps/player_clamp_positions.prefab", (op2) =>
                    {
                        if (op2.Status == AsyncOperationStatus.Succeeded)
                        {
                            var resGO = Instantiate(op2.Result);

                            clampPositions = resGO.GetComponent<ClamperTopBottomPositions>();
                            if (clampPositions != null)
                            {
                                clampPositions.transform.SetParent(null);
                                clampPositions.transform.position = Vector3.zero;
                                m_topPlayerPosition = clampPositions.topPos;
                                m_bottomPlayerPosition = clampPositions.bottomPos;
                                transform.position = ClampTargetPositionAndLaunchCallbacks(transform.position, true);
                            }

                        }
                        op2.Release();
                    }, false);
                }
                op.Release();
            }, false);
        }


        // Update is called once per frame
        void Update()
        {
            // Sound - Fade logic to stop sound
            if (m_SMMotorSound != null && m_stoppingSound && m_SMMotorSound.GetVolume() <= .1f)
            {
                // StopMotorSound or SetCarlMoving(false) set the target volume to 0; the loop is
                // stopped and dropped once it has faded to 0.1 or below.
                SoundManager.StopLoopSound(m_SMMotorSound, false, 0.8f);
                m_SMMotorSound = null;
            }

            // Example: at 60 fps with accelerationTime 0.5, each moving frame adds about 0.0083,
            // so m_deltaSpeed reaches 1 after about 2 s.
            if (m_deltaSpeedMoving)
            {
                m_deltaSpeed += Time.deltaTime * accelerationTime;
            }
            else
            {
                m_deltaSpeed -= Time.deltaTime * accelerationTime * 1.5f;
            }

            m_deltaSpeed = Mathf.Clamp(m_deltaSpeed, 0, 1);

            // Player Allowed to Move
            if (m_allowTouchMovement)
            {
                // Drag takes precedence; the finger is followed only when not dragging and a touch
                // is recorded.
                if (m_inDragMode && m_allowDragMode)
                {
                    DragCarl(m_touchWorldPos,true);
                }
                else if (!m_touchWorldPos.Equals(Vectors.Zero))
                {
                    FollowTarget(m_touchWorldPos, true, true);

                    // In the top band the player only faces left or right instead of aiming at the
                    // finger.
                    if (!IsInTopMap)
                    {
                        LookAt(m_touchWorldPos,true);
                    }
                    else
                    {
                        if(m_touchWorldPos.x >= transform.position.x)
                        {
                            LookAtAngle(0, true);
                        }
                        else
                        {
                            LookAtAngle(180, true);
                        }
                    }                   
                }
            }
            // Pos Animation
            else if (m_carlTargetCustomPosition != Vectors.Zero)
            {
                // Scripted walk: entered only while touch movement is off and a target is pending.
                m_inDragMode = false;
                float distToTarget = Vector3.Distance(m_carlTargetCustomPosition, player.position);
                m_inPosition = false;
                // Within 0.25 units the walk counts as arrived and the position is snapped
                // exactly.
                if (distToTarget > 0.25f)
                {
                    // Position
                    FollowTarget(m_carlTargetCustomPosition,true, false);

                    // Far away (over 5) it aims at the target, or faces 0 while a UI menu is open;
                    // when close it only faces left or right by PlayerDirection.
                    if (distToTarget > 5)
                    {
                        // Look At
                        if (UIManager.Instance != null && UIManager.Instance.InMenu)
                        {
                            LookAtAngle(0, true);
                        }
                        else
                        {
                            LookAt(m_carlTargetCustomPosition, true);
                        }  
                    }
                    else
                    {
                        LookAtAngle((PlayerDirection >= 0) ? 0 : 180,true);
                    }
                }
                else
                {
                    LookAtAngle((PlayerDirection >= 0) ? 0 : 180, false);

                    AllowDragMode = allowDragAfterPlacingInAnimation;
                    player.position = m_carlTargetCustomPosition;
                    m_currentSpeed = 0;

                    // The arrival callback is skipped while a scene is loading but still cleared
                    // below, so it never fires late.
                    if (!ScenesManager.Instance.IsLoadingScene && m_onTargetPositioned != null)
                    {
                        m_onTargetPositioned();
                    }
                    ConsoleProDebug.LogToFilter("callback in position", "Player");
                    SetCarlMoving(false);
                    m_onTargetPositioned = null;


                    ResetTouchPosition();
                    m_carlTargetCustomPosition = Vectors.Zero;

                    m_inPosition = true;
                    m_deltaSpeed = 0;
                }
            }
            // Look At Animation
            else
            {
                // Scripted turn: runs only when touch movement is off and no scripted walk is
                // pending.
                if (m_carlTargetCustomLookAt != null)
                {
                    m_inDragMode = false;
                    // Look At
                    var resultLookAt = LookAt(m_carlTargetCustomLookAt.position,true);
                    // LookAt returns true once both pivots are within 4 degrees; the unlerped call
                    // then snaps the exact rotation.
                    if (resultLookAt)
                    {
                        ConsoleProDebug.LogToFilter("Carl looking at target", "Player");
                        LookAt(m_carlTargetCustomLookAt.position,false);

                        if (m_onTargetLookingAt != null)
                        {
                            m_onTargetLookingAt();
                            m_onTargetLookingAt = null;
                        }

                        m_touchWorldPos = Vectors.Zero;
                        m_carlTargetCustomLookAt = null;
                        // Touch movement is given back only when allowed by the flag and no UI
                        // menu is open; otherwise it stays off.
                        if (allowMovementAfterPlacingInAnimation && !UIManager.Instance.InMenu)
                        {
                            AllowTouchMovement = true;
                        }
                    }
                }
            }

            // States
            m_lastIsInTop = m_isInTop;
            // Stored last so the next frame's clamp call compares against this frame's band state.
            m_lastIsInBottom = m_isInBottom;
        }

        /// <summary>
        /// Undoes the registrations made in Start and stops any motor loop.
        /// </summary>
        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
            SoundManager.StopLoopSound(m_SMMotorSound, true, 0.8f);
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
            ScenesManager.OnBeforeSceneUnloaded -= OnBeforeSceneUnloaded;
        }

        #region LookAt
        /// <summary>
        /// Takes effect in Update only while touch movement is off and no GoToPosition target is
        /// pending; onEnded fires once, when aligned.
        /// </summary>
        public void LookAtTarget(Transform targetToLookAt, UnityAction onEnded = null)
        {
            m_carlTargetCustomLookAt = targetToLookAt;
            m_onTargetLookingAt = onEnded;
        }
        #endregion

        #region GoToPosition
        /// <summary>
        /// SetNotInPosition first clears callbacks from an earlier request, so a replaced walk
        /// never reports arrival; disabling touch movement is what lets Update run the walk.
        /// </summary>
        public void GoToPosition(Vector3 worldPosition, UnityAction onEnded, bool lerpSpeedFollowingCustomTarget = true)
        {
            m_lerpFollowingCustomTarget = lerpSpeedFollowingCustomTarget;
            SetNotInPosition();

            AllowTouchMovement = false;
            SetCarlMoving(true);
            m_carlTargetCustomPosition = worldPosition;
            ConsoleProDebug.LogToFilter("go to position: " + worldPosition.ToString(), "Player");
            m_onTargetPositioned = onEnded;
        }
        /// <summary>
        /// Drops the arrival callback but keeps the walk going.
        /// </summary>
        public void ResetGoToPosition()
        {
            m_onTargetPositioned = null;
        }
        #endregion

        #region Follow Target
        /// <summary>
        /// Clamps the target, records it for PlayerDirection, computes both speed factors and moves
        /// toward it by at most that speed this frame.
        /// </summary>
        void FollowTarget(Vector3 target, bool clampPosition, bool isFollowingFinger)
        {
            Vector3 toMovePosition = ClampTargetPositionAndLaunchCallbacks(target, clampPosition);
            m_currentTargetPosition = toMovePosition;
            if (isFollowingFinger)
            {
                m_normalizedDistance = Mathf.Clamp(ELLEDEX.Functions.Math.TransformValueInNewRange(Vector3.Distance(player.position, toMovePosition), minMaxStartFollowingFingerRange.x, minMaxStartFollowingFingerRange.y, 0, 1), 0, 1);
            }
            else
            {
                // Scripted walks remap over -0.5..5, so they slow only in roughly the last five
                // units.
                m_normalizedDistance = (m_lerpFollowingCustomTarget) ? Mathf.Clamp(ELLEDEX.Functions.Math.TransformValueInNewRange(Vector3.Distance(player.position, toMovePosition), -.5f, 5, 0, 1), 0, 1) : 1;
            }

            // Example: targetSpeed 10, deltaTime 0.02, m_deltaSpeed 1 and m_normalizedDistance 0.5
            // give a step of 0.1 units this frame.
            m_currentSpeed = targetSpeed * Time.deltaTime * m_deltaSpeed * m_normalizedDistance;

            // A zero target means none, so no move is made.
            if (!toMovePosition.Equals(Vectors.Zero))
            {
                // Move
                player.position = Vector3.MoveTowards(transform.position, toMovePosition, m_currentSpeed);
            }
        }

        /// <summary>
        /// SmoothDamp velocity carried between frames while dragging.
        /// </summary>
        Vector3 m_currentDrag;
        /// <summary>
        /// Moves the player toward the finger with smoothing, aiming the Z pivot along the
        /// direction from the camera to the finger, or only left/right in the top band.
        /// </summary>
        void DragCarl(Vector3 target,bool clampPosition)
        {
            if (m_useMarginDistance)
            {
                // Only when heading right: the target moves left by the camera-to-finger x
                // distance, normalized over 0..20, times m_dragMarginsDistance; a normalized 0.5
                // with margin 8 shifts it 4 units.
                if (PlayerDirection >= 0)
                {
                    var camPos = (Vector2)Camera.main.transform.position;
                    var dist = ELLEDEX.Functions.Math.NormalizeRange(Mathf.Abs(camPos.x - target.x), 0, 20, true);
                    target.x -= (dist * m_dragMarginsDistance);
                }  
            }
            
            Vector3 toMovePosition = ClampTargetPositionAndLaunchCallbacks(target, clampPosition);
            m_currentTargetPosition = toMovePosition;

            if (!IsInTopMap)
            {
                var dir = (Vector2)(m_touchWorldPos - Camera.main.transform.position);
                float toRotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                LookAtAngle(toRotation, true);
            }
            else
            {
                if (m_touchWorldPos.x >= transform.position.x)
                {
                    LookAtAngle(0, true);
                }
                else
                {
                    LookAtAngle(180, true);
                }
            }

            // With a 0.1 s smoothing time the player trails the finger slightly instead of jumping
            // to it.
            player.position = Vector3.SmoothDamp(player.position, toMovePosition, ref m_currentDrag, 0.1f);
        }

        /// <summary>
        /// Raises motor pitch for the drag; does nothing if no motor loop is playing.
        /// </summary>
        void OnDragStarted()
        {
            if (m_SMMotorSound != null)
            {
                m_SMMotorSound.SetTargetPitch(targetDragPitch);
            }
        }
        void OnDragEnded()
        {
            SetCarlMoving(false);
        }
        #endregion

        #region Clamp Target
        /// <summary>
        /// Flags are computed from the unclamped target, so a target above the top stays flagged
        /// top after clamping; at most one callback fires per call, and a top change wins over a
        /// bottom change. Example: y 12 with top at 10 sets m_isInTop and, when clamping, returns y
        /// 10.
        /// </summary>
        Vector3 ClampTargetPositionAndLaunchCallbacks(Vector3 target, bool clampPosition)
        {
            // States limits if exists
            if (m_topPlayerPosition)
            {
                m_isInTop = (m_topPlayerPosition && target.y > m_topPlayerPosition.position.y);
            }

            if (m_bottomPlayerPosition)
            {
                m_isInBottom = (m_bottomPlayerPosition && target.y < m_bottomPlayerPosition.position.y);
            }

            // States
            if (m_isInTop != m_lastIsInTop)
            {
                if (m_isInTop)
                {
                    OnTopScreenEnteredCallback();
                }
                else
                {
                    OnTopScreenExitCallback();
                }
            }
            else if (m_isInBottom != m_lastIsInBottom)
            {
                if (m_isInBottom)
                {
                    OnBottomScreenEnteredCallback();
                }
                else
                {
                    OnBottomScreenExitCallback();
                }
            }

            // Limits
            if (clampPosition)
            {
                if (m_topPlayerPosition)
                {
                    if (target.y > m_topPlayerPosition.position.y)
                    {
                        target.y = m_topPlayerPosition.position.y;
                    }
                }

                if (m_bottomPlayerPosition)
                {
                    if (target.y < m_bottomPlayerPosition.position.y)
                    {
                        target.y = m_bottomPlayerPosition.position.y;
                    }
                }
            }

            return target;
        }
        #endregion

        #region Look At
        /// <summary>
        /// A zero position means no target and faces angle 0; otherwise the angle is measured from
        /// the Z pivot to the position.
        /// </summary>
        public bool LookAt(Vector3 position, bool lerp = true)
        {
            if (position.Equals(Vectors.Zero))
            {
                return LookAtAngle(0, lerp);
            }
            else
            {
                Vector3 diff = position - rotationZPivot.position;
                float newAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

                return LookAtAngle(newAngle, lerp);
            }
        }
        /// <summary>
        /// Rotates the Z pivot to the heading and the X pivot to the right-facing tilt when |angle|
        /// &lt;= 90, else that tilt plus 180. Example: 135 degrees uses 180 plus the correction.
        /// With lerp, each step is Time.deltaTime * targetRotationSpeed, 2.5 times faster for X;
        /// returns true only when both are within 4 degrees.
        /// </summary>
        public bool LookAtAngle(float angle, bool lerp = true)
        {
            lookAtRotationInOneAxis = Quaternion.AngleAxis(angle, Vector3.forward);
            lookAtLerpedRotation = (lerp) ? Quaternion.Slerp(rotationZPivot.rotation, lookAtRotationInOneAxis, Time.deltaTime * targetRotationSpeed) : lookAtRotationInOneAxis;
            rotationZPivot.rotation = lookAtLerpedRotation;
            var resultLeft = Quaternion.Angle(lookAtRotationInOneAxis, lookAtLerpedRotation) < 4;

            lookAtRotationInOneAxis = Quaternion.AngleAxis(Mathf.Abs(angle) <= 90 ? m_startXRotationCorrection : 180+m_startXRotationCorrection, Vector3.right);

            lookAtLerpedRotation = (lerp) ? Quaternion.Slerp(rotationXPivot.localRotation, lookAtRotationInOneAxis, Time.deltaTime * targetRotationSpeed*2.5f) : lookAtRotationInOneAxis;
            rotationXPivot.localRotation = lookAtLerpedRotation;
            var resultRight = Quaternion.Angle(lookAtRotationInOneAxis, lookAtLerpedRotation) < 4;

            return resultLeft && resultRight;
        }
        #endregion

        #region State
        /// <summary>
        /// Starts a fade-out; Update stops the loop once the volume is low enough.
        /// </summary>
        public void StopMotorSound()
        {
            if(m_SMMotorSound != null)
            {
                m_stoppingSound = true;
                m_SMMotorSound.SetTargetVolume(0); 
            }
        }
        /// <summary>
        /// Moving starts the ramp, walk animation and, if none exists and SoundManager.Settings is
        /// set, a new motor loop; clearing m_stoppingSound keeps Update from stopping an existing
        /// loop. Stopping switches to idle and fades the loop out.
        /// </summary>
        void SetCarlMoving(bool moving)
        {
            ConsoleProDebug.LogToFilter("Set Carl Moving: " + moving, "Player");
            m_deltaSpeedMoving = moving;
            if (moving)
            {
               
                DORVEVO.Manager.PlayerController.Animation.SetCarlWalkLoopAnimation();

                m_stoppingSound = false;
                if (SoundManager.Settings != null)
                {
                    if (m_SMMotorSound == null)
                    {
                        m_SMMotorSound = SoundManager.PlayLoopSound(motorSound, 0, 1, 0.5f, true).SetTargetValues(motorTargetVolumePitchAndFadeStep.x, motorTargetVolumePitchAndFadeStep.y, motorTargetVolumePitchAndFadeStep.z);
                    }
                }
            }
            else
            {
         
                DORVEVO.Manager.PlayerController.Animation.SetCarlIdleLoopAnimation();

                if (m_SMMotorSound != null)
                {
                    m_stoppingSound = true;
                    m_SMMotorSound.SetTargetVolume(0);
                }
            }
        }

        /// <summary>
        /// Called when the target first rises above the top clamp; shows the top wave if the
        /// animation has one.
        /// </summary>
        void OnTopScreenEnteredCallback()
        {
            if (DORVEVO.Manager.PlayerController.Animation && DORVEVO.Manager.PlayerController.Animation.TopWave)
            {
                DORVEVO.Manager.PlayerController.Animation.TopWave.ShowWave(true);
            }
        }
        void OnTopScreenExitCallback()
        {
            if (DORVEVO.Manager.PlayerController.Animation && DORVEVO.Manager.PlayerController.Animation.TopWave)
            {
                DORVEVO.Manager.PlayerController.Animation.TopWave.ShowWave(false);
            }
        }
        void OnBottomScreenEnteredCallback()
        {

        }
        void OnBottomScreenExitCallback()
        {

        }
        #endregion

        #region Speed
        public void SetTargetSpeed(float targetSpeed)
        {
            this.targetSpeed = targetSpeed;
        }
        #endregion

        #region Resets
        public void ResetTouchPosition()
        {
            m_touchWorldPos = Vectors.Zero;
        }
        public void ResetRotation()
        {
            LookAtAngle(0, false);
        }
        public void ResetTargetSpeed()
        {
            targetSpeed = m_startTargetSpeed;
        }
        /// <summary>
        /// Zeroes the ramp and speed and leaves drag, so the next move starts from rest.
        /// </summary>
        public void ResetDeltaSpeed()
        {
            m_inDragMode = false;
            m_currentSpeed = 0;
            m_deltaSpeed = 0;
        }
        public bool InPosition()
        {
            return m_inPosition;
        }
        /// <summary>
        /// Clears both scripted callbacks as well as the arrival flag.
        /// </summary>
        public void SetNotInPosition()
        {
            m_inPosition = false;
            m_onTargetPositioned = null;
            m_onTargetLookingAt = null;
        }
        #endregion

        #region Touch
        /// <summary>
        /// OnFirstSceneTouch fires even when touch movement is off. A zero worldPos keeps the
        /// previous touch target, and z is pinned to the player's depth so distances are planar.
        /// </summary>
        public void OnTouchBegan(Vector3 worldPos)
        {
            if (m_isFirstSceneTouch)
            {
                if (OnFirstSceneTouch != null)
                {
                    OnFirstSceneTouch(worldPos);
                }
                m_isFirstSceneTouch = false;
            }

            if (!worldPos.Equals(Vectors.Zero))
            {
                m_touchWorldPos.x = worldPos.x;
                m_touchWorldPos.y = worldPos.y;
                m_touchWorldPos.z = player.position.z;
            }

            // Decided from the stored touch target, which is the previous one when worldPos was
            // zero.
            m_inDragMode = (Vector3.Distance(m_touchWorldPos, player.position) < m_distanceToPassToDragMode);

            // After a tap, movement comes back on the next touch unless a primary spine animation
            // is playing.
            if (m_shortTouch)
            {
                if (!SpineAnimationBase.InPrimaryAnimation)
                {
                    AllowTouchMovement = true;
                }               
            }

            if (m_allowTouchMovement)
            {
                m_timeMovingCarl = 0;
                SetCarlMoving(true);
            }

            m_shortTouch = false;

        }
        /// <summary>
        /// Ignored while touch movement is off; switches into drag at most once per touch, when the
        /// finger comes near the player.
        /// </summary>
        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (!m_allowTouchMovement)
            {
                return;
            }

            m_timeMovingCarl += Time.deltaTime;

            m_touchWorldPos.x = worldPos.x;
            m_touchWorldPos.y = worldPos.y;
            m_touchWorldPos.z = player.position.z;

            if (!m_inDragMode)
            {
                float distToPos = Vector3.Distance(m_touchWorldPos, player.position);

                if (distToPos < m_distanceToPassToDragMode)
                {
                    OnDragStarted();
                    m_inDragMode = true;
                }
            }
        }
        /// <summary>
        /// Drag ends even when touch movement is off. A hold of 0.75 s or more, or a primary
        /// animation, just stops; a tap becomes a scripted walk to the tapped point, which turns
        /// touch movement off until the next touch.
        /// </summary>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {

            if (m_inDragMode)
            {
                OnDragEnded();
                m_inDragMode = false;
            }

            if (!m_allowTouchMovement)
            {
                return;
            }

            if (m_timeMovingCarl >= .75f || SpineAnimationBase.InPrimaryAnimation)
            {
                m_shortTouch = false;
                SetCarlMoving(false);
            }
            else
            {
                m_shortTouch = true;
                OnTouchUpdated(worldPos);
                GoToPosition(m_touchWorldPos, null, true);
                LookAt(m_touchWorldPos, true);
            }

            m_timeMovingCarl = 0;

            // Zero direction, so the cast only reports colliders overlapping the trigger circle at
            // the player's current position.
            var hits = Physics2D.CircleCastAll(DORVEVO.Manager.PlayerController.Transform.position, DORVEVO.Manager.PlayerController.Triggerer.CircleCollider.radius, Vector2.zero);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].transform != null)
                {
                    OnEndTouchHit(hits[i]);
                }
            }
        }
        /// <summary>
        /// Only colliders on layer 10 count; the spine animation is searched on the object, then
        /// its parents, and launched only if not already launched.
        /// </summary>
        void OnEndTouchHit(RaycastHit2D hit)
        {
            if (hit.collider.gameObject.layer.Equals(10))
            {

                var spineAnimBase = hit.collider.gameObject.GetComponent<SpineAnimationBase>();
                if (spineAnimBase == null)
                {
                    spineAnimBase = hit.collider.gameObject.GetComponentInParent<SpineAnimationBase>();
                }
                if (spineAnimBase == null)
                {
                    Debug.LogError("No spine animation found in hit: " + hit.collider.gameObject.name,hit.collider.gameObject);
                    return;
                }
                if (!spineAnimBase.activeAnimationLaunched)
                {
                    spineAnimBase.LaunchActiveAnimation();
                }
            }
        }
        #endregion

        #region Levels
        void ResetFirstTouch()
        {
            m_isFirstSceneTouch = true;
        }
        #endregion

        /// <summary>
        /// Plain slot record: a transform and whether it is free.
        /// </summary>
        public class FollowingSlot
        {
            public Transform transform;
            public bool free = true;

        }
    }
}
