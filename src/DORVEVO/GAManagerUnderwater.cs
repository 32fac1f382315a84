/*
 * Sends this game's analytics to the Google Analytics tracker held by GAManager and keeps a record
 * of time spent per session. Scene names and screen types are mapped to short action names. Each
 * logging method either sends an event through the tracker, with the category "game" or "panels",
 * or inside the editor prints the same event to the console filter as one underscore-joined line.
 * The static helpers first check through TrackerInit that GAManager and its tracker exist. At
 * startup the component registers with GAManager, waits for the tracker, loads the stored session,
 * reports it if long enough and starts a new one, which Update then advances every frame.
 */
namespace DORVEVO
{
    using ELLEDEX;
    using ELLEDEX.Functions;
    using MM.Interfaces;
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.SceneManagement;

    public class GAManagerUnderwater : Singleton<GAManagerUnderwater>, IGoogleAnalyticsLogger
    {
        /// <summary>
        /// When true, previous sessions are reported even from the editor, and
        /// UserSessionInfoUnderwater echoes its session events to the console.
        /// </summary>
        public bool logUserSession;
        [Header("States")]
        public const string kGame = "game";
        public const string kPanels = "panels";
        /// <summary>
        /// Turns the session timer on or off; when false, no session is loaded, started or updated
        /// here.
        /// </summary>
        [Header("Logs")]
        public bool useUserSession = true;
        /// <summary>
        /// Backing field for the static UserSession property.
        /// </summary>
        private UserSessionInfoUnderwater m_userSession = new UserSessionInfoUnderwater();

        /// <summary>
        /// Reports a return event for the scene's action name through GAManager, not as a panel and
        /// without a screen suffix.
        /// </summary>
        public void BeforeSceneLoadedLogs(string sceneName)
        {
            GAManager.LogReturnEvent(SceneActionNameFromSceneName(sceneName), false, false);
        }

        /// <summary>
        /// Resolves GAManager's current screen through ScreenTypeToScreenLogName, then records it
        /// as a screen view on the tracker or prints it in the editor.
        /// </summary>
        public void LogCurrentScreen()
        {
            string text = ScreenTypeToScreenLogName(Singleton<GAManager>.Instance.CurrentScreenForLogs);
            if (InEditor())
            {
                ConsoleProDebug.LogToFilter("Log Screen: " + text , "GoogleAnalytics");
            }
            else
            {
                tracker.LogScreen(text);
            }
        }

        public static void LogTitleScreenClick(string clickType)
        {
            if (TrackerInit())
            {
                if (InEditor())
                {
                    // In the editor, a clickType of play prints game_titlescreen_click_play.
                    ConsoleProDebug.LogToFilter("Log Title Screen Click: " + string.Format("{0}_{1}_{2}", "game", "titlescreen", "click_" + clickType), "GoogleAnalytics");
                }
                else
                {
                    tracker.LogEvent("game", "titlescreen", "click_" + clickType, 0);
                }
            }
        }

        public static void LogMapCollectedStars(string map_code, int value)
        {
            if (TrackerInit())
            {
                if (InEditor())
                {
                    ConsoleProDebug.LogToFilter(string.Concat(new object[] { "Log Map Event: ", string.Format("{0}_{1}_{2}_value_{3}", new object[] { "game", map_code, "collected_stars", value.ToString() }) }), "GoogleAnalytics");
                }
                else
                {
                    tracker.LogEvent("game", map_code, "collected_stars", value);
                }
            }
        }

        /// <summary>
        /// Sends category "game", map_code as the action, eventName as the label, plus the value.
        /// In the editor a value of 0 drops the value suffix: ("map_summer", "finish") prints
        /// game_map_summer_finish, while a value of 3 prints game_map_summer_finish_value_3.
        /// </summary>
        public static void LogMapEvent(string map_code, string eventName, int value = 0)
        {
            if (TrackerInit())
            {
                if (InEditor())
                {
                    if (value.Equals(0))
                    {
                        ConsoleProDebug.LogToFilter(string.Concat(new object[] { "Log Map Event: ", string.Format("{0}_{1}_{2}", "game", map_code, eventName) }), "GoogleAnalytics");
                    }
                    else
                    {
                        ConsoleProDebug.LogToFilter("Log Map Event: " + string.Format("{0}_{1}_{2}_value_{3}", new object[] { "game", map_code, eventName, value.ToString() }), "GoogleAnalytics");
                    }
                }
                else
                {
                    tracker.LogEvent("game", map_code, eventName, value);
                }
            }
        }

