/*
 * Runs two slide-in menus, a map and a minigames chest, plus a row of top buttons that fade in and
 * out. Start records each canvas's resting anchored position, moves the map 800 units right and
 * the minigames canvas 600 units down, and attaches toggle handlers to the top buttons and to
 * every back button. Each toggle goes through SwitchMenu, which flips the open flag, freezes touch
 * movement and moves the camera when opening. On closing, SwitchMenu schedules a coroutine that
 * restores play and later deactivates closed canvases. The top buttons fade through two coroutines
 * that share m_showing and m_changingState.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DORVEVO
{
    /// <summary>
    /// Expects every serialized reference used in Start to be assigned in the scene, apart from
    /// mapCounter, carlCurrentMapImage and the four position markers, which the code checks before
    /// use.
    /// </summary>
    public class MapUIMenuController : MonoBehaviour
    {
        #region Class members

        [Header("Open Menus References")]
        public Button mapTopButton = null;
        public Button minigamesTopMenu = null;
        /// <summary>
        /// Only this group's alpha is read when fading out, and mainMenuButtonCanvasGroup copies it
        /// every frame.
        /// </summary>
        public CanvasGroup topButtonsCanvasGroup = null;
        public CanvasGroup mainMenuButtonCanvasGroup = null;

        [Header("Outside References")]
        public MapCounter mapCounter = null;

        [Header("Map Menu")]
        public RectTransform mapCanvas = null;
        public CanvasGroup mapMenuGoBackButtons = null;
        /// <summary>
        /// Marker that PlaceCarlMapUIToPosition moves onto whichever of the four position markers
        /// matches the current scene, or hides.
        /// </summary>
        public RectTransform carlCurrentMapImage = null;
        public RectTransform summerPos = null;
        public RectTransform winterPos = null;
        public RectTransform nightPos = null;
        public RectTransform alienPos = null;

        [Header("Minigames Menu")]
        public RectTransform minigamesCanvas = null;
        /// <summary>
        /// Rocks between +10 and -10 degrees on Z while the minigames menu is open.
        /// </summary>
        public RectTransform paintshopRotationCanvas = null;
        public CanvasGroup minigamesMenuGoBackButtons = null;

        [Header("Read Only")]
        [SerializeField]
        private bool m_mapOpened = false;

        [SerializeField]
        private bool m_minigamesOpened = false;

        [SerializeField]
        private bool m_showing = false;

        [SerializeField]
        private bool m_changingState = false;

        private Vector3 m_startMapPos = Vector3.zero;
        private Vector3 m_startMinigamesPos = Vector3.zero;

        /// <summary>
        /// Off-screen targets for the closing tweens. The opening tweens move to zero, so the start
        /// positions serve only as the base for these.
        /// </summary>
        private Vector3 m_outsideMapPos = Vector3.zero;
        private Vector3 m_outsideMinigamesPos = Vector3.zero;

		/// <summary>
		/// Kept so a running slide can be cancelled by its uniqueId before a new one starts.
		/// </summary>
		private LTDescr m_mapTween = null;
        private LTDescr m_treasureTween = null;
        /// <summary>
        /// Null whenever the paintshop rocking is not running, and used as the test before starting
        /// it again.
        /// </summary>
        private LTDescr m_paintshopTween = null;
        private LTDescr m_topButtonsTween = null;
        private LTDescr m_topMainMenuButtonTween = null;

        private Button m_openMapMenuButton = null;
        private Button m_openMinigamesMenuButton = null;

        /// <summary>
        /// Passed to ELLEDEX.SoundManager.PlaySound when each menu opens or closes.
        /// </summary>
        public string openMapMenuSound = "UI/ingame_menus/ui_ingame_map_open";
        public string closeMapMenuSound = "UI/ingame_menus/ui_ingame_map_close";
        public string openMinigameMenuSound = "UI/ingame_menus/ui_ingame_chest_open";
        public string closeMinigameMenuSound = "UI/ingame_menus/ui_ingame_chest_close";

        [Header("Values")]
        public float bigMenuOrtographicSize = 8f;
        public float smallMenuOrtographicSize = 10f;
        /// <summary>
        /// Alpha change per second. At 0.5 a fade from 0 to about 0.95 takes close to 1.9 seconds.
        /// </summary>
        public float alphaSpeed = .5f;

        #endregion

        #region MonoBehaviour methods

        private void Start()
        {
            m_mapOpened = false;
            if (ScoreCanvasController.Instance != null)
            {
                ScoreCanvasController.Instance.allowAnimation = false;
            }
            // Both canvases start inactive. SwitchMenu activates them on open, and
            // ReplaceToPlayPositionAfterTime deactivates them after closing.
            mapCanvas.gameObject.SetActive(false);

            Button goBackButtons = null;
            // Children without a Button component are skipped. Every Button child becomes another
            // close control for the map.
            for (int i = 0; i < mapMenuGoBackButtons.transform.childCount; ++i)
            {
                goBackButtons = mapMenuGoBackButtons.transform.GetChild(i).GetComponent<Button>();

                if (goBackButtons)
                {
                    goBackButtons.onClick.AddListener(SwitchMapsMenu);
                }

                goBackButtons = null;
            }

            mapMenuGoBackButtons.gameObject.SetActive(false);

			// The on-screen position is stored before the canvas is moved off-screen, so the
			// closed position is derived from the scene layout.
			m_startMapPos = mapCanvas.anchoredPosition;

			m_outsideMapPos = m_startMapPos;
			m_outsideMapPos.x += 800f;
			mapCanvas.anchoredPosition = m_outsideMapPos;

            m_minigamesOpened = false;
            minigamesCanvas.gameObject.SetActive(false);

            for (int i = 0; i < minigamesMenuGoBackButtons.transform.childCount; ++i)
            {
                goBackButtons = minigamesMenuGoBackButtons.transform.GetChild(i).GetComponent<Button>();

                if(goBackButtons)
                {
                    goBackButtons.onClick.AddListener(SwitchMinigamesMenu);
                }

                goBackButtons = null;
            }

            minigamesMenuGoBackButtons.gameObject.SetActive(false);

            m_startMinigamesPos = minigamesCanvas.anchoredPosition;

            m_outsideMinigamesPos = m_startMinigamesPos;
			// The minigames canvas hides below the screen (y - 600), while the map hides to the
			// right (x + 800).
			m_outsideMinigamesPos.y -= 600f;
			minigamesCanvas.anchoredPosition = m_outsideMinigamesPos;

            m_openMapMenuButton = mapTopButton.GetComponent<Button>();
            m_openMapMenuButton.onClick.AddListener(SwitchMapsMenu);

            m_openMinigamesMenuButton = minigamesTopMenu.GetComponent<Button>();
            m_openMinigamesMenuButton.onClick.AddListener(SwitchMinigamesMenu);

            // A primary Spine animation hides the top buttons while it plays and shows them again
            // when it finishes. OnDestroy removes these handlers.
            SpineAnimationBase.OnPrimaryAnimationStarted += HideTopMenuButtonsButtons;
            SpineAnimationBase.OnPrimaryAnimationFinished += ShowTopMenuButtons;

            #region Beginning

            // The top buttons start fully transparent, not interactable and inactive, and stay
            // hidden until the player's first touch fires OnFirstSceneTouch.
            topButtonsCanvasGroup.alpha = 0;
            topButtonsCanvasGroup.interactable = false;
            topButtonsCanvasGroup.gameObject.SetActive(false);
            PlaceCarlMapUIToPosition();

            #endregion

            // The Vector3 overload of ShowTopMenuButtons is the one picked here, and it shows the
            // buttons after a 0.5 second delay.
            PlayerMovement.OnFirstSceneTouch += ShowTopMenuButtons;

            if(mapCounter == null)
            {
                mapCounter = FindObjectOfType<MapCounter>();
            }

            if(mapCounter == null)
            {
                // The created counter is renamed to the current scene name through
                // ScenesManager.Instance, which must exist at this point.
                mapCounter = new GameObject("MapCounter").AddComponent<MapCounter>();
                mapCounter.name = ELLEDEX.ScenesManager.Instance.CurrentSceneName;
            }
        }

        #endregion

        #region Class methods

        /// <summary>
        /// Removes the same three handlers that Start added, so the static events do not keep
        /// calling a destroyed controller.
        /// </summary>
        private void OnDestroy()
        {
            SpineAnimationBase.OnPrimaryAnimationStarted -= HideTopMenuButtonsButtons;
            SpineAnimationBase.OnPrimaryAnimationFinished -= ShowTopMenuButtons;
            PlayerMovement.OnFirstSceneTouch -= ShowTopMenuButtons;
        }

        /// <summary>
        /// When IAPUnderwater.NoProductsBought is true the marker is hidden. Otherwise the scene
        /// name chooses one of the four markers, and an unknown scene or an unassigned marker hides
        /// it.
        /// </summary>
        private void PlaceCarlMapUIToPosition()
        {
            if (carlCurrentMapImage != null && IAP.IAPUnderwater.NoProductsBought)
            {
                carlCurrentMapImage.gameObject.SetActive(false);
            }
            else if (carlCurrentMapImage != null && ELLEDEX.ScenesManager.Instance != null)
            {
                string current = ELLEDEX.ScenesManager.Instance.CurrentSceneName;
                if (current.Equals("Underwater_Summer_Map") && summerPos)
                {
                    SetChildOfRectTransform(carlCurrentMapImage, summerPos);
                }
                else if (current.Equals("Underwater_Winter_Map") && winterPos)
                {
                    SetChildOfRectTransform(carlCurrentMapImage, winterPos);
                }
                else if (current.Equals("Underwater_Night_Map") && nightPos)
                {
                    SetChildOfRectTransform(carlCurrentMapImage, nightPos);
                }
                else if (current.Equals("Underwater_Alien_Map") && alienPos)
                {
                    SetChildOfRectTransform(carlCurrentMapImage, alienPos);
                }
                else
                {
                    carlCurrentMapImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Parenting with centred anchors and a zero position puts the image on the marker's
        /// centre. Reparenting to the marker's parent keeps that world position, and
        /// SetAsLastSibling draws it above its siblings, including the marker.
        /// </summary>
        private void SetChildOfRectTransform(RectTransform currentRectTransform, RectTransform parentRect)
        {
            currentRectTransform.SetParent(parentRect);
            currentRectTransform.anchorMin = ELLEDEX.Constants.Vectors.One2D * 0.5f;
            currentRectTransform.anchorMax = ELLEDEX.Constants.Vectors.One2D * 0.5f;

            currentRectTransform.anchoredPosition = ELLEDEX.Constants.Vectors.Zero;
            currentRectTransform.SetParent(parentRect.parent);
            currentRectTransform.SetAsLastSibling();
            currentRectTransform.gameObject.SetActive(true);
        }

        private void UpdateScoreUI()
        {
        }

        /// <summary>
        /// SwitchMenu runs first, so m_mapOpened already holds the new state when the branch below
        /// reads it.
        /// </summary>
        private void SwitchMapsMenu()
        {
            SwitchMenu(ref m_mapOpened, mapCanvas);
            
            // Stops any slide still running, so a fast second toggle does not leave two tweens
            // moving the same canvas.
            CancelMovementTweens();

            if (m_mapOpened)
            {
                if (ScoreCanvasController.Instance != null)
                {
                    ScoreCanvasController.Instance.HideAnimation();
                }

                if (mapCounter)
                {
                    mapCounter.MapMenuOpened();
                }

                ELLEDEX.SoundManager.PlaySound(openMapMenuSound, false);
                // Slides the map to zero over one second, while the back buttons fade from 0 to 1
                // in half a second.
                m_mapTween = LeanTween.move(mapCanvas, ELLEDEX.Constants.Vectors.Zero, 1f).setEaseInOutSine();
                mapMenuGoBackButtons.alpha = 0f;
                mapMenuGoBackButtons.blocksRaycasts = true;
                mapMenuGoBackButtons.gameObject.SetActive(true);
                ELLEDEX.Tween.LaunchAlpha(mapMenuGoBackButtons, 1f, .5f).setEaseInOutSine();
            }
            else
            {
                if (mapCounter)
                {
                    mapCounter.MapMenuClosed(true);
                }

                ELLEDEX.SoundManager.PlaySound(closeMapMenuSound, false);
                m_mapTween = LeanTween.move(mapCanvas, m_outsideMapPos, 1f).setEaseInOutSine();
                // Raycasts are turned off at once so the back buttons cannot be clicked during the
                // fade, and the group is deactivated only when the fade ends.
                mapMenuGoBackButtons.blocksRaycasts = false;
                ELLEDEX.Tween.LaunchAlpha(mapMenuGoBackButtons, 0f, .5f, () => {
                    mapMenuGoBackButtons.gameObject.SetActive(false);
                }).setEaseInOutSine();
            }   
        }

        private void SwitchMinigamesMenu()
        {
            SwitchMenu(ref m_minigamesOpened, minigamesCanvas);

            CancelMovementTweens();

            if (m_minigamesOpened)
            {
                if (ScoreCanvasController.Instance != null)
                {
                    ScoreCanvasController.Instance.HideAnimation();
                }

                if (mapCounter)
                {
                    mapCounter.MinigameMenuOpened();
                }

                ELLEDEX.SoundManager.PlaySound(openMinigameMenuSound, false);

                m_treasureTween = LeanTween.move(minigamesCanvas, ELLEDEX.Constants.Vectors.Zero, 1f).setEaseInOutSine();

                // The null check keeps repeated opens from stacking rotation tweens. The canvas is
                // first set to 10 degrees and then ping-pongs to -10 every 2 seconds without end
                // (-1 loops).
                if (m_paintshopTween == null)
                {
                    paintshopRotationCanvas.eulerAngles = new Vector3(0, 0, 10);
                    m_paintshopTween = LeanTween.rotateZ(paintshopRotationCanvas.gameObject, -10, 2).setEaseInOutSine().setLoopPingPong(-1);
                }
                minigamesMenuGoBackButtons.alpha = 0f;
                minigamesMenuGoBackButtons.blocksRaycasts = true;
                minigamesMenuGoBackButtons.gameObject.SetActive(true);
                ELLEDEX.Tween.LaunchAlpha(minigamesMenuGoBackButtons, 1f, .5f).setEaseInOutSine();
            }
            else
            {
                if (mapCounter)
                {
                    mapCounter.MinigameMenuClosed(true);
                }

                ELLEDEX.SoundManager.PlaySound(closeMinigameMenuSound, false);

                m_treasureTween = LeanTween.move(minigamesCanvas, m_outsideMinigamesPos, 1f).setEaseInOutSine();
                if (m_paintshopTween != null)
                {
                    // The rocking is cancelled and the field cleared, so the next open starts it
                    // again from 10 degrees.
                    LeanTween.cancel(m_paintshopTween.uniqueId);
                }
                m_paintshopTween = null;
                minigamesMenuGoBackButtons.blocksRaycasts = false;
                ELLEDEX.Tween.LaunchAlpha(minigamesMenuGoBackButtons, 0f, .5f, () => {
                    minigamesMenuGoBackButtons.gameObject.SetActive(false);
                }).setEaseInOutSine();
            }
        }

        /// <summary>
        /// Opening changes global state: it sets UIManager.InMenu, blocks touch movement and points
        /// the player and camera at camPositionMenu. Closing leaves these to
        /// ReplaceToPlayPositionAfterTime, which restores them after half a second.
        /// </summary>
        private void SwitchMenu(ref bool menuOpen, RectTransform menuRectTransform)
        {
            // If the menu was closed
            if (!menuOpen)
            {
                // Open and show it
                menuOpen = true;
                ELLEDEX.UIManager.Instance.InMenu = true;
                menuRectTransform.gameObject.SetActive(true);
                DORVEVO.Manager.PlayerController.Movement.AllowTouchMovement = false;

                DORVEVO.Manager.PlayerController.Movement.LookAtTarget(DORVEVO.Manager.PlayerController.Movement.camPositionMenu);
                DORVEVO.Manager.MainCamera.Instance.target = DORVEVO.Manager.PlayerController.Movement.camPositionMenu;
                DORVEVO.Manager.MainCamera.Instance.SetOrtographicSize(true, ELLEDEX.Functions.ScreenInfo.GetAspectRatio() < 1.55f ? smallMenuOrtographicSize : bigMenuOrtographicSize);

                // Fades out the top buttons while a menu is open. They come back from
                // ReplaceToPlayPositionAfterTime after closing.
                HideTopMenuButtonsButtons();
            }
            // If it is open
            else
            {
                // Close it and hide it
                menuOpen = false;

                CancelMovementTweens();

                // The delay lets the one-second slide-out start before the camera returns to the
                // player.
                StartCoroutine(ReplaceToPlayPositionAfterTime(.5f));
            }
        }

        /// <summary>
        /// Cancels only the two slide tweens. The paintshop rotation is managed in
        /// SwitchMinigamesMenu.
        /// </summary>
        private void CancelMovementTweens()
        {
            if (m_mapTween != null)
            {
                LeanTween.cancel(m_mapTween.uniqueId);
                m_mapTween = null;
            }

            if (m_treasureTween != null)
            {
                LeanTween.cancel(m_treasureTween.uniqueId);
                m_treasureTween = null;
            }
        }

        /// <summary>
        /// Called by SwitchMenu and by the Spine animation start event. It turns off interaction at
        /// once, before the alpha begins to fall.
        /// </summary>
        public void HideTopMenuButtonsButtons()
        {
            if (ScoreCanvasController.Instance != null)
            {
                ScoreCanvasController.Instance.allowAnimation = true;
            }

            m_showing = false;

            if (m_changingState)
            {
                StopCoroutine(ShowingAlpha());
            }

            topButtonsCanvasGroup.interactable = false;
            mainMenuButtonCanvasGroup.interactable = false;

            StartCoroutine(HidingAlpha());
        }

        /// <summary>
        /// Activates both groups before fading in, because HidingAlpha deactivates them once they
        /// are nearly transparent.
        /// </summary>
        public void ShowTopMenuButtons()
        {
            m_showing = true;

            if (ScoreCanvasController.Instance != null)
            {
                ScoreCanvasController.Instance.allowAnimation = true;
            }

            topButtonsCanvasGroup.gameObject.SetActive(true);
            mainMenuButtonCanvasGroup.gameObject.SetActive(true);

            if (m_changingState)
            {
                StopCoroutine(HidingAlpha());
            }

            StartCoroutine(ShowingAlpha());
        }

        /// <summary>
        /// The touch position is ignored, and the only effect is showing the buttons after 0.5
        /// seconds.
        /// </summary>
        private void ShowTopMenuButtons(Vector3 worldPos)
        {
            StartCoroutine(ShowTopMenusAfterTime(0.5f));
        }

        /// <summary>
        /// Starts from the current alpha, so an interrupted fade-out resumes from where it stopped.
        /// At 60 fps with alphaSpeed 0.5, each frame adds about 0.0083. Once alpha reaches 0.95
        /// both groups are set to 1, which also ends the loop.
        /// </summary>
        private IEnumerator ShowingAlpha()
        {
            float alpha = topButtonsCanvasGroup.alpha;
            float alphaMain = mainMenuButtonCanvasGroup.alpha;
            m_changingState = true;

            WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

            while (m_showing && alpha < .9995f)
            {
                alpha += Time.deltaTime * alphaSpeed;
                alphaMain += Time.deltaTime * alphaSpeed;

                yield return wfeof;

                // Jumping to 1 at 0.95 avoids creeping toward the 0.9995 exit value.
                if (alpha >= .95f)
                {
                    alpha = 1;
                    alphaMain = 1;
                }

                topButtonsCanvasGroup.alpha = alpha;
                mainMenuButtonCanvasGroup.alpha = alphaMain;
            }

            // Interaction returns only after the loop ends, whether it ended by reaching full
            // alpha or because m_showing became false.
            topButtonsCanvasGroup.interactable = true;
            mainMenuButtonCanvasGroup.interactable = true;

            m_changingState = false;
        }

        /// <summary>
        /// The main menu group follows the top group's value, so the two fade out together even if
        /// the main group started at a different alpha.
        /// </summary>
        private IEnumerator HidingAlpha()
        {
            float alpha = topButtonsCanvasGroup.alpha;
            topButtonsCanvasGroup.interactable = false;
            mainMenuButtonCanvasGroup.interactable = false;
            m_changingState = true;

            WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

            while (!m_showing && alpha > 0.001f)
            {
                alpha -= Time.deltaTime * alphaSpeed;

                yield return wfeof;

                // Below 0.01 both groups are deactivated, so the fully hidden buttons are also
                // removed from raycasting.
                if (alpha <= .01f)
                {
                    topButtonsCanvasGroup.alpha = 0;
                    topButtonsCanvasGroup.gameObject.SetActive(false);
                    mainMenuButtonCanvasGroup.gameObject.SetActive(false);
                }


                topButtonsCanvasGroup.alpha = alpha;
                mainMenuButtonCanvasGroup.alpha = alpha;
            }

            m_changingState = false;
        }

        private IEnumerator ShowTopMenusAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            ShowTopMenuButtons();
        }

        /// <summary>
        /// One WaitForSeconds is reused for two waits of the same length. Touch and camera are
        /// restored only if the player movement and main camera still exist.
        /// </summary>
        private IEnumerator ReplaceToPlayPositionAfterTime(float time)
        {
            WaitForSeconds wfs = new WaitForSeconds(time);

            yield return wfs;

            ELLEDEX.UIManager.Instance.InMenu = false;

            ELLEDEX.UIManager.Instance.InMenu = false;

            ShowTopMenuButtons();

            if (DORVEVO.Manager.PlayerController.Movement && DORVEVO.Manager.MainCamera.Instance != null)
            { 
                DORVEVO.Manager.PlayerController.Movement.AllowTouchMovement = true;

                DORVEVO.Manager.MainCamera.Instance.FollowPlayer();
                DORVEVO.Manager.MainCamera.Instance.SetToStartingOrtographicSize();
            }

            yield return wfs;

            // The second wait gives the slide-out time to finish before deactivation. The flag
            // checks keep a canvas active if it was reopened during the wait.
            if (!m_mapOpened)
            {
                mapCanvas.gameObject.SetActive(false);
            }

            if (!m_minigamesOpened)
            {
                minigamesCanvas.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}
