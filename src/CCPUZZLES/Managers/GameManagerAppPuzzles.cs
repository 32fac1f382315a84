/*
 * Scene-persistent singleton that starts the puzzle app and holds the player's current choices
 * (mode, difficulty, category, texture) for other scenes, such as PuzzleGameController. On awake
 * it keeps the screen on, marks the current app and starts loading the PuzzlesData addressable
 * asynchronously. When the load finishes, it records the data in the static PuzzlesData, fires the
 * one-shot OnGameInitializedCallback, and then either runs the first-scene splash flow or fades in
 * the main menu.
 */
using ELLEDEX;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.Events;

namespace CCPUZZLES.Managers
{
    public class GameManagerAppPuzzles : Singleton<GameManagerAppPuzzles>
    {
        /// <summary>
        /// True once the load callback has run, even if the load failed; false while no instance
        /// exists.
        /// </summary>
        public static bool GameInitalized { get { return Instance != null && Instance.gameInitialized; } }
        public bool gameInitialized = false;

        public static System.Action OnGameInitializedCallback;

        public Texture SelectedPuzzleTexture;

        public GameMode CurrentGameMode;
        public GameDifficulty CurrentDifficulty = GameDifficulty.Medium;

        public string CurrentCategoryID;

        public static PuzzlesDataScriptableObject PuzzlesData;

        protected override void Awake()
        {
            Init();
            base.Awake();
        }

        protected override void OnAwake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Constants.Apps.SetCurrentApp(Constants.Apps.CurrentAppName.Puzzles);

            ScriptableObjectAddressable<PuzzlesDataScriptableObject>.LoadInstance("PuzzlesData", SetGameInitAfterAsyncOp);
        }

        void Start()
        {
         
        }

        /// <summary>
        /// Only the current Instance releases the shared data asset; any other destroyed copy
        /// leaves it loaded.
        /// </summary>
        void OnDestroy()
        {
            if (Instance == this)
                if (ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance != null)
                    AddressablesManager.ReleaseAsset(ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance);
        }

        private void SetGameInitAfterAsyncOp(PuzzlesDataScriptableObject puzzleData, bool succeed)
        {
            // Set on failure too, so anyone waiting on GameInitalized is not held forever;
            // PuzzlesData then keeps its previous value.
            gameInitialized = true;
            if (succeed)
            {
                PuzzlesData = puzzleData;
            }
            else
            {
                Debug.LogError("Could not retrieve DrawingsData addressable!");
            }

            // Fires once and is cleared, so listeners added after this point are never called;
            // check GameInitalized before subscribing.
            if (OnGameInitializedCallback != null)
            {
                OnGameInitializedCallback();
                OnGameInitializedCallback = null;
            }

            OnGameLoaded();
        }

        void OnGameLoaded()
        {
            if (gameInitialized)
            {
                // When started from the manager scene, the splash flow runs; otherwise the scene
                // is already showing and only fades in.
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
        }

        public void FirstSceneLoad()
        {
            // The listener is registered before FirstSceneLoad so that the end of the splash
            // screen is not missed.
            ScenesManager.Instance.AddOnSplashScreenFinishedListener(OnSplashScreenFinished);

            ScenesManager.Instance.FirstSceneLoad();
        }

        void OnSplashScreenFinished()
        {
            GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
            ScenesManager.Instance.LoadSceneAdditive("JALRITO_Temp_Selection_Menu");
        }
    }
}