        /// <summary>
        /// Same as LogMapEvent but with a minigame code, except that the editor text always carries
        /// the value suffix.
        /// </summary>
        public static void LogMinigameEvent(string minigame_code, string eventName, int value)
        {
            if (TrackerInit())
            {
                if (InEditor())
                {
                    ConsoleProDebug.LogToFilter(string.Concat(new object[] { "Log Minigame Event: ", string.Format("{0}_{1}_{2}_value_{3}", new object[] { "game", minigame_code, eventName, value.ToString() }) }), "GoogleAnalytics");
                }
                else
                {
                    tracker.LogEvent("game", minigame_code, eventName, value);
                }
            }
        }

        public static void LogPaintshopEvent(string eventName, string elementName = "")
        {
            if (TrackerInit())
            {
                // Example: eventName select with elementName brush gives the label select_brush; a
                // null or empty elementName leaves just select.
                string str = string.IsNullOrEmpty(elementName) ? string.Empty : ("_" + elementName);
                if (InEditor())
                {
                    ConsoleProDebug.LogToFilter(string.Concat(new object[] { "Log Paintshop Event: ", string.Format("{0}_{1}_{2}", "game", "minigame_paintshop", eventName + str) }), "GoogleAnalytics");
                }
                else
                {
                    tracker.LogEvent("game", "minigame_paintshop", eventName + str, 0);
                }
            }
        }

        /// <summary>
        /// The label is start_primary_ followed by the animation code, sent with value 0.
        /// </summary>
        public static void LogPrimaryAnimation(string map_code, string animation_code)
        {
            if (TrackerInit())
            {
                if (InEditor())
                {
                    ConsoleProDebug.LogToFilter(string.Concat(new object[] { "Log Map Event: ", string.Format("{0}_{1}_{2}", "game", map_code, "start_primary_" + animation_code) }), "GoogleAnalytics");
                }
                else
                {
                    tracker.LogEvent("game", map_code, "start_primary_" + animation_code, 0);
                }
            }
        }

        /// <summary>
        /// Outside the editor, useScreenName sends two events. The first is labelled return_all;
        /// the second, sent only when the current screen is not NULL, is labelled return_ plus the
        /// screen's enum name. Example: isPanel true, action like and screen map_screen give
        /// panels/like/return_all and panels/like/return_map_screen. Without useScreenName, one
        /// event labelled return is sent.
        /// </summary>
        public void LogReturnEvent(string actionName, bool isPanel, bool useScreenName)
        {
            if (!InEditor())
            {
                if (useScreenName)
                {
                    tracker.LogEvent(isPanel ? "panels" : "game", actionName, "return_all", 0);
                    if (Singleton<GAManager>.Instance.CurrentScreenForLogs != ScreenType.NULL)
                    {
                        tracker.LogEvent(isPanel ? "panels" : "game", actionName, "return_" + Singleton<GAManager>.Instance.CurrentScreenForLogs.ToString(), 0);
                    }
                }
                else
                {
                    tracker.LogEvent(isPanel ? "panels" : "game", actionName, "return", 0);
                }
            }
            else
            {
                string str = isPanel ? "panels" : "game";
                // The editor line shows only a single combined label, and it includes the screen
                // name even when that name is NULL.
                string str2 = useScreenName ? ("_" + Singleton<GAManager>.Instance.CurrentScreenForLogs.ToString()) : string.Empty;
                object[] args = new object[] { str, actionName, "return" + str2 };
                ConsoleProDebug.LogToFilter("Log Return Event: " + string.Format("{0}_{1}_{2}", args), "GoogleAnalytics");
            }
        }

