/*
 * Moves the GameObject along a Bezier curve using a normalized parameter, position, and in play
 * mode can also advance that parameter itself. OnUpdate does all the work. When fast animation is
 * on, it first steps position according to the path type. Then, only if position changed since the
 * last call, it orients, mirrors and places the transform at the matching curve point. Update
 * calls OnUpdate directly when distance gating is off, or in the editor outside play mode;
 * otherwise the per-frame call is left to the listener registered in Start. MakeItFall clears
 * m_setToPosition and OnEndedUpdating sets it, which gates all of OnUpdate.
 */
using UnityEngine;
using ELLEDEX;
using Functions = ELLEDEX.Functions;
using System;

namespace DORVEVO
{
    [ExecuteInEditMode]
    public class FollowBezierCurve : MonoBehaviour, IUpdateDependsOnPlayerDistance
    {
        public enum BezierPathType { Once, ClampLoop, PingPongLoop, OneSideToTheOther }

        public BezierCurves.BezierCurve3D bezier;             // The curve that the GameObject follows
        public bool invertAxis;
        [SerializeField] private BezierPathType bezierPathType = BezierPathType.ClampLoop;

        /// <summary>
        /// Seconds to wait, counted in m_currentDelay, before position advances. With the default
        /// -1 the check 0 &lt; -1 fails, so there is no wait.
        /// </summary>
        public float delay = -1;

        [Header("Fast Animation")]
        public bool useFastAnimation;
        /// <summary>
        /// Used two ways: as curve units per second in linear stepping (0.1 goes from 0 to 0.99 in
        /// about 9.9 seconds), and as the smooth time for SmoothDamp.
        /// </summary>
        [SerializeField] private float bezierFollowTime = 0.1f;
        [SerializeField] private bool makeItFallAfterPlacing;
        [SerializeField] private SpineAnimationBase spineAnimator;
        [SerializeField] private SpriteRenderer spriteRend;
        [SerializeField] private TrailRenderer trail;
        [SerializeField] private bool m_useSmoothAnimation;

        private bool m_pasiveAnimationLaunched;
        private float m_currentDelay;
        public bool updateOnlyOnPlayerDistance = true;
        [Range(0.001f, 0.999f)]
        public float position = 0.001f;
        public bool rotateAlongCurve = true;
        public bool useYAxisToInvert = true;
        public bool alwaysForward = false;

        private int invertedValue = 1;
        /// <summary>
        /// +1 or -1 multiplier on each linear step; only the ping-pong branch changes it.
        /// </summary>
        private int bezierDirection = 1;
        private bool m_updating = true;
        private float m_distanceFromPlayer;
        private bool m_tweened;
        /// <summary>
        /// While false, OnUpdate returns at once; MakeItFall clears it so the tweens own the
        /// transform.
        /// </summary>
        private bool m_setToPosition = true;
        /// <summary>
        /// Position at the last pose update; comparing it to position detects both a change and the
        /// direction of travel.
        /// </summary>
        private float lastFPos;
        private Color spriteColor = Color.white;
        float m_speedRef;

        void Awake()
        {
            if (bezier == null)
            {
                // Falls back to a curve among the parent's children, so the curve and this object
                // are expected to share a parent.
                bezier = transform.parent.GetComponentInChildren<BezierCurves.BezierCurve3D>();

            }
            m_setToPosition = true;
        }
        
        private void Start()
        {
            Manager.UpdateOnPlayerDistanceManager.AddListener(this);

            if (spineAnimator)
            {
                // Once mode waits for this event before moving along the curve.
                spineAnimator.onThisSecondaryAnimationStarted += PasiveAnimationLaunched;
            }
            m_pasiveAnimationLaunched = false;
        }

        private void Update()
        {
            // In edit mode outside play, the pose follows inspector edits every frame. In play
            // with gating on, this call is skipped.
            if (!updateOnlyOnPlayerDistance || (Application.isEditor && !Application.isPlaying))
            {
                OnUpdate();
            }
        }

        void OnDestroy()
        {
            Manager.UpdateOnPlayerDistanceManager.RemoveListener(this);
            if (spineAnimator)
            {
                spineAnimator.onThisSecondaryAnimationStarted -= PasiveAnimationLaunched;
            }
        }

