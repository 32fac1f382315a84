/*
 * Plays a particle burst when the object is tapped, and can also play a one-shot Spine clip. The
 * burst comes from the assigned system, or from a new pooled instance for each tap. It is moved to
 * particlesPosAndRot and played after particlesDelay. Pooled instances are queued and released
 * oldest first 3 s later. The Spine clip plays at animationTimeScale, then the idle loop is queued
 * and the original time scale is restored. allowSpawn blocks new taps until AllowSpawn runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.Events;

namespace DORVEVO
{
    public class PlayParticlesOnTap : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject
    {
        /// <summary>
        /// Start turns this off and uses the assigned system when the pool, the pool instance or
        /// the code is missing.
        /// </summary>
        public bool useFromPool;

        public ParticleSystem particles;

        public string poolableObjectCode;

        /// <summary>
        /// The system used by the current tap; with the pool it is replaced each tap.
        /// </summary>
        ParticleSystem m_particles;

        public float particlesDelay;
        public Transform particlesPosAndRot;

        [Header("Spine Animation")]
        public SkeletonAnimation skeletonAnimation;
        [SpineAnimation(dataField: "skeletonAnimation")]
        public string animationToLaunch;
        [SpineAnimation(dataField: "skeletonAnimation")]
        public string idleAnimation;
        public float animationTimeScale = 1f;
        /// <summary>
        /// Captured in Start so ResetTimeScale can restore it.
        /// </summary>
        float idleTimeScale = 1f;

        /// <summary>
        /// Oldest first. Each release delay is the same 3 s, so removing index 0 matches the order
        /// the instances were taken.
        /// </summary>
        List<GameObject> m_instances = new List<GameObject>();

        bool allowSpawn = true;

        void Start()
        {
            allowSpawn = true;
            if (skeletonAnimation)
            {
                idleTimeScale = skeletonAnimation.AnimationState.TimeScale;
            }

            if (!useFromPool || MapPoolableObjects.Instance == null || string.IsNullOrEmpty(poolableObjectCode))
            {
                useFromPool = false;
                m_particles = particles;
            }
        }

        public bool OnTapOnObject(Vector3 worldPos)
        {
            // allowSpawn becomes true again through AllowSpawn, which is scheduled only when
            // particlesPosAndRot is set, or at once when the tap is ignored below.
            if (!allowSpawn) return true;
            allowSpawn = false;

            if (useFromPool)
            {
                var go = MapPoolableObjects.Instance.Get(poolableObjectCode);
                m_particles = go.GetComponent<ParticleSystem>();

                m_instances.Add(go);
            }

            // An assigned system that is still playing makes the tap be ignored.
            if (m_particles == null || (!useFromPool && m_particles.isPlaying))
            {
                allowSpawn = true;
                return true;
            }

            Animate();
            return true;
        }

        void Animate()
        {
            // Particles are only positioned and played when the anchor is set.
            if (particlesPosAndRot)
            {
                m_particles.transform.position = particlesPosAndRot.position;
                m_particles.transform.rotation = particlesPosAndRot.rotation;

                Invoke("PlayParticles", particlesDelay);
                Invoke("AllowSpawn", .75f);


                if (useFromPool)
                {
                    Invoke("ReleaseParticleSystemFromPooler", 3f);
                }
            }

            if (skeletonAnimation)
            {
                skeletonAnimation.AnimationState.TimeScale = animationTimeScale;
                // Track 0 is replaced at once. With a 2 s clip and time scale 2, ResetTimeScale
                // fires after 0.99 s.
                skeletonAnimation.AnimationState.SetAnimation(0, animationToLaunch, false);
                // The time scale goes back just before the new clip ends at animationTimeScale.
                Invoke("ResetTimeScale", skeletonAnimation.AnimationState.GetCurrent(0).Animation.Duration / animationTimeScale - 0.01f);
                // Zero delay queues the idle loop to follow the clip.
                skeletonAnimation.AnimationState.AddAnimation(0, idleAnimation, true, 0f);
            }
        }

        void PlayParticles()
        {
            m_particles.Play();
        }

        void ReleaseParticleSystemFromPooler()
        {
            if (m_instances != null && m_instances.Count > 0)
            {
                // Releases the oldest pooled instance.
                MapPoolableObjects.Instance.Release(m_instances[0]);
                m_instances.RemoveAt(0);
            }
        }

        void ResetTimeScale()
        {
            skeletonAnimation.AnimationState.TimeScale = idleTimeScale;
        }

        void AllowSpawn()
        {
            allowSpawn = true;
        }
    }

}