        /// <summary>
        /// Matches by substring and returns the first hit in this order; for example, a name
        /// containing Underwater_Winter_Map gives map_winter. An unmatched name logs an error and
        /// yields an empty string, which then becomes the action name of any event built from it.
        /// </summary>
        public static string SceneActionNameFromSceneName(string sceneName)
        {
            if (sceneName.Contains("Underwater_Summer_Map"))
            {
                return "map_summer";
            }
            if (sceneName.Contains("Underwater_Winter_Map"))
            {
                return "map_winter";
            }
            if (sceneName.Contains("Underwater_Night_Map"))
            {
                return "map_night";
            }
            if (sceneName.Contains("Underwater_Alien_Map"))
            {
                return "map_alien";
            }
            if (sceneName.Contains("Underwater_Minigame_Colors"))
            {
                return "minigame_bubbles";
            }
            if (sceneName.Contains("Underwater_Minigame_Connections"))
            {
                return "minigame_connections";
            }
            if (sceneName.Contains("Underwater_Minigame_Cooking"))
            {
                return "minigame_cooking";
            }
            if (sceneName.Contains("Underwater_Minigame_Sandcastles"))
            {
                return "minigame_sandcastle";
            }
            if (sceneName.Contains("Underwater_Paintshop"))
            {
                return "minigame_paintshop";
            }
            if (sceneName.Contains("JALRITO_Underwater_Main_Menu"))
            {
                return "titlescreen";
            }
            Debug.LogError("scene name match not found");
            return string.Empty;
        }

        /// <summary>
        /// Mirror of LogReturnEvent with start labels: start_all plus start_ and the screen name
        /// when useScreenName is set, otherwise a single start.
        /// </summary>
        public void LogStartEvent(string actionName, bool isPanel, bool useScreenName)
        {
            if (!InEditor())
            {
                if (useScreenName)
                {
                    tracker.LogEvent(isPanel ? "panels" : "game", actionName, "start_all", 0);
                    if (Singleton<GAManager>.Instance.CurrentScreenForLogs != ScreenType.NULL)
                    {
                        tracker.LogEvent(isPanel ? "panels" : "game", actionName, "start_" + Singleton<GAManager>.Instance.CurrentScreenForLogs.ToString(), 0);
                    }
                }
                else
                {
                    tracker.LogEvent(isPanel ? "panels" : "game", actionName, "start", 0);
                }
            }
            else
            {
                string str = isPanel ? "panels" : "game";
                string str2 = useScreenName ? ("_" + Singleton<GAManager>.Instance.CurrentScreenForLogs.ToString()) : string.Empty;
                object[] args = new object[] { str, actionName, "start" + str2 };
                ConsoleProDebug.LogToFilter("Log Start Event: " + string.Format("{0}_{1}_{2}", args), "GoogleAnalytics");
            }
        }

        /// <summary>
        /// Map and minigame screens take their name from the active scene through
        /// SceneActionNameFromSceneName, so the result tells which map or minigame is loaded. The
        /// other listed screens have fixed names, and any screen not listed falls back to its enum
        /// name.
        /// </summary>
        public static string ScreenTypeToScreenLogName(ScreenType screenType)
        {
            switch (screenType)
            {
                case ScreenType.map_screen:
                case ScreenType.minigame_screen:
                    return SceneActionNameFromSceneName(SceneManager.GetActiveScene().name.ToString());

                case ScreenType.paintshop_screen:
                    return "minigame_paintshop";

                case ScreenType.main_menu_screen:
                    return "titlescreen";

                case ScreenType.calculator_screen:
                    return "calculator";

                case ScreenType.for_parents_screen:
                    return "forparents";

                case ScreenType.get_full_version_screen:
                    return "iappanel";

                case ScreenType.like_screen:
                    return "like";

                case ScreenType.other_games_screen:
                    return "othergames";

                case ScreenType.splash_screen:
                    return "splashscreen";

                case ScreenType.loading_screen:
                    return "loadingscreen";
            }
            return screenType.ToString();
        }

        /// <summary>
        /// Returns GAManager's current screen time, or -1 when no GAManager exists.
        /// </summary>
        private static float GetCurrentScreenTime()
        {
            if (Singleton<GAManager>.Instance)
            {
                return Singleton<GAManager>.Instance.GetCurrentScreenTime();
            }
            return -1f;
        }

        /// <summary>
        /// Gate for the static log methods: returns false, with a console note, when either
        /// GAManager or its tracker is missing.
        /// </summary>
        private static bool TrackerInit()
        {
            if ((Singleton<GAManager>.Instance == null) || (GAManager.Tracker == null))
            {
                ConsoleProDebug.LogToFilter("Tracker or Instance not initialized, not logging info", "GoogleAnalytics");
                return false;
            }
            return true;
        }

