/*
 * Keeps a set of child sprites hidden until a Spine primary animation starts, then reveals them by
 * fading them in or dropping them from above. It hides them again when that animation finishes or
 * after a fixed time. Start records each child SpriteRenderer, puts it in its hidden state and
 * deactivates it, then subscribes ShowSprites and, unless hideAfterTime is set, HideSprites to the
 * SpineAnimationBase events. ShowSprites and HideSprites start Tween calls that write alpha or
 * local position on every update, and m_alpha carries the current fade level between them.
 */
using ELLEDEX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DORVEVO
{
    public class ShowSpritesOnPrimaryAnimation : MonoBehaviour
    {
        public enum AnimType { fadeIn, fromTop }

        public SpineAnimationBase spineAnimation = null;
        public AnimType animType = AnimType.fadeIn;
        public float fadeTime = 0.2f;

        public float fadeInDelay = 0f;
        public float rotationSpeed = 1f;
        public bool rotate = false;
        public bool hideAfterTime = false;
        public float timeToHide = 0f;

        private SpriteRenderer[] m_renderers;

        /// <summary>
        /// During fades every renderer is tinted with this white color at the current alpha, which
        /// replaces its own tint.
        /// </summary>
        private Color m_currentColor = Color.white;
        private float m_alpha = 0;
        private bool m_showingSprites = false;

        /// <summary>
        /// Resting and hidden local positions for fromTop, filled in Start and indexed like
        /// m_renderers; they stay null in fadeIn mode.
        /// </summary>
        private Vector3[] m_startLocalPositions;
        private Vector3[] m_outsideLocalPositions;

        void Start()
        {
            m_renderers = GetComponentsInChildren<SpriteRenderer>();

            if (animType == AnimType.fadeIn)
            {
                m_alpha = 0;
                m_currentColor.a = m_alpha;
            }
            else if (animType == AnimType.fromTop)
            {
                m_startLocalPositions = new Vector3[m_renderers.Length];
                m_outsideLocalPositions = new Vector3[m_renderers.Length];
            }

            for (int i = 0; i < m_renderers.Length; i++)
            {
                if (animType == AnimType.fadeIn)
                {
                    m_renderers[i].color = ELLEDEX.Constants.Colors.Invisible;
                }
                else
                {
                    m_startLocalPositions[i] = m_renderers[i].transform.localPosition;
                    // The hidden position is 15 units above the resting one in local space.
                    m_renderers[i].transform.localPosition = new Vector3(m_renderers[i].transform.localPosition.x,
                        m_renderers[i].transform.localPosition.y + 15,
                        m_renderers[i].transform.localPosition.z);

                    m_outsideLocalPositions[i] = m_renderers[i].transform.localPosition;
                }
                    
                // Each sprite stays deactivated until ShowSprites runs.
                m_renderers[i].gameObject.SetActive(false);
            }

            if (!spineAnimation)
            {
                // Falls back to a SpineAnimationBase on this object or a parent; without one the
                // object disables itself and never subscribes.
                spineAnimation = GetComponentInParent<SpineAnimationBase>();
                if (!spineAnimation)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

            spineAnimation.onThisPrimaryAnimationStarted += ShowSprites;
            // With hideAfterTime set, hiding is driven by the coroutine started in ShowSprites
            // instead of the finish event.
            if (!hideAfterTime) spineAnimation.onThisPrimaryAnimationFinished += HideSprites;
        }

        void Update()
        {
            if (m_showingSprites && rotate)
            {
                Vector3 currentLocalRotation = m_renderers[0].transform.localEulerAngles;
                for (int i = 0; i < m_renderers.Length; i++)
                {
                    // Each renderer spins about the forward axis by rotationSpeed degrees per
                    // second, but only while the sprites are shown.
                    m_renderers[i].transform.Rotate(ELLEDEX.Constants.Vectors.Forward, rotationSpeed * Time.deltaTime);
                }
            }
        }

        private void OnDestroy()
        {
            if (spineAnimation != null)
            {
                spineAnimation.onThisPrimaryAnimationStarted -= ShowSprites;
                // Unsubscribes under the same hideAfterTime test used in Start, so each removal
                // matches an earlier addition.
                if (!hideAfterTime) spineAnimation.onThisPrimaryAnimationFinished -= HideSprites;
            }
        }

        /// <summary>
        /// The event's position argument is not used. Renderers are activated before the tween
        /// starts so its updates are visible.
        /// </summary>
        void ShowSprites(Vector3 position)
        {
            m_showingSprites = true;

            for (int i = 0; i < m_renderers.Length; i++)
            {
                m_renderers[i].gameObject.SetActive(true);
            }

            if (animType == AnimType.fadeIn)
            {
                // Fades from the current m_alpha rather than from 0, so a show that follows a
                // partly finished hide continues from the visible level; the fade waits
                // fadeInDelay before starting.
                Tween.LaunchValue(gameObject, m_alpha, 1f, fadeTime, null).setEaseInOutSine().setDelay(fadeInDelay)
                    .setOnUpdate((float value) =>
                    {
                        m_alpha = value;
                        m_currentColor.a = m_alpha;
                        for (int i = 0; i < m_renderers.Length; i++)
                            m_renderers[i].color = m_currentColor;
                    });
            }
            else if (animType == AnimType.fromTop)
            {
                for (int i = 0; i < m_renderers.Length; i++)
                    Tween.LaunchMoveLocal(m_renderers[i].gameObject, m_startLocalPositions[i], fadeTime, null).
                        setDelay(fadeInDelay).setEaseSpring();
            }

            if (hideAfterTime)
            {
                // The timer starts when the sprites are shown, so timeToHide is counted from the
                // show.
                StartCoroutine(HideSpritesAfterTime());
            }
        }

        IEnumerator HideSpritesAfterTime()
        {
            yield return new WaitForSeconds(timeToHide);
            // Passes a zero vector because HideSprites ignores its position argument.
            HideSprites(ELLEDEX.Constants.Vectors.Zero);
        }

        void HideSprites(Vector3 position)
        {
            m_showingSprites = false;

            if (animType == AnimType.fadeIn)
            {
                // Sprites are deactivated only in the completion callback, after alpha has reached
                // 0.
                Tween.LaunchValue(gameObject, m_alpha, 0f, fadeTime, () =>
                {
                    for (int i = 0; i < m_renderers.Length; i++)
                    {
                        m_renderers[i].gameObject.SetActive(false);
                    }
                }).setEaseInOutSine().setOnUpdate((float value) =>
                    {
                        m_alpha = value;
                        m_currentColor.a = m_alpha;
                        for (int i = 0; i < m_renderers.Length; i++)
                            m_renderers[i].color = m_currentColor;
                    });
            }
            else if (animType == AnimType.fromTop)
            {
                for (int i = 0; i < m_renderers.Length; i++)
                {
                    // Copies the loop index so each completion callback deactivates its own
                    // renderer instead of reading the shared loop variable after the loop has
                    // moved on.
                    int index = i;
                    Tween.LaunchMoveLocal(m_renderers[index].gameObject, m_outsideLocalPositions[index], fadeTime, () =>
                    {
                        m_renderers[index].gameObject.SetActive(false);
                    }).setEaseInOutSine();
                }
                    
            }
        }
    }
}
