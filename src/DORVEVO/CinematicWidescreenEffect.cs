/*
 * Slides letterbox bars in from above and below the screen while fading listed canvas groups out,
 * and reverses both when hidden. In play mode only, Start falls back to the first two children as
 * bars, sizes them and hides them instantly. m_effectActive guards both public calls, so repeated
 * show or hide requests do nothing. Bar moves and fades run through ELLEDEX.Tween wrapping
 * LeanTween tweens.
 */
using UnityEngine;
using ELLEDEX;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORVEVO
{
    [ExecuteInEditMode]
    public class CinematicWidescreenEffect : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] RectTransform m_topBar;
        [SerializeField] RectTransform m_bottomBar;
        [SerializeField] CanvasGroup[] m_canvasToHideInAnimation;


        [Header("Params")]
        [SerializeField] float m_barSize = 40;
        [SerializeField] float m_animationTime = 0.5f;

        /// <summary>
        /// True while the bars are shown or sliding in. Start sets it so that the instant hide that
        /// follows is not skipped by the guard.
        /// </summary>
        bool m_effectActive;

        private void Start()
        {
            if (!Application.isPlaying)
                return;

            try
            {
                if (m_topBar == null)
                    m_topBar = transform.GetChild(0).GetComponent<RectTransform>();

                if (m_bottomBar == null)
                    m_bottomBar = transform.GetChild(1).GetComponent<RectTransform>();
            }
            catch
            {
                Debug.LogError("Could not assign the bars for cinematic effect, destroying gameobject", this.gameObject);
                Destroy(this.gameObject);
            }
            

            // The bar height equals m_barSize, which is also the off-screen offset, so a hidden
            // bar sits exactly its own height beyond its anchor.
            m_topBar.sizeDelta = new Vector2(0, m_barSize);
            m_bottomBar.sizeDelta = new Vector2(0, m_barSize);

            m_effectActive = true;
            HideCinematicBars(false);
        }

        public void ShowCinematicBars()
        {
            if (m_effectActive)
                return;

            m_effectActive = true;

            // Each bar starts one bar height outside the screen so that moveY to 0 slides it in;
            // with m_barSize 40, the top bar goes from y 40 to 0 over m_animationTime seconds.
            m_topBar.anchoredPosition = new Vector3(0, m_barSize);
            m_bottomBar.anchoredPosition = new Vector3(0, -m_barSize);

            m_topBar.gameObject.SetActive(true);
            m_bottomBar.gameObject.SetActive(true);

            ELLEDEX.Tween.Launch(LeanTween.moveY(m_topBar, 0, m_animationTime), null).setEaseInOutSine();
            ELLEDEX.Tween.Launch(LeanTween.moveY(m_bottomBar, 0, m_animationTime), null).setEaseInOutSine();

            if (m_canvasToHideInAnimation != null)
            {
                for (int i = 0; i < m_canvasToHideInAnimation.Length; i++)
                {
                    if (m_canvasToHideInAnimation[i] == null)
                        continue;

                    // Raycasts are turned off at once rather than after the fade, so the fading UI
                    // cannot be clicked during the transition.
                    m_canvasToHideInAnimation[i].blocksRaycasts = false;
                    int index = i;
                    // Fades last twice as long as the bar slide, which is 1 second at the default
                    // 0.5.
                    ELLEDEX.Tween.LaunchAlpha(m_canvasToHideInAnimation[index], 0, m_animationTime*2, null).setEaseInOutSine();
                }
            }
        }

        public void HideCinematicBars(bool animate = true)
        {
            if (!m_effectActive)
                return;

            m_effectActive = false;

            if (animate)
            {
                if (m_canvasToHideInAnimation != null)
                {
                    for (int i = 0; i < m_canvasToHideInAnimation.Length; i++)
                    {
                        if (m_canvasToHideInAnimation[i] == null)
                            continue;

                        // This copy is captured by the completion lambda so that each callback
                        // restores raycasts on its own group; capturing i would give every
                        // callback the loop's final value.
                        int index = i;
                        ELLEDEX.Tween.LaunchAlpha(m_canvasToHideInAnimation[index], 1, m_animationTime*2, () => { m_canvasToHideInAnimation[index].blocksRaycasts = true; }).setEaseInOutSine();
                    }
                }
                ELLEDEX.Tween.Launch(LeanTween.moveY(m_topBar, m_barSize, m_animationTime).setEaseInOutSine(), null);
                // Only the bottom bar's tween deactivates both bars, which relies on both tweens
                // having the same length.
                ELLEDEX.Tween.Launch(LeanTween.moveY(m_bottomBar, -m_barSize, m_animationTime).setEaseInOutSine(), SetInactive);
            }
            else
            {
                // An instant hide switches the bars off where they are and leaves canvas group
                // alpha and raycast settings untouched.
                SetInactive();
            }
        }

        void SetInactive()
        {
            m_topBar.gameObject.SetActive(false);
            m_bottomBar.gameObject.SetActive(false);
        }
    }
}
