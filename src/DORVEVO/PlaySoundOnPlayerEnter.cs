/*
 * Plays a looping sound while the player is inside this object's trigger circle, optionally only
 * while a spine animation is or is not idle. Entering starts the sound at once, or turns on
 * polling in Update, which checks the animation every 0.2 seconds and starts or fades the sound as
 * the state changes. Fading sets the target volume to 0. Update then stops and drops the loop once
 * its volume is at most 0.1, or as soon as allowSound is false. A scene unload stops the loop at
 * once.
 */
using ELLEDEX;
using System;
using UnityEngine;

namespace DORVEVO
{
    [RequireComponent(typeof(CircleCollider2D))]
    public class PlaySoundOnPlayerEnter : MonoBehaviour
    {
        [Header("Params & References")]
        public bool allowSound = true;
        [SerializeField] private string m_loopSound;
        /// <summary>
        /// x, y and z are handed to SetTargetValues in that order, and z is also passed when
        /// starting the loop.
        /// </summary>
        [SerializeField] private Vector3 targetVolumePitchAndFadeStep = new Vector3(1, 1, 1);
        [SerializeField] private SpineAnimationBase spineAnimation;
        [SerializeField] private LoopSoundType m_loopSoundType;
        [SerializeField] private bool m_isStarPrimaryAnimation;

        [Header("Read Only")]
        [SerializeField] private bool m_currentlyPlayingSound;
        [SerializeField] private bool m_stoppingSound;
        [SerializeField] private bool m_checkingAnimationState;
        [SerializeField] private SpineAnimationBase.AnimationType currentAnimation;

        public enum LoopSoundType { always, onlyOnIdle, onlyOnAnimation }
        private SMLoopSound m_SMLoopSound;
        private float m_timeTick;

        private void Start()
        {
            // Forced to a trigger so OnTriggerEnter2D and OnTriggerExit2D are called.
            GetComponent<CircleCollider2D>().isTrigger = true;
            ScenesManager.OnBeforeSceneUnloaded += ForceStopSound;
        }

        private void OnDestroy()
        {
            ScenesManager.OnBeforeSceneUnloaded -= ForceStopSound;
        }

        private void Update()
        {
            // Polling only runs while the player is inside and a state-based mode is chosen.
            if (m_checkingAnimationState)
            {
                m_timeTick += Time.deltaTime;
                if (m_timeTick > 0.2f)
                {
                    // Always mode, or no spine animation, needs no polling, so polling switches
                    // itself off.
                    if (m_loopSoundType.Equals(LoopSoundType.always) || spineAnimation== null)
                    {
                        m_checkingAnimationState = false;
                        return;
                    }
                    currentAnimation = spineAnimation.currentAnimation;
                    if (!m_currentlyPlayingSound)
                    {

                        // Starts the sound when the mode's state holds: a non-idle animation for
                        // onlyOnAnimation, or idle for onlyOnIdle. With m_isStarPrimaryAnimation,
                        // idle also requires spineAnimation.Reseted.
                        if ((m_loopSoundType.Equals(LoopSoundType.onlyOnAnimation) && !currentAnimation.Equals(SpineAnimationBase.AnimationType.Idle)) ||
                            (!m_isStarPrimaryAnimation && m_loopSoundType.Equals(LoopSoundType.onlyOnIdle) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Idle)) ||
                            (m_isStarPrimaryAnimation && spineAnimation.Reseted && m_loopSoundType.Equals(LoopSoundType.onlyOnIdle) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Idle)))
                        {
                            PlaySoundInternal();
                        }
                    }
                    else
                    {
                        // Fades out once the state no longer matches the mode; Reseted plays no
                        // part here.
                        if ((m_loopSoundType.Equals(LoopSoundType.onlyOnAnimation) && currentAnimation.Equals(SpineAnimationBase.AnimationType.Idle)) ||
                            (m_loopSoundType.Equals(LoopSoundType.onlyOnIdle) && !currentAnimation.Equals(SpineAnimationBase.AnimationType.Idle)))
                        {
                           
                            StopSound();
                        }
                    }
                    m_timeTick = 0;
                }
            }

            if (m_SMLoopSound != null)
            {
                // A fading loop is only stopped and released once its volume is at most 0.1.
                if (!allowSound || (m_stoppingSound && m_SMLoopSound.GetVolume() <= 0.1f))
                {
                    SoundManager.StopLoopSound(m_SMLoopSound, false, 0.8f);
                    m_SMLoopSound = null;
                }
            }
        }
        
        private void OnTriggerEnter2D(Collider2D collision)
        {
            // A loop still held, even one fading out, blocks a new start until Update releases it.
            if (!allowSound || m_SMLoopSound != null)
            {
                return;
            }

            if (IsPlayer(collision))
            {
                CheckAndPlaySound();
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (IsPlayer(collision))
            {
                StopSound();
                m_checkingAnimationState = false;
            }
        }

        private void CheckAndPlaySound()
        {
            if(spineAnimation == null || m_loopSoundType.Equals(LoopSoundType.always))
            {
                PlaySoundInternal();
            }
            else if (m_loopSoundType.Equals(LoopSoundType.onlyOnIdle) || m_loopSoundType.Equals(LoopSoundType.onlyOnAnimation))
            {
                // Setting the tick to 1, above the 0.2 threshold, makes the first check happen on
                // the next Update.
                m_timeTick = 1;
                m_checkingAnimationState = true;
            }
        }

        private void PlaySoundInternal()
        {
            m_stoppingSound = false;
            // Any earlier handle is stopped so only one loop is held.
            if (m_SMLoopSound != null)
            {
                SoundManager.StopLoopSound(m_SMLoopSound, false, 0.8f);
            }
            m_SMLoopSound = SoundManager.PlayLoopSound(m_loopSound, 0, 1, targetVolumePitchAndFadeStep.z, true)
                .SetTargetValues(targetVolumePitchAndFadeStep.x, targetVolumePitchAndFadeStep.y, targetVolumePitchAndFadeStep.z);
            m_currentlyPlayingSound= true;
        }

        private void StopSound()
        {
            m_currentlyPlayingSound = false;
            if (m_SMLoopSound == null)
            {
                return;
            }
            m_stoppingSound = true;
            m_SMLoopSound.SetTargetVolume(0);
        }

        private void ForceStopSound(string sceneName)
        {
            m_currentlyPlayingSound = false;
            if (m_SMLoopSound != null)
            {
                SoundManager.StopLoopSound(m_SMLoopSound, false, 0.8f);
                m_SMLoopSound = null;
            }
        }

        private bool IsPlayer(Collider2D collision)
        {
            // The player is recognized by layer 8 alone.
            return collision.gameObject.layer.Equals(8);
        }
    }
}
