/*
 * Each Start stores a name and the Time.time when it began in paired static fields, writes a line,
 * and for levels and minigames also calls GAManager.LogStartEvent. Each End goes through
 * EndRunning, which writes only while a name is stored and then clears it, so ending twice writes
 * once. The screen name and event start time are never cleared; they are only replaced by the next
 * call.
 */
using ELLEDEX;
using UnityEngine;

namespace CR.Managers
{
    /// <summary>
    /// Roadworks analytics: remembers the running level, mode and minigame and when they (and the road
    /// event) started, and writes one line per event to the "GoogleAnalytics" log filter; starts and
    /// returns are handed on to GAManager. Nothing is sent over the network.
    /// </summary>
    public static class GaManagerRoadworks
    {
        const string kLogFilter = "GoogleAnalytics";

        /// <summary>
        /// A null level, mode or minigame name means nothing of that kind runs. s_screen is only
        /// appended to selected-object lines, and is empty text there before the first
        /// SetCurrentScreen.
        /// </summary>
        static string s_level, s_mode, s_minigame, s_screen;
        /// <summary>
        /// Seconds of Time.time, each read only to work out the duration of its matching name.
        /// </summary>
        static float s_levelStart, s_modeStart, s_minigameStart, s_eventStart;

        public static void StartRoadLevel(string levelName)
        {
            s_level = levelName;
            s_levelStart = Time.time;
            Log("Start Road Level: " + levelName);
            GAManager.LogStartEvent(levelName, false, false);
        }

        public static void StartRoadMode(bool isCity)
        {
            s_mode = isCity ? "city" : "road";
            s_modeStart = Time.time;
            Log("Start Road Mode: " + s_mode);
        }

        public static void EndRoadLevel(LogEventCallback reason, bool logDuration)
        {
            EndRunning("Road Level", ref s_level, s_levelStart, reason, logDuration);
        }

        public static void EndRoadMode(LogEventCallback reason, bool logDuration)
        {
            EndRunning("Road Mode", ref s_mode, s_modeStart, reason, logDuration);
        }

        /// <summary>
        /// logDuration is not read here; only the End methods use it.
        /// </summary>
        public static void StartMinigameLevel(string minigameName, bool logDuration)
        {
            s_minigame = minigameName;
            s_minigameStart = Time.time;
            Log("Start Minigame: " + minigameName);
            GAManager.LogStartEvent(minigameName, false, false);
        }

        public static void EndMinigameLevel(LogEventCallback reason, bool logDuration)
        {
            EndRunning("Minigame", ref s_minigame, s_minigameStart, reason, logDuration);
        }

        public static void StartEventInRoad(string eventName)
        {
            // Only one road event start is kept: a second start before an end replaces it.
            s_eventStart = Time.time;
            Log("Start Road Event: " + eventName);
        }

        public static void EndEventInRoad(string eventName)
        {
            // The duration is cut down to whole seconds, so 12.9 s is written as 12 s; eventName
            // does not need to match the started one.
            Log("End Road Event: " + eventName + " after " + (int)(Time.time - s_eventStart) + " s");
        }

        public static void SetCurrentScreen(string screenName, ScreenTypeRoadworks screenType)
        {
            s_screen = screenName;
            Log("Current Screen: " + screenName + " (" + screenType + ")");
        }

        public static void LogSelectedObject(string category, string objectName)
        {
            Log("Selected Object: " + category + "_" + objectName + " on " + s_screen);
        }

        public static void LogGoogleAnalytics(string eventName, string label = "", int value = 0)
        {
            Log("Log Event: " + eventName + "_" + label + "_value_" + value);
        }

        /// <summary>
        /// Ends what runs under that name (nothing is written when nothing runs); a return is handed on.
        /// </summary>
        static void EndRunning(string kind, ref string running, float startTime, LogEventCallback reason, bool logDuration)
        {
            if (running == null)
                return;

            // With logDuration, a minigame started at 3.2 s and ended at 10.0 s writes "End
            // Minigame: name Finished after 6 s".
            Log("End " + kind + ": " + running + " " + reason + (logDuration ? " after " + (int)(Time.time - startTime) + " s" : string.Empty));
            if (reason == LogEventCallback.Return)
                GAManager.LogReturnEvent(running, false, false);
            // Clearing through ref resets the caller's field itself, which is how a repeated End
            // is skipped.
            running = null;
        }

        static void Log(string text)
        {
            ConsoleProDebug.LogToFilter(text, kLogFilter);
        }
    }
}
