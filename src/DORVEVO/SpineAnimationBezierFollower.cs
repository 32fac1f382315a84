/*
 * Moves an object along a Bezier path when the player enters its trigger, playing a looping Spine
 * walk animation during the trip, and reverses direction on the next trip. It registers with
 * UpdateOnPlayerDistanceManager, which calls OnUpdate and the start and end hooks. Each tick first
 * waits out a delay, then advances m_currentPosition by speed and passes it through m_curve into
 * the follower. On arrival the object snaps to the end, returns to idle and, unless it is one-way,
 * re-enables its trigger.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace DORVEVO
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(CircleCollider2D))]
    public class SpineAnimationBezierFollower : MonoBehaviour, IUpdateDependsOnPlayerDistance
    {
        [Header("References")]
        [SerializeField] SpineAnimationBase m_animation;
        [SerializeField] FollowBezierCurve m_follower;
        [SerializeField] SkeletonAnimation m_skeletonAnimation;
        [SerializeField] [SpineAnimation(dataField = "m_skeletonAnimation")] string m_walkLoopAnimation = "secondary_action";
        [SerializeField] string m_loopSound;
        [SerializeField] AnimationCurve m_curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        /// <summary>
        /// When set, the trigger stays off after a trip. OnEndedUpdating later re-enables it and
        /// returns the object to the start.
        /// </summary>
        [SerializeField] bool m_oneWayOnly;

        [Header("Params")]
        [SerializeField] float m_speed = 0.1f;
        [SerializeField] float m_delay = 0.1f;

        CircleCollider2D m_collider;
        /// <summary>
        /// False during a trip: trigger entries are ignored while OnUpdate moves the follower.
        /// </summary>
        bool m_inPosition = true;
        bool m_goingForward = false;
        float m_currentDelay = 0.0f;
        /// <summary>
        /// Raw progress along the path before easing; the follower gets m_curve.Evaluate of this
        /// value.
        /// </summary>
        float m_currentPosition = 0.0f;
        bool m_updating = false;
        float m_distanceFromPlayer = 0;
        bool m_stoppingSound = false;

        SMLoopSound m_smLoopSound;

        private void Awake()
        {
            if (!Application.isPlaying)
                return;

            m_collider = GetComponent<CircleCollider2D>();
            m_follower.useFastAnimation = false;
            m_goingForward = false;
        }

        private void Start()
        {
            // This part also runs in edit mode, so the skeleton reference is filled in before the
            // play-mode check returns.
            if (m_animation == null)
                m_animation = GetComponentInParent<SpineAnimationBase>();

            if (m_animation)
                m_skeletonAnimation = m_animation.skeletonAnimation;


            if (!Application.isPlaying)
                return;

            // From here on, movement is driven by the distance manager's OnUpdate calls, not by an
            // Update method.
            Manager.UpdateOnPlayerDistanceManager.AddListener(this);

            m_follower.SetToStartPosition();
            m_currentPosition = m_follower.position;
        }

        private void OnDestroy()
        {
            if (Application.isPlaying)
            {
                Manager.UpdateOnPlayerDistanceManager.RemoveListener(this);
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!m_inPosition)
                return;

            if (collision.gameObject.layer.Equals(Constants.Layers.player))
            {
                // A trip starts only from an end: after a forward trip the position must be above
                // 0.9, after a backward trip below 0.1. For example, at position 1 after a forward
                // trip, a touch sends the object back toward 0.
                if ((m_goingForward && m_follower.position > 0.9f) || (!m_goingForward && m_follower.position < 0.1f))
                {
                    // Forcing a positive delay makes the delay branch in OnUpdate run for at least
                    // one tick before movement starts.
                    m_delay = Mathf.Max(m_delay, 0.01f);
                    m_inPosition = false;
                    m_goingForward = !m_goingForward;
                    // The collider is turned off so that the player cannot trigger the object
                    // again in the middle of a trip.
                    m_collider.enabled = false;

                    // Queues the looping walk animation on track 0, after whatever is playing,
                    // with a 0.1 s delay; ResetAnimationToFirstLoopIdle replaces it later.
                    m_skeletonAnimation.AnimationState.AddAnimation(0, m_walkLoopAnimation, true, 0.1f);
                }
            }
        }

        void OnPositionedCallback()
        {
            if(m_smLoopSound != null)
            {
                ELLEDEX.SoundManager.StopLoopSound(m_smLoopSound, true);
                m_smLoopSound = null;
            }

            // Snaps to the exact end, because OnUpdate stops once the position passes 0.99 or
            // drops below 0.01.
            m_follower.position = m_goingForward ? 1 : 0;
            m_currentPosition = m_follower.position;
            if (!m_oneWayOnly)
                m_collider.enabled = true;
            m_animation.ResetAnimationToFirstLoopIdle();
            m_currentDelay = 0.0f;
        }

        public void OnStartUpdating()
        {
        }

        public void OnUpdate()
        {
            // The branches run in order: delay, forward move, backward move, then arrival. With
            // m_speed 0.1 at 60 fps, progress grows by about 0.0017 per frame, so a full trip
            // takes roughly 10 s plus the delay.
            if (!m_inPosition && m_delay > m_currentDelay)
            {
                m_currentDelay += Time.deltaTime;
            }
            else if (m_goingForward && m_follower.position <= 0.99f)
            {
                m_currentPosition += m_speed * Time.deltaTime;
                m_follower.position = m_curve.Evaluate(m_currentPosition);

            }
            else if (!m_goingForward && m_follower.position >= 0.01f)
            {
                m_currentPosition -= m_speed * Time.deltaTime;
                m_follower.position = m_curve.Evaluate(m_currentPosition);

            }
            else if (!m_inPosition)
            {
                // Arrival is handled only once per trip, because m_inPosition becomes true here.
                OnPositionedCallback();
                m_inPosition = true;
                m_currentDelay = 0.0f;
            }

        }

        /// <summary>
        /// Runs when the manager stops updating this object. It re-enables the trigger and fades
        /// out any loop sound, and a one-way object is sent back to its start.
        /// </summary>
        public void OnEndedUpdating()
        {
            m_collider.enabled = true;
            m_currentDelay = 0.0f;

            if(m_smLoopSound != null)
            {
                m_stoppingSound = true;
                ELLEDEX.SoundManager.StopLoopSound(m_smLoopSound, true);
                StartCoroutine(NullifySound());
            }

            if (m_oneWayOnly)
            {
                m_goingForward = false;
                OnPositionedCallback();
            }

        }

        /// <summary>
        /// Checks once per frame until the fading loop sound drops below 0.05 volume, then destroys
        /// its Source and clears the reference.
        /// </summary>
        IEnumerator NullifySound()
        {
            WaitForEndOfFrame wfeof = new WaitForEndOfFrame();
            while(m_smLoopSound != null && m_smLoopSound.GetVolume() >= 0.05f)
            {
                Debug.Log("fading out sound");
                yield return wfeof;
            }

            Destroy(m_smLoopSound.Source);
            m_smLoopSound = null;
        }

        /// <summary>
        /// These members implement IUpdateDependsOnPlayerDistance. They only store or return values
        /// for the manager.
        /// </summary>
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
    }
}
