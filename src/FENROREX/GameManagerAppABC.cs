/*
 * Singleton holding the selected letter or number, whether it is a letter, and a flag marking the
 * app as initialized.
 */
using ELLEDEX;

namespace FENROREX
{
    public class GameManagerAppABC : Singleton<GameManagerAppABC>
    {
        public string SelectedLetterOrNumber = "A";
        public bool IsLetter = true;

        public bool gameInitialized;
        public static System.Action OnGameInitializedCallback;

        public static bool GameInitalized
        {
            get
            {
                // False while no instance exists.
                return Instance != null && Instance.gameInitialized;
            }
        }
        
        protected override void Awake()
        {
            Init(null);
            
            base.Awake();
        }

        /// <summary>
        /// Keeps the screen from sleeping, registers the current app as ABC, then sets the
        /// initialized flag.
        /// </summary>
        protected override void OnAwake()
        {
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
            ELLEDEX.Constants.Apps.SetCurrentApp(ELLEDEX.Constants.Apps.CurrentAppName.ABC);
            gameInitialized = true;
        }
    }
}