        /// <summary>
        /// The reported position is ignored; only the flag matters.
        /// </summary>
        void PasiveAnimationLaunched(Vector3 pos)
        {
            m_pasiveAnimationLaunched = true;
        }

        public void OnStartUpdating()
        {

        }

        public void OnUpdate()
        {
            if (bezier == null || !m_setToPosition)
            {
                return;
            }

            if (useFastAnimation && Application.isPlaying)
            {
                // Clamp loop: wait for the delay, run forward to 0.99, then snap back to 0 and
                // start again.
                if (bezierPathType.Equals(BezierPathType.ClampLoop))
                {
                    if (m_currentDelay < delay)
                    {
                        m_currentDelay += Time.deltaTime;
                    }
                    else if (position < 0.99f)
                    {
                        if (trail != null)
                        {
                            // While position is in (0, 0.1] the trail is cleared every frame.
                            // Otherwise it is activated, including at exactly 0 right after a lap
                            // reset.
                            if (position > 0f && position <= 0.1f)
                            {
                                trail.Clear();
                            }
                            else
                            {
                                trail.gameObject.SetActive(true);
                            }
                        }

                        if (m_useSmoothAnimation)
                        {
                            // SmoothDamp eases toward 1, which passes the 0.99 check, after which
                            // the lap restarts.
                            position = Mathf.SmoothDamp(position, 1, ref m_speedRef, bezierFollowTime);
                        }
                        else
                        {
                            position += (Time.deltaTime * bezierFollowTime) * bezierDirection;
                        }
                    }
                    else
                    {
                        // Lap finished: reset delay and position and hide the trail until a later
                        // frame activates it again.
                        m_currentDelay = 0;
                        position = 0;
                        if (trail)
                        {
                            trail.gameObject.SetActive(false);
                            trail.Clear();
                        }
                    }

                    // Sprite alpha comes from NormalizeRange over 0 to 0.2 on the first half of
                    // the curve and over 0.99 to 0.9 on the second; the trail below uses 0.95 to
                    // 0.8 for its second half instead.
                    if (spriteRend)
                    {
                        if (position <= 0.5f)
                        {
                            spriteColor.a = Functions.Math.NormalizeRange(position, 0, 0.2f);
                        }
                        else
                        {
                            spriteColor.a = Functions.Math.NormalizeRange(position, 0.99f, 0.9f);
                        }
                        spriteRend.color = spriteColor;
                    }

                    if (trail)
                    {
                        if (position <= 0.5f)
                        {
                            spriteColor.a = Functions.Math.NormalizeRange(position, 0, 0.2f);
                        }
                        else
                        {
                            spriteColor.a = Functions.Math.NormalizeRange(position, 0.95f, 0.8f);
                        }
                        trail.startColor = spriteColor;
                    }
                }
                else if (bezierPathType.Equals(BezierPathType.PingPongLoop))
                {
                    // Ping-pong: after the delay, position steps in the current direction.
                    // Reaching either end flips the direction and resets the delay, so the object
                    // waits at both ends.
                    if (m_currentDelay < delay)
                    {
                        m_currentDelay += Time.deltaTime;
                    }
                    else
                    {
                        position += (Time.deltaTime * bezierFollowTime) * bezierDirection;

                        // The thresholds 0.999 and 0.0001 are checked after the step, so position
                        // can pass slightly beyond them before turning.
                        if (position >= 0.999f)
                        {
                            m_currentDelay = 0;
                            bezierDirection = -1;
                        }
                        else if (position <= 0.0001f)
                        {
                            m_currentDelay = 0;
                            bezierDirection = 1;
                        }
                    }
                }
                else if (bezierPathType.Equals(BezierPathType.Once))
                {
                    // Once: nothing moves until the spine secondary animation has started. After
                    // the delay, position then grows with no upper stop of its own.
                    if (m_pasiveAnimationLaunched)
                    {
                        if (m_currentDelay < delay)
                        {
                            m_currentDelay += Time.deltaTime;
                        }
                        else
                        {
                            position += (Time.deltaTime * bezierFollowTime);

                            // MakeItFall clears m_setToPosition, so this runs at most once until
                            // OnEndedUpdating resets the state.
                            if (makeItFallAfterPlacing && position >= 0.99f)
                            {
                                MakeItFall();
                            }
                        }
                    }
                }
            }

            // invertAxis flips the sign used for the mirrored scale axis below.
            invertedValue = invertAxis ? -1 : 1;


            // Pose work runs only when position changed, which also lets ResetFastAnimation force
            // it by setting lastFPos to -0.1.
            if (lastFPos != position)
            {
                // Clamping the stored value to 0..1 only affects the direction test below; a
                // forced -0.1 is compared as 0.
                lastFPos = Mathf.Clamp(lastFPos, 0, 1);

                if (rotateAlongCurve)
                {
                    // The right vector is sampled with the transform's position from before this
                    // frame's move, since the transform is placed further down.
                    transform.right = bezier.GetRightVector(position, transform.position);
                }
                if (!alwaysForward)
                {
                    if (useYAxisToInvert)
                    {
                        // The y scale is set from the x scale: positive when moving forward
                        // (lastFPos < position), negated when moving back, then multiplied by
                        // invertedValue. For example, x 2 moving back without invertAxis gives (2,
                        // -2, 1). The else branch does the same on x from y, and z is always
                        // forced to 1.
                        transform.localScale = (lastFPos < position) ? new Vector3(transform.localScale.x, transform.localScale.x * invertedValue, 1) : new Vector3(transform.localScale.x, -transform.localScale.x * invertedValue, 1);
                    }
                    else
                    {
                        transform.localScale = (lastFPos < position) ? new Vector3(transform.localScale.y * invertedValue, transform.localScale.y, 1) : new Vector3(-transform.localScale.y * invertedValue, transform.localScale.y, 1);
                    }
                }
                
                transform.position = bezier.GetPoint(position);
                lastFPos = position;
            }
        }

