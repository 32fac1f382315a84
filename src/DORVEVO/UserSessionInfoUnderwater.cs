/*
 * Tracks how many seconds of a session were spent on each kind of screen, saves the counters to
 * disk and reports them as analytics events. UpdateSession adds each frame's delta time to a total
 * and to the bucket for GAManager's current screen. About every 30 seconds it writes the public
 * counters as JSON to session.data in the persistent data path. At the next start,
 * DeserializeFromJson reads that file back into this same instance so LogSession can report the
 * previous session, and StartSession then zeros the counters. Loading runs as a coroutine on the
 * GAManagerUnderwater singleton because this class is not a MonoBehaviour.
 */
namespace DORVEVO
{
    using ELLEDEX;
    using ELLEDEX.Functions;
    using System;
    using System.Collections;
    using System.IO;
    using UnityEngine;
    using UnityEngine.Events;

    [Serializable]
    public class UserSessionInfoUnderwater
    {
        public bool testLogSession;
        /// <summary>
        /// False until StartSession finishes; UpdateSession does nothing while it is false.
        /// </summary>
        private bool init;
        public float SessionTimeTotal;
        public float SessionTimeInMenus;
        public float SessionTimeInForParents;
        public float SessionTimeInOtherGames;
        public float SessionTimeInMap;
        public float SessionTimeInPaintshop;
        public float SessionTimeInMinigame;
        public float SessionTimeInSplashScreen;
        /// <summary>
        /// Seconds since the last save; reset only when a save happens.
        /// </summary>
        private float serializationCounter;
        /// <summary>
        /// Save interval in seconds, the same value as the literal 30 checked in UpdateSession.
        /// </summary>
        public const float SECONDS_TO_SERIALIZE = 30f;
        public const string kNumber = "number";
        public const string kRatio = "ratio";
        public const string kSeconds = "seconds";
        /// <summary>
        /// Cached by StartSession; UpdateSession reads the current screen from it.
        /// </summary>
        private GAManager GAManager;

        /// <summary>
        /// The callback runs after loading whether or not the file was found and parsed. Loaded
        /// values are copied into this instance rather than replacing it, so anything already
        /// holding this object sees them.
        /// </summary>
        public void DeserializeFromJson(UnityAction onDeserialized)
        {
            string url = Constants.LocalUrls.PersistentDataPath + "session.data";
            Singleton<GAManagerUnderwater>.Instance.StartCoroutine(this.GetFromLocalJson(url, delegate (UserSessionInfoUnderwater info) {
                if (info != null)
                {
                    this.CopyFrom(info);
                }
                if (onDeserialized != null)
                {
                    onDeserialized();
                }
            }));
        }

        /// <summary>
        /// Copies the saved flags and every time counter; serializationCounter and the cached
        /// GAManager keep their current values.
        /// </summary>
        private void CopyFrom(UserSessionInfoUnderwater info)
        {
            this.testLogSession = info.testLogSession;
            this.init = info.init;
            this.SessionTimeTotal = info.SessionTimeTotal;
            this.SessionTimeInMenus = info.SessionTimeInMenus;
            this.SessionTimeInForParents = info.SessionTimeInForParents;
            this.SessionTimeInOtherGames = info.SessionTimeInOtherGames;
            this.SessionTimeInSplashScreen = info.SessionTimeInSplashScreen;
            this.SessionTimeInMap = info.SessionTimeInMap;
            this.SessionTimeInPaintshop = info.SessionTimeInPaintshop;
            this.SessionTimeInMinigame = info.SessionTimeInMinigame;
        }

        /// <summary>
        /// Reads the file through WWW and parses it with JsonUtility. A read error, a parse
        /// exception or a null result all pass null to the callback. The request is disposed
        /// afterwards.
        /// </summary>
        private IEnumerator GetFromLocalJson(string url, UnityAction<UserSessionInfoUnderwater> onDeserialized)
        {
            UnityEngine.WWW www = WWWUtility.GetFromLocalUrl(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    UserSessionInfoUnderwater info = JsonUtility.FromJson<UserSessionInfoUnderwater>(www.text.ToString());
                    if (info != null)
                    {
                        onDeserialized(info);
                    }
                    else
                    {
                        onDeserialized(null);
                    }
                }
                catch
                {
                    onDeserialized(null);
                }
            }
            else
            {
                Debug.Log(www.error);
                onDeserialized(null);
            }
            www.Dispose();
            www = null;
        }

        /// <summary>
        /// Share of total session time as a rounded percentage; 45 seconds out of 180 gives 25.
        /// </summary>
        private long GetRatio(float timeInSession)
        {
            return Convert.ToInt64((float) ((timeInSession / this.SessionTimeTotal) * 100f));
        }

        public bool IsInitialized
        {
            get
            {
                return this.init;
            }
        }

        /// <summary>
        /// True only when the GAManagerUnderwater singleton exists and its logUserSession flag is
        /// set.
        /// </summary>
        public static bool LogUserSessionToConsole()
        {
            return ((Singleton<GAManagerUnderwater>.Instance != null) && Singleton<GAManagerUnderwater>.Instance.logUserSession);
        }