        private static bool InEditor()
        {
            return Application.isEditor;
        }

        /// <summary>
        /// Runs as the callback of DeserializeFromJson, so UserSession holds whatever was loaded
        /// from disk. That session is reported only if it lasted more than 30 seconds, and from the
        /// editor only when logUserSession is set. StartSession then resets the counters whether or
        /// not anything was reported.
        /// </summary>
        private void LogPreviousSessionAndStartNewUserSession()
        {
            if (UserSession != null)
            {
                if ((!Application.isEditor || logUserSession) && (UserSession.SessionTimeTotal > 30f))
                {
                    UserSession.LogSession(tracker);
                }
            }
            else
            {
                UserSession = new UserSessionInfoUnderwater();
            }
            UserSession.StartSession();
        }

        public void OnCurrentScreenChanged(ScreenType currentScreen)
        {
        }

        /// <summary>
        /// The substring checks run in this order, so a name containing Map counts as a map screen
        /// before the Minigame, main menu and paintshop checks are tried. A name matching none of
        /// them leaves the current screen unchanged. A start event for the scene is sent in every
        /// case.
        /// </summary>
        public void OnSceneLoadedSetCurrentScenePlusLogs(string sceneName)
        {
            if (sceneName.Contains("Map"))
            {
                GAManager.SetCurrentScreen(ScreenType.map_screen);
            }
            else if (sceneName.Contains("Minigame"))
            {
                GAManager.SetCurrentScreen(ScreenType.minigame_screen);
            }
            else if (sceneName.Contains("JALRITO_Underwater_Main_Menu"))
            {
                GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
            }
            else if (sceneName.Contains("Underwater_Paintshop"))
            {
                GAManager.SetCurrentScreen(ScreenType.paintshop_screen);
            }
            GAManager.LogStartEvent(SceneActionNameFromSceneName(sceneName), false, false);
        }

        protected override void OnAwake()
        {
            // Registers this logger with GAManager. If the tracker is already initialized it is
            // handled right away; otherwise this component subscribes to GAManager's
            // OnTrackerInitialized callback to run later.
            GAManager.AddListener(this);
            if ((Singleton<GAManager>.Instance != null) && Singleton<GAManager>.Instance.trackerInitialized)
            {
                this.OnTrackerInitialized();
            }
            else
            {
                GAManager.OnTrackerInitialized = (UnityAction) Delegate.Combine(GAManager.OnTrackerInitialized, new UnityAction(this.OnTrackerInitialized));
            }
        }

        private void OnDestroy()
        {
            GAManager.RemoveListener(this);
        }

        /// <summary>
        /// Loads the stored session asynchronously. The previous session is reported and a new one
        /// started only after loading finishes, whether or not it succeeded.
        /// </summary>
        private void OnTrackerInitialized()
        {
            if (this.useUserSession)
            {
                if (UserSession == null)
                {
                    UserSession = new UserSessionInfoUnderwater();
                }
                UserSession.DeserializeFromJson(new UnityAction(this.LogPreviousSessionAndStartNewUserSession));
            }
        }

        /// <summary>
        /// Advances the session timers once per frame while useUserSession is set.
        /// </summary>
        private void Update()
        {
            if (this.useUserSession)
            {
                UserSession.UpdateSession();
            }
        }

        /// <summary>
        /// Static access to the singleton instance's session. The getter returns null and the
        /// setter does nothing when no instance exists.
        /// </summary>
        public static UserSessionInfoUnderwater UserSession
        {
            get
            {
                if (Singleton<GAManagerUnderwater>.Instance != null)
                {
                    return Singleton<GAManagerUnderwater>.Instance.m_userSession;
                }
                return null;
            }
            set
            {
                if (Singleton<GAManagerUnderwater>.Instance != null)
                {
                    Singleton<GAManagerUnderwater>.Instance.m_userSession = value;
                }
            }
        }

        /// <summary>
        /// Shorthand for the tracker held by GAManager; it can be null before initialization, which
        /// is why TrackerInit checks it.
        /// </summary>
        private static CustomGoogleAnalyticsV4 tracker
        {
            get
            {
                return GAManager.Tracker;
            }
        }
    }
}
