/*
 * Spins a star while the player-distance manager has it updating, and fades it in or out on
 * request. Start caches the child particle system and child sprites, then registers with
 * Manager.UpdateOnPlayerDistanceManager. OnDestroy unregisters it. While updating, OnUpdate turns
 * the whole object and primaryStarSprite around Z every frame, and the start and end hooks play or
 * stop the particles. ShowStar and HideStar tween every child sprite's alpha to 1 or 0 over
 * tweenTime and set the particle playback speed. The distance and updating getter/setter pairs
 * only store values and are not read anywhere in this class.
 */
using UnityEngine;

namespace DORVEVO
{
    public class Anim_Star_Rotate_Trigger : MonoBehaviour, Manager.IUpdateDependsOnPlayerDistance
    {
        #region Variables
        /// <summary>
        /// Written only through SetUpdating and serialized so it shows in the inspector.
        /// </summary>
        [SerializeField]
        private bool m_isUpdating;

        [SerializeField]
        private float m_currentDistanceFromPlayer;

        /// <summary>
        /// GetComponentInChildren also searches this object itself; stays null when no system
        /// exists, which is why every use is guarded.
        /// </summary>
        private ParticleSystem m_particles;

        /// <summary>
        /// Must be assigned: OnUpdate dereferences it without a null check.
        /// </summary>
        public Transform primaryStarSprite;
        public float primaryStarSpriteSpeed = 1f;

        /// <summary>
        /// Degrees per second around Z; 10 at 60 fps gives about 0.17 degrees per frame.
        /// </summary>
        public float pivotSpeed = 10f;

        /// <summary>
        /// Playback speed used after emission stops in HideStar, so already emitted particles
        /// finish 2.5 times faster; ShowStar puts it back to 1.
        /// </summary>
        public float hidingParticlesEndingSpeed = 2.5f;

        public float tweenTime = .25f;

        /// <summary>
        /// Cached in Start, but re-fetched lazily if ShowStar or HideStar runs before Start.
        /// </summary>
        SpriteRenderer[] spriteRenderers;

        #endregion Variables

        #region MonoBehaviour

        private void Start()
        {
            m_particles = GetComponentInChildren<ParticleSystem>();
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

            Manager.UpdateOnPlayerDistanceManager.AddListener(this);
        }

        private void OnDestroy()
        {
            Manager.UpdateOnPlayerDistanceManager.RemoveListener(this);
        }
        #endregion MonoBehaviour

        #region Interface

        #region Star
        public void ShowStar()
        {
            if (m_particles)
            {
                m_particles.Play();
                // The main module is a handle onto the live system, so writing simulationSpeed
                // through this local copy still takes effect.
                var main = m_particles.main;
                main.simulationSpeed = 1f;
            }

            if (spriteRenderers == null)
            {
                spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            }

            if (spriteRenderers != null && spriteRenderers.Length > 0)
            {
                for (int i = 0; i < spriteRenderers.Length; ++i)
                {
                    // Skips renderers destroyed after caching, since Unity's overloaded null check
                    // reports them as null.
                    if (spriteRenderers[i] == null) continue;
                    ELLEDEX.Tween.LaunchAlpha(spriteRenderers[i].gameObject, 1f, tweenTime).setEaseInOutSine();
                }
            }
        }
        public void HideStar()
        {
            if (m_particles != null)
            {
                // Stop with default arguments only stops emission, so live particles keep fading
                // out at the faster speed set next.
                m_particles.Stop();
                var main = m_particles.main;
                main.simulationSpeed = hidingParticlesEndingSpeed;
            }


            if (spriteRenderers == null)
            {
                spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            }

            if (spriteRenderers != null && spriteRenderers.Length > 0)
            {
                for (int i = 0; i < spriteRenderers.Length; ++i)
                {
                    if (spriteRenderers[i] == null) continue;
                    ELLEDEX.Tween.LaunchAlpha(spriteRenderers[i].gameObject, 0f, tweenTime).setEaseInOutSine();
                }
            }
        }

        #endregion Star

        #region Interfaces Update on player distance
        public void OnStartUpdating()
        {
            if (m_particles)
            {
                m_particles.Play();
            }
        }
        /// <summary>
        /// Scaling by Time.deltaTime keeps both spin rates per second instead of per frame.
        /// </summary>
        public void OnUpdate()
        {
            transform.Rotate(0f, 0f, pivotSpeed * Time.deltaTime);
            primaryStarSprite.Rotate(0f, 0f, primaryStarSpriteSpeed * Time.deltaTime);
        }
        public void OnEndedUpdating()
        {
            if (m_particles)
            {
                m_particles.Stop();
            }
        }
        public Transform Transform()
        {
            return this.transform;
        }

        public bool IsUpdating()
        {
            return m_isUpdating;
        }

        public void SetUpdating(bool update)
        {
            m_isUpdating = update;
        }

        public float CurrentDistanceFromPlayer()
        {
            return m_currentDistanceFromPlayer;
        }

        public void SetCurrentDistance(float distance)
        {
            m_currentDistanceFromPlayer = distance;
        }
        #endregion
        #endregion
    }
}
