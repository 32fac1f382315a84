/*
 * Makes its Button play a click sound and run LoadScene when clicked. LoadScene can end the
 * current minigame in analytics, then reports the target screen and popup screen names. It then
 * loads either a fixed game-selection scene when the target is TitleScreen, or the addressable
 * scene mapped from sceneName.
 */
using UnityEngine;
using UnityEngine.UI;
using CR.Constants;
using ELLEDEX;

namespace CR {
    //--------------------------------------------------------------
    /// <summary>
    /// Load scene on click canvas CR
    /// </summary>   
    [RequireComponent(typeof(Button))]
    public class LoadSceneOnClickCanvasCR : MonoBehaviour {

        #region Public variables
        [Header("Scene To Load")]
        public Scenes.ScenesNames sceneName;
        public bool endMinigame;

        public bool setPopupScreen;
        #endregion

        #region Private variables
        private Button button;
        public string onClickSound = "SFX/UI/UI_Return_02";
        #endregion

        #region Auxiliary variables
        [Header("Firebase")]
        public string firebaseScreenToLoadName = string.Empty;
        public ScreenTypeRoadworks firebaseScreenToLoadType = ScreenTypeRoadworks.Game;
        public string popupScreenName = "mainMenu";
        #endregion

        #region Methods

        //------------------------------------------------------
        // Start()
        //------------------------------------------------------
        private void Start() {
            button = GetComponent<Button>();
            // UnityEvent listeners run in the order they were added, so the scene load starts
            // before the click sound plays.
            button.onClick.AddListener(LoadScene);
            button.onClick.AddListener(() => SoundManager.PlaySound(onClickSound, false));
        }

        //------------------------------------------------------
        // LoadScene()
        //------------------------------------------------------
        public void LoadScene() {
            if (endMinigame) {
                Managers.GaManagerRoadworks.EndMinigameLevel(LogEventCallback.Return, false);
            }

            //Firebase
            if (firebaseScreenToLoadName != string.Empty) {
                Managers.GaManagerRoadworks.SetCurrentScreen(firebaseScreenToLoadName, firebaseScreenToLoadType);
            }
            if (setPopupScreen) {
                FirebaseAnalytics.currentFirebaseScreen = popupScreenName;
            }

            // TitleScreen goes to a named scene through FadeAndLoadScene, unlike every other
            // value, which uses the addressable path.
            if (sceneName == Scenes.ScenesNames.TitleScreen) {
                ScenesManager.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, true, true, true);
            }
            else {
                ScenesManager.Instance.FadeAndLoadSceneAddressable(Scenes.GetSceneString(sceneName));
            }
        }
        #endregion
    }
}
