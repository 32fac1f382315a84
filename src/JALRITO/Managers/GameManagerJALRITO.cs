/*
 * Boots the app as a singleton: it keeps the screen awake, sets the current app, builds two holder
 * objects under itself and creates the manager singletons beneath them, then flags itself
 * initialized and fires a static callback. On Start it takes one of two paths. When launched from
 * the manager scene, it runs the first scene load and splash screen. Otherwise it calls FadeOut on
 * ScenesManager. Both paths report the main menu screen to GAManager.
 */
using UnityEngine;
using ELLEDEX;
using ELLEDEX.IAP;
using MM.Constants;
using Polyglot;

namespace JALRITO.Managers
{
    public class GameManagerJALRITO : Singleton<GameManagerJALRITO>
    {
        public const bool IsJALRITO = true;

        /// <summary>
        /// False while no instance exists and until OnAwake has set gameInitialized.
        /// </summary>
        public static bool GameInitalized
        {
            get
            {
                return Instance != null &&
                    Instance.gameInitialized;
            }
        }
        public bool gameInitialized = false;
        /// <summary>
        /// Static so it can be set before the manager exists; it is invoked at the end of OnAwake,
        /// after the singletons are created.
        /// </summary>
        public static System.Action OnGameInitializedCallback;
        public GameSelectionCellDto selectedCellData = null;

        protected override void Awake()
        {
            Singleton<GameManagerJALRITO>.Init(null);
            base.Awake();
        }

        protected override void OnAwake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            Apps.SetCurrentApp(Apps.CurrentAppName.EvraLioWorld);

            // Each new object is moved to index 0, so after both, Global sits at 0 and Local at 1,
            // ahead of any children that were already there.
            var go = new GameObject();
            go.name = "Local";
            go.transform.SetParent(this.transform);
            go.transform.SetAsFirstSibling();
            go = new GameObject();
            go.name = "Global";
            go.transform.SetParent(this.transform);
            go.transform.SetAsFirstSibling();

            // Index 1 is "Local", so IAPEvraLioWorld is parented apart from the rest, which all go
            // under "Global".
            Singleton<IAPEvraLioWorld>.Init(this.transform.GetChild(1));
            Singleton<AddressablesManager>.Init(this.transform.GetChild(0));
            Singleton<ScenesManager>.Init(this.transform.GetChild(0));
            Singleton<DebugManager>.Init(this.transform.GetChild(0));
            Singleton<SoundManager>.Init(this.transform.GetChild(0));
            Singleton<UIManager>.Init(this.transform.GetChild(0));
            Singleton<TouchManager>.Init(this.transform.GetChild(0));
            Singleton<IAPManager>.Init(this.transform.GetChild(0));
            Singleton<GAManager>.Init(this.transform.GetChild(0));
            Singleton<DataManager>.Init(this.transform.GetChild(0));

            gameInitialized = true;

            ConsoleProDebug.LogToFilter("game initialized", "Player");

            if (OnGameInitializedCallback != null)
            {
                OnGameInitializedCallback();
            }
        }

        private void Start()
        {
            if (ScenesManager.LoadedFromManagerScene)
            {
                FirstSceneLoad();
            }
            else
            {
                ScenesManager.Instance.FadeOut(1f);
                GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
            }
        }

        public void FirstSceneLoad()
        {
            // The listener is added before the load begins, so the end of the splash screen leads
            // to the game selection scene being loaded additively.
            ScenesManager.Instance.AddOnSplashScreenFinishedListener(OnSplashScreenFinished);
            ScenesManager.Instance.FirstSceneLoad();
        }

        private void OnSplashScreenFinished()
        {
            GAManager.SetCurrentScreen(ScreenType.main_menu_screen);

            ScenesManager.Instance.LoadSceneAdditive("JALRITO_Game_Selection");
        }
    }
}