        /// <summary>
        /// Sends the total first, then each screen bucket together with its share of the total; a
        /// null tracker sends nothing.
        /// </summary>
        public void LogSession(MonoBehaviour tracker)
        {
            if (tracker != null)
            {
                CustomGoogleAnalyticsV4 currentTracker = tracker as CustomGoogleAnalyticsV4;
                this.LogSessionEvent(currentTracker, "time_total", false, this.SessionTimeTotal);
                this.LogSessionEvent(currentTracker, "time_menus", true, this.SessionTimeInMenus);
                this.LogSessionEvent(currentTracker, "time_for_parents", true, this.SessionTimeInForParents);
                this.LogSessionEvent(currentTracker, "time_other_games", true, this.SessionTimeInOtherGames);
                this.LogSessionEvent(currentTracker, "time_splash_screen", true, this.SessionTimeInSplashScreen);
                this.LogSessionEvent(currentTracker, "time_maps", true, this.SessionTimeInMap);
                this.LogSessionEvent(currentTracker, "time_paintshop", true, this.SessionTimeInPaintshop);
                this.LogSessionEvent(currentTracker, "time_minigames", true, this.SessionTimeInMinigame);
            }
        }

        public void LogSessionEvent(MonoBehaviour tracker, string eventAction, bool logRatioFromTotal, float data)
        {
            CustomGoogleAnalyticsV4 analyticsTracker = tracker as CustomGoogleAnalyticsV4;
            // Convert.ToInt64 rounds the seconds to the nearest whole number, with halves going to
            // the even neighbour, so 12.6 becomes 13.
            long value = Convert.ToInt64(data);
            analyticsTracker.LogEvent("user_session", eventAction, "number", value);
            if (LogUserSessionToConsole())
            {
                ConsoleProDebug.LogToFilter(string.Concat(new object[] { "user_session_", eventAction, "_number_", Convert.ToInt64(data) }), "GoogleAnalytics");
            }
            // The ratio is skipped when the total is zero, which avoids dividing by zero;
            // otherwise 45 seconds out of 180 sends 25.
            if (logRatioFromTotal && (this.SessionTimeTotal > 0f))
            {
                long num2 = Convert.ToInt64((float) ((data / this.SessionTimeTotal) * 100f));
                analyticsTracker.LogEvent("user_session", eventAction, "ratiofrom_total_session_time", num2);
                if (LogUserSessionToConsole())
                {
                    ConsoleProDebug.LogToFilter("user_session_" + eventAction + "_ratio_from_total_time_" + num2.ToString(), "GoogleAnalytics");
                }
            }
        }

        public void SerializeToJson()
        {
            UnityEngine.Debug.Log("serializing to json");
            string path = Constants.LocalUrls.PersistentDataPath + "session.data";
            // JsonUtility writes the public instance fields, which are the flag and the time
            // counters, and leaves out private fields and constants. The file is overwritten each
            // time.
            string contents = JsonUtility.ToJson(this);
            File.WriteAllText(path, contents);
        }

        /// <summary>
        /// init is cleared while the counters are zeroed and set again at the end, and the current
        /// GAManager is cached for UpdateSession; serializationCounter is not reset.
        /// </summary>
        public void StartSession()
        {
            this.init = false;
            if (LogUserSessionToConsole())
            {
                ConsoleProDebug.LogToFilter("Init time information for session", "GoogleAnalytics");
            }
            this.SessionTimeTotal = 0f;
            this.SessionTimeInForParents = 0f;
            this.SessionTimeInOtherGames = 0f;
            this.SessionTimeInMap = 0f;
            this.SessionTimeInPaintshop = 0f;
            this.SessionTimeInMinigame = 0f;
            this.SessionTimeInSplashScreen = 0f;
            this.SessionTimeInMenus = 0f;
            this.GAManager = Singleton<GAManager>.Instance;
            this.init = true;
        }

        public void UpdateSession()
        {
            // Nothing is counted before StartSession or while no GAManager is cached.
            if (this.init && !(this.GAManager == null))
            {
                this.serializationCounter += Time.deltaTime;
                // The counter resets to 0 rather than dropping by 30, so any overshoot is
                // discarded. The save happens before this frame's time is added.
                if (this.serializationCounter > 30f)
                {
                    this.serializationCounter = 0f;
                    this.SerializeToJson();
                }
                // Every frame counts toward the total, but only the screens listed below have
                // their own bucket. Time on any other screen type adds to the total alone, so the
                // buckets can sum to less than the total.
                this.SessionTimeTotal += Time.deltaTime;
                switch (this.GAManager.CurrentScreen)
                {
                    case ScreenType.splash_screen:
                        this.SessionTimeInSplashScreen += Time.deltaTime;
                        break;

                    case ScreenType.main_menu_screen:
                        this.SessionTimeInMenus += Time.deltaTime;
                        break;

                    case ScreenType.map_screen:
                        this.SessionTimeInMap += Time.deltaTime;
                        break;

                    case ScreenType.other_games_screen:
                        this.SessionTimeInOtherGames += Time.deltaTime;
                        break;

                    case ScreenType.for_parents_screen:
                        this.SessionTimeInForParents += Time.deltaTime;
                        break;

                    case ScreenType.paintshop_screen:
                        this.SessionTimeInPaintshop += Time.deltaTime;
                        break;

                    case ScreenType.minigame_screen:
                        this.SessionTimeInMinigame += Time.deltaTime;
                        break;
                }
            }
        }
    }
}
