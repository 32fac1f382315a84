using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ELLEDEX
{
    public enum ScreenType
    {
        NULL,
        splash_screen,
        main_menu_screen,
        map_screen,
        minigame_screen,
        paintshop_screen,
        other_games_screen,
        for_parents_screen,
        calculator_screen,
        get_full_version_screen,
        like_screen,
        loading_screen
    }

    /// <summary>
    /// An app's own analytics, told of every screen change, scene change and start or return event.
    /// </summary>
    public interface IGoogleAnalyticsLogger
    {
        void BeforeSceneLoadedLogs(string sceneName);
        void LogCurrentScreen();
        void LogStartEvent(string actionName, bool isPanel, bool useScreenName);
        void LogReturnEvent(string actionName, bool isPanel, bool useScreenName);
        void OnCurrentScreenChanged(ScreenType currentScreen);
        void OnSceneLoadedSetCurrentScenePlusLogs(string sceneName);
    }

    /// <summary>
    /// Keeps the current screen and when it was entered, hands events to the apps' loggers and prints
    /// them to the "GoogleAnalytics" log filter. Nothing is sent over the network.
    /// </summary>
    public class GAManager : Singleton<GAManager>
    {
        const string kLogFilter = "GoogleAnalytics";

        /// <summary>
        /// Static, so listeners outlive any one instance. AddListener ignores duplicates.
        /// </summary>
        static readonly List<IGoogleAnalyticsLogger> listeners = new List<IGoogleAnalyticsLogger>();

        public static UnityAction OnTrackerInitialized;

        public bool trackerInitialized = false;

        private CustomGoogleAnalyticsV4 tracker;
        private ScreenType currentScreen = ScreenType.NULL;
        private ScreenType sceneScreen = ScreenType.NULL;
        private float currentScreenStartTime;

        public static CustomGoogleAnalyticsV4 Tracker
        {
            // Null until an instance exists.
            get { return Instance != null ? Instance.tracker : null; }
        }

        public ScreenType CurrentScreen
        {
            get { return currentScreen; }
        }

        /// <summary>
        /// The last game screen (not a panel): the screen events are reported from.
        /// </summary>
        public ScreenType CurrentScreenForLogs
        {
            get { return sceneScreen; }
        }

        protected override void OnAwake()
        {
            tracker = gameObject.AddComponent<CustomGoogleAnalyticsV4>();
            trackerInitialized = true;

            ScenesManager.OnBeforeSceneUnloaded += OnBeforeSceneUnloaded;
            ScenesManager.OnSceneLoaded += OnSceneLoaded;

            // The callback is cleared before it runs, so it fires once. Anything subscribed after
            // this Awake is not called from here.
            if (OnTrackerInitialized != null)
            {
                UnityAction initialized = OnTrackerInitialized;
                OnTrackerInitialized = null;
                initialized();
            }
        }

        private void OnDestroy()
        {
            ScenesManager.OnBeforeSceneUnloaded -= OnBeforeSceneUnloaded;
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        private void OnBeforeSceneUnloaded(string sceneName)
        {
            // Iterates a copy so a listener may add or remove listeners during the call.
            foreach (IGoogleAnalyticsLogger listener in listeners.ToArray())
            {
                listener.BeforeSceneLoadedLogs(sceneName);
            }
        }

        private void OnSceneLoaded(string sceneName)
        {
            foreach (IGoogleAnalyticsLogger listener in listeners.ToArray())
            {
                listener.OnSceneLoadedSetCurrentScenePlusLogs(sceneName);
            }
        }

        public static void AddListener(IGoogleAnalyticsLogger listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public static void RemoveListener(IGoogleAnalyticsLogger listener)
        {
            listeners.Remove(listener);
        }

        public float GetCurrentScreenTime()
        {
            return Time.time - currentScreenStartTime;
        }

        /// <summary>
        /// NULL and every type not listed count as "game".
        /// </summary>
        public static string GetIsGameOrPanelFromScreenType(ScreenType screenType)
        {
            switch (screenType)
            {
                case ScreenType.other_games_screen:
                case ScreenType.for_parents_screen:
                case ScreenType.calculator_screen:
                case ScreenType.get_full_version_screen:
                case ScreenType.like_screen:
                    return "panels";
            }
            return "game";
        }

        public static void SetCurrentScreen(ScreenType screenType)
        {
            // Without an instance the change is dropped and no listener is told.
            if (Instance == null)
            {
                return;
            }

            Instance.currentScreen = screenType;
            Instance.currentScreenStartTime = Time.time;
            // Panels change currentScreen but not sceneScreen, so closing a panel can return to
            // the last game screen. This depends on the exact "game" string returned above.
            if (GetIsGameOrPanelFromScreenType(screenType) == "game")
            {
                Instance.sceneScreen = screenType;
            }

            ConsoleProDebug.LogToFilter("Current screen: " + screenType, kLogFilter);
            foreach (IGoogleAnalyticsLogger listener in listeners.ToArray())
            {
                // Each listener gets the change before it is asked to log the screen.
                listener.OnCurrentScreenChanged(screenType);
                listener.LogCurrentScreen();
            }
        }

        /// <summary>
        /// Back to the screen of the scene, when a panel closes.
        /// </summary>
        public static void SetCurrentScreenSameAsSceneScreen()
        {
            if (Instance != null)
            {
                // If no game screen was set yet, this sets NULL.
                SetCurrentScreen(Instance.sceneScreen);
            }
        }

        /// <summary>
        /// The defaults mark a panel event using the screen name; roadworks passes false for both.
        /// </summary>
        public static void LogStartEvent(string actionName, bool isPanel = true, bool useScreenName = true)
        {
            ConsoleProDebug.LogToFilter("Start Event: " + actionName, kLogFilter);
            foreach (IGoogleAnalyticsLogger listener in listeners.ToArray())
            {
                listener.LogStartEvent(actionName, isPanel, useScreenName);
            }
        }

        public static void LogReturnEvent(string actionName, bool isPanel = true, bool useScreenName = true)
        {
            ConsoleProDebug.LogToFilter("Return Event: " + actionName, kLogFilter);
            foreach (IGoogleAnalyticsLogger listener in listeners.ToArray())
            {
                listener.LogReturnEvent(actionName, isPanel, useScreenName);
            }
        }

        public static void LogScreenTime(string screenName, bool isGame)
        {
            // Time since the last SetCurrentScreen, truncated to whole seconds, so it must be
            // called before switching screens. It is 0 with no instance.
            long seconds = Instance != null ? (long)Instance.GetCurrentScreenTime() : 0;
            LogEvent(isGame ? "game" : "panels", screenName, "screen_time", seconds);
        }

        public static void LogIAPEvent(string eventName)
        {
            LogEvent("panels", "iappanel", eventName, 0);
        }

        public static void LogForParentsClick(string clickType)
        {
            LogEvent("panels", "forparents", "click_" + clickType, 0);
        }

        public static void LogCalculatorEvent(string eventName)
        {
            LogEvent("panels", "calculator", eventName, 0);
        }

        public static void LogLikeEvent(string eventName)
        {
            LogEvent("panels", "like", eventName, 0);
        }

        public static void LogOtherGamesRedirection(string gameId)
        {
            LogEvent("panels", "othergames", "redirection_" + gameId, 0);
        }

        public static void LogException(string exception)
        {
            ConsoleProDebug.LogToFilter("Exception: " + exception, kLogFilter);
            if (Tracker != null)
            {
                Tracker.LogException(exception, false);
            }
        }

        private static void LogEvent(string category, string action, string label, long value)
        {
            // Always written to the log filter, even when there is no tracker.
            ConsoleProDebug.LogToFilter("Log Event: " + string.Format("{0}_{1}_{2}_value_{3}", category, action, label, value), kLogFilter);
            if (Tracker != null)
            {
                Tracker.LogEvent(category, action, label, value);
            }
        }
    }
}
