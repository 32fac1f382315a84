/*
 * Runs the main menu. It wires the parents and rate-us buttons, sets each map button to an
 * available or locked look from the subscription state, and walks the player character back and
 * forth between two target points. InitButtons runs at Start and again on every IAP purchase or
 * restore event, so map buttons refresh without a scene reload. The walk is a callback loop: each
 * arrival calls MoveCarlToNextPosition, which waits a frame, flips m_goingFirstPosition and sends
 * the character to the other point. Before a scene unloads, the loop is cut by resetting movement
 * and stopping coroutines.
 */
using JALRITO.Managers;
using DORVEVO.Constants;
using DORVEVO.Manager;
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.IAP;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DORVEVO
{
    public class MainMenuCanvas : MonoBehaviour
    {
        [Header("Map Buttons")]
        [SerializeField] Sprite m_availableMapTexture = null;
        /// <summary>
        /// Locked map buttons get this sprite; buttons that can be entered get
        /// m_availableMapTexture.
        /// </summary>
        [SerializeField] Sprite m_notAvailableMapTexture = null;
        /// <summary>
        /// Summer is always initialised as available; winter, night and alien follow the
        /// subscription state.
        /// </summary>
        public MapButton summerButton;
        public MapButton winterButton;
        public MapButton nightButton;
        public MapButton alienButton;

        [Header("Other Buttons")]
        public Button forParentsButton;
        public Button rateUsButton;

        [Header("Carl Movement")]
        public Transform carlFirstTargetPosition;
        public Transform carlSecondTargetPosition;
        /// <summary>
        /// Passed to SetTargetSpeed before the character is enabled and given its first target.
        /// </summary>
        public float carlSpeed = 7;

        /// <summary>
        /// True while the current leg heads to carlFirstTargetPosition. Start sets it true for the
        /// first leg; ResetCarlLoopCR flips it before each later leg, so legs go first, second,
        /// first, second.
        /// </summary>
        bool m_goingFirstPosition = true;
        /// <summary>
        /// Reused for every lap's one-frame wait instead of creating a new one each time.
        /// </summary>
        WaitForEndOfFrame wfef = new WaitForEndOfFrame();
        static UnityAction sc, se;

        /// <summary>
        /// The sound path is handed to every MapButton and played when a locked map is clicked.
        /// </summary>
        [Header("Sounds")]
        [SerializeField] string m_notAvailableSound = "UI/title_screen/ui_title_screen_locked_world";

        /// <summary>
        /// Button wiring and event subscriptions happen at once; the character is only enabled and
        /// sent walking after the 0.1 second wait.
        /// </summary>
        IEnumerator Start()
        {
            //Buttons
            forParentsButton.onClick.AddListener(OpenForParents);
            rateUsButton.onClick.AddListener(OpenRateUsPopup);
            InitButtons();

            //Events
            IAPManager.OnProductBoughtCallbackString += InitButtons;
            // The purchase callback passes a product ID and the restore callback a bool; both
            // overloads rebuild all four map buttons.
            IAPManager.OnProductRecuperated += InitButtons;
            ScenesManager.OnBeforeSceneUnloaded += StopMainMenuCoroutinesAndCarlMovement;

            //Carl
            m_goingFirstPosition = true;
            PlayerController.Movement.SetTargetSpeed(carlSpeed);

            yield return new WaitForSeconds(.1f);

            PlayerController.GameObject.SetActive(true);

            // Without a first target the character is shown but never moves, and the walk loop
            // never starts.
            if (carlFirstTargetPosition != null)
            {
                PlayerController.Movement.GoToPosition(carlFirstTargetPosition.position, MoveCarlToNextPosition);
                PlayerController.Animation.SetCarlWalkLoopAnimation();
                PlayerController.Movement.StopMotorSound();
            }
        }

        /// <summary>
        /// The events are static, so without removing these handlers they would keep calling into
        /// this destroyed menu.
        /// </summary>
        private void OnDestroy()
        {
            IAPManager.OnProductBoughtCallbackString -= InitButtons;
            IAPManager.OnProductRecuperated -= InitButtons;
            ScenesManager.OnBeforeSceneUnloaded -= StopMainMenuCoroutinesAndCarlMovement;
        }

        private void MoveCarlToNextPosition()
        {
            // Run as a coroutine so the next GoToPosition is issued a frame after the arrival
            // callback rather than from inside it.
            StartCoroutine(ResetCarlLoopCR());
        }

        IEnumerator ResetCarlLoopCR()
        {
            yield return wfef;

            // No new leg is started while a scene is loading, which ends the loop.
            if (ScenesManager.Instance.IsLoadingScene)
            {
                yield break;
            }

            // If the movement component or either target is missing, the loop ends after the
            // current leg.
            if (PlayerController.Movement != null
                && carlFirstTargetPosition != null
                && carlSecondTargetPosition != null)
            {
                // Example: after the opening leg to the first point the flag turns false, so
                // targetPos is carlSecondTargetPosition; on the next arrival it turns true again.
                m_goingFirstPosition = !m_goingFirstPosition;
                Vector3 targetPos = m_goingFirstPosition ? carlFirstTargetPosition.position : carlSecondTargetPosition.position;

                PlayerController.Movement.GoToPosition(targetPos, MoveCarlToNextPosition);
            }
        }

        /// <summary>
        /// sceneName is ignored. Clearing the pending GoToPosition stops the arrival callback from
        /// restarting the loop, and StopAllCoroutines cancels a waiting ResetCarlLoopCR or the
        /// Start delay.
        /// </summary>
        private void StopMainMenuCoroutinesAndCarlMovement(string sceneName)
        {
            if (PlayerController.Movement != null)
            {
                PlayerController.Movement.ResetGoToPosition();
            }

            StopAllCoroutines();
        }

        /// <summary>
        /// Matches the restore event's signature; the flag is ignored and all buttons are rebuilt.
        /// </summary>
        private void InitButtons(bool productRecuperated)
        {
            Debug.Log("initializing buttons main menu");
            InitButtons();
        }

        /// <summary>
        /// The default productID lets Start call this with no argument while the purchase event
        /// passes an ID; the ID itself is not used.
        /// </summary>
        private void InitButtons(string productID = "")
        {
            Debug.Log("initializing buttons main menu");
            summerButton.Init(true, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);

            // Read once so winter, night and alien all use the same subscription value.
            bool subscribed = IAPEvraLioWorld.IsSubscribed;
            winterButton.Init(subscribed, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
            nightButton.Init(subscribed, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
            alienButton.Init(subscribed, m_availableMapTexture, m_notAvailableMapTexture, m_notAvailableSound);
        }

        private void OpenForParents()
        {
            GAManagerUnderwater.LogTitleScreenClick("forparents");

            // If the parents calculator is cancelled, the analytics screen is set back to match
            // the scene.
            UIManager.ParentsVerificationTools.SetOnCanceledCalculatorAction(GAManager.SetCurrentScreenSameAsSceneScreen);
            UIManager.ForParentsTools.Open(true, UIManager.CanvasTween.none);
        }

        private void OpenRateUsPopup()
        {
            GAManagerUnderwater.LogTitleScreenClick("like");

            // Closing the like panel likewise sets the analytics screen back to the scene's
            // screen.
            UIManager.PopupTools.onLikePanelClosedAction = GAManager.SetCurrentScreenSameAsSceneScreen;
            UIManager.PopupTools.OpenRateUsPanel();
        }
    }

    /// <summary>
    /// Per-map references set in the inspector on MainMenuCanvas. This is not a component, so it
    /// uses its Button to run coroutines.
    /// </summary>
    [System.Serializable]
    public class MapButton
    {
        public SceneNames.SceneName sceneToLoad;
        public Button button;
        public Image image;
        public SpriteRenderer backgroundNotAvailable;
        public Spine.Unity.SkeletonAnimation skeletonAnimation;

        string m_notAvailableSound;
        /// <summary>
        /// Scene name resolved from sceneToLoad on each Init; null until Init has run.
        /// </summary>
        string m_sceneToLoad;

        public string onClickedSound = "UI/title_screen/ui_title_screen_select_default";
        public void Init(bool available, Sprite availableTexture, Sprite notAvailableTexture, string notAvailableSound)
        {
            // Returns before listeners and tweens are reset, so a button with missing references
            // keeps whatever state it had.
            if (image == null || button == null)
            {
                Debug.LogError("Could not initialize map button because references are not assigned");
                return;
            }

            image.sprite = available ? availableTexture : notAvailableTexture;
            m_sceneToLoad = SceneNames.GetSceneFromEnum(sceneToLoad);
            m_notAvailableSound = notAvailableSound;

            //reset states
            button.onClick.RemoveAllListeners();

            // Listeners were just cleared and running tweens are killed here so repeated Init
            // calls after purchase events do not stack click handlers or animations.
            ELLEDEX.Tween.CancelTweensInGameObject(image.gameObject, true);
            RectTransform imagertransform = image.GetComponent<RectTransform>();
            imagertransform.DOKill();

            // Scale is reset to 1 before either branch starts its own tween.
            imagertransform.transform.localScale = ELLEDEX.Constants.Vectors.One;

            if (available)
            {
                if (backgroundNotAvailable)
                {
                    backgroundNotAvailable.gameObject.SetActive(false);
                }

                // Undoes the 0.9 shrink that an earlier locked Init may have applied.
                button.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One;
                button.onClick.AddListener(LoadScene);
                // Clears the tilt left by the locked rocking animation.
                imagertransform.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;

                // Pulses between scale 1 and 1.15, half a second each way, looping forever back
                // and forth.
                imagertransform.DOScale(ELLEDEX.Constants.Vectors.One * 1.15f, .5f)
                                    .SetEase(Ease.InOutSine)
                                    .SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                if (backgroundNotAvailable)
                {
                    backgroundNotAvailable.gameObject.SetActive(true);
                }
                // A locked map opens the full-version panel instead of loading.
                button.onClick.AddListener(OpenGetFullVersion);

                //hover animation
                button.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One * .9f;
                // Starts at -10 degrees and rocks to +10 over 1.5 seconds, back and forth forever.
                image.transform.eulerAngles = new Vector3(0,0,-10);
                image.transform.DORotate(new Vector3(0, 0, 10), 1.5f)
                                .SetEase(Ease.InOutSine)
                                .SetLoops(-1, LoopType.Yoyo);
            }
        }

        /// <summary>
        /// When the full-version UI is not available, nothing happens, not even the sound.
        /// </summary>
        void OpenGetFullVersion()
        {
            if (UIManager.GetFullVersionTools != null)
            {
                SoundManager.PlaySound(m_notAvailableSound);
                UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);

                // The analytics label is the scene's action name with "_getfullversion" appended;
                // LoadScene uses "_available" instead.
                GAManagerUnderwater.LogTitleScreenClick(GAManagerUnderwater.SceneActionNameFromSceneName(m_sceneToLoad) + "_getfullversion");
            }
        }

        void LoadScene()
        {
            if (skeletonAnimation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, "secondary_action", false);
            }

            // Disables the whole root canvas group so no other button can be pressed during the
            // 0.25 second delay before loading.
            button.transform.root.GetComponent<CanvasGroup>().interactable = false;
            // MapButton is not a MonoBehaviour, so the delayed load runs as a coroutine on the
            // Button component.
            button.StartCoroutine(LoadSceneAfterTime(.25f));

            Vector3 worldPos = skeletonAnimation.transform.position;

            GAManagerUnderwater.LogTitleScreenClick(GAManagerUnderwater.SceneActionNameFromSceneName(m_sceneToLoad) + "_available");
        }

        IEnumerator LoadSceneAfterTime(float time)
        {
            yield return new WaitForSeconds(time);

            SoundManager.PlaySound(onClickedSound);

            // The main menu scene is loaded through the regular fade path with fixed flags; every
            // other map goes through the addressable loader.
            if (m_sceneToLoad.Equals(SceneNames.GetSceneFromEnum(SceneNames.SceneName.MainMenu)))
                ScenesManager.Instance.FadeAndLoadScene(m_sceneToLoad, false, false, true, true);
            else
                ScenesManager.Instance.FadeAndLoadSceneAddressable(m_sceneToLoad);
        }
    }
}