        public void ResetFastAnimation()
        {
            // Zero alpha hides the sprite until the next alpha update. Setting m_currentDelay to
            // 10 skips the wait for any delay below 10 seconds.
            spriteColor.a = 0;
            lastFPos = -0.1f;
            position = 0;
            m_currentDelay = 10;
            spriteRend.color = spriteColor;
        }

        public void OnEndedUpdating()
        {
            // Only fast Once mode is rewound. Position and delay go back to 0 and m_setToPosition
            // is re-enabled after a fall. The object is placed with identity rotation at the curve
            // start, and the passive trigger is re-armed so the next spine event starts another
            // run.
            if (useFastAnimation && bezierPathType.Equals(BezierPathType.Once))
            {
                m_currentDelay = 0;
                position = 0;
                m_setToPosition = true;
                transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
                transform.position = bezier.GetPoint(position);
                if (spineAnimator)
                {
                    spineAnimator.pasiveTrigger.SetActive(true);
                }
                m_pasiveAnimationLaunched = false;
            }
        }

        public Transform Transform()
        {
            return transform;
        }

        public bool IsUpdating()
        {
            return m_updating;
        }

        public void SetUpdating(bool update)
        {
            m_updating = update;
        }

        public float CurrentDistanceFromPlayer()
        {
            return m_distanceFromPlayer;
        }

        public void SetCurrentDistance(float distance)
        {
            m_distanceFromPlayer = distance;
        }

        public void SetToStartPosition()
        {
            invertedValue = 1;
            // Places the object at the curve start. When rotating along the curve, it also makes
            // both scale axes positive, and the right vector is sampled at 0.01 rather than 0.
            transform.position = bezier.GetPoint(0f);
            position = 0;
            if (rotateAlongCurve)
            {
                transform.right = bezier.GetRightVector(0.01f, transform.position);
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y), 1);
            }
        }

        /// <summary>
        /// Hands the object to two 4-second tweens: a move to y -25, and a rotation about z by the
        /// current z angle plus 720 degrees. It then stops OnUpdate from repositioning the object.
        /// </summary>
        private void MakeItFall()
        {
            if (spineAnimator)
            {
                spineAnimator.ResetAnimationToFirstLoopIdle();
                spineAnimator.pasiveTrigger.SetActive(false);
            }

            Tween.Launch(LeanTween.moveY(gameObject, -25.0f, 4f).setEaseInOutSine(), null);
            Tween.Launch(LeanTween.rotateAround(gameObject, Vector3.forward, transform.eulerAngles.z + 720.0f, 4f).setEaseInOutSine(), null);

            m_setToPosition = false;
        }
    }
}
