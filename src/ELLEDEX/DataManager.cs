/*
 * Holds app-wide state as a singleton: device system info and its language, user data, an online
 * flag and a shared seeded random generator. On awake it caps the frame rate at 60, seeds the
 * generator and loads user data. If the survey is unanswered, it hooks the next scene load to
 * spawn the survey canvas once. ReloadSystemInfo refreshes device info and fires
 * OnSystemInfoLoadedCallback, and until it has run, Language reports the default. The static
 * helpers fall back to defaults or Unity's random when no instance exists.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace ELLEDEX {
    public class DataManager : Singleton<DataManager> {

        public const string DefaultLanguage = "ENG";

        public System.Action OnSystemInfoLoadedCallback;
        /// <summary>
        /// Becomes true only after ReloadSystemInfo has read the device info; Language checks it
        /// before using systemInfo.
        /// </summary>
        bool localInfoInit = false;

        #region INSPECTOR
        [Header("System Info")]
        //device info
        public DeviceSystemInfo systemInfo;
        //to set if the user wants to override the true internet connection check in the unity editor
        public bool EditorOfflineMode = false;
        public string CurrentDate = null;
        #endregion

        [SerializeField, Header("User")]
        UserData userInfo = new UserData();
        public string welcomeSurveyResourcesPath = "Prefabs/Menus/StartQuestionsCanvas";

        [Header("Random")]
        public bool useCustomSeed = false;
        public int customSeed = 0;
        /// <summary>
        /// Replaced in OnAwake by RestartRandomSeed.
        /// </summary>
        System.Random globalRandom = new System.Random(0);

        /// <summary>
        /// Returns null when there is no instance, and the setter then does nothing.
        /// </summary>
        public static UserData UserInfo {
            get {
                if (Instance != null) {
                    return Instance.userInfo;
                } else {
                    return null;
                }
            }
            set {
                if (Instance != null) {
                    Instance.userInfo = value;
                }
            }
        }

        /// <summary>
        /// Returns DefaultLanguage both when there is no instance and before ReloadSystemInfo has
        /// completed.
        /// </summary>
        public static string Language {
            get {
                if (Instance && Instance.localInfoInit) {
                    return Instance.systemInfo.localLanguage;
                } else {
                    return DefaultLanguage;
                }
            }
        }
        static bool isOnline = false;
        public static bool IsOnline { get { return isOnline; } set { isOnline = value; } }

        public bool IsSystemInfoInitalized { get { return localInfoInit; } }

        protected override void OnAwake() {
            // Outside the editor the offline override is forced off, so the inspector flag only
            // affects editor runs.
            if (!Application.isEditor) {
                EditorOfflineMode = false;
            }

            //set framerate to 60 to let device to have more space on screen for other things
            //expecially on low deivves
            Application.targetFrameRate = 60;

            RestartRandomSeed(useCustomSeed, customSeed);

            // Runs before the Answered check below, which reads the same UserData object.
            UserInfo.AssignFromPlayerPrefs();

            if (!UserInfo.Answered) {
                // The handler unsubscribes itself after its first call, so the survey opens on the
                // next scene load only.
                ScenesManager.OnSceneLoaded += StartSurveyAfterSceneLoaded;
            }
        }

        public void ReloadSystemInfo() {
            // The flag is cleared first, so if GetLocalInfo throws, it stays false and Language
            // keeps returning the default.
            localInfoInit = false;
            systemInfo.GetLocalInfo();
            localInfoInit = true;
            if (localInfoInit && OnSystemInfoLoadedCallback != null) {
                OnSystemInfoLoadedCallback();
            }
        }
        public void StartUserSurvey() {
            GameObject surveyCanvas = Instantiate(Resources.Load(welcomeSurveyResourcesPath) as GameObject);
            surveyCanvas.GetComponent<RectTransform>().SetAsLastSibling();
        }
        void StartSurveyAfterSceneLoaded(string name) {
            StartUserSurvey();
            ScenesManager.OnSceneLoaded -= StartSurveyAfterSceneLoaded;
        }

        /// <summary>
        /// With an instance, the seeded generator is used, so sequences repeat for a given seed.
        /// Otherwise Unity's global random is used. In both cases the maximum is exclusive.
        /// </summary>
        public static int GetRandomRange(int minInclusive, int maxExclusive) {
            if (Instance == null) {
                return UnityEngine.Random.Range(minInclusive, maxExclusive);
            } else {
                return Instance.globalRandom.Next(minInclusive, maxExclusive);
            }
        }
        /// <summary>
        /// With an instance, the range is scaled to thousandths and drawn as an int. For example,
        /// 0.5 to 2.0 picks from 500 to 1999 and divides by 1000, giving 0.500 to 1.999 in steps of
        /// 0.001.
        /// </summary>
        public static float GetRandomRange(float minInclusive, float maxExclusive) {
            if (Instance == null) {
                return UnityEngine.Random.Range(minInclusive, maxExclusive);
            } else {
                var fuck = Instance.globalRandom.Next(Convert.ToInt32(minInclusive * 1000), Convert.ToInt32(maxExclusive * 1000));

                return (float)(Convert.ToDouble(fuck) / 1000);
            }
        }

        #region random
        /// <summary>
        /// If you don't use a custom random seed, the value is random - but you can as well get a repeatable random sequence by chosing your own seed.
        /// </summary>
        public void RestartRandomSeed(bool useCustomSeed = false, int seed = 0) {
            // A custom seed reseeds both the shared generator and Unity's global random, which
            // gives repeatable sequences.
            if (useCustomSeed) {
                globalRandom = new System.Random(seed);
                Debug.Log("new random: " + seed);
                UnityEngine.Random.InitState(seed);
                return;
            }

            // Otherwise the seed comes from the last five characters of the time since startup as
            // text. For example, "12.34567" gives "34567" and seed 34567.
            string ticks = Time.realtimeSinceStartup.ToString();
            ticks = ticks.Substring(ticks.Length - 5);

            // If those characters don't parse as an int (for example, "0.125" contains a dot), the
            // seed is taken from the last frame's duration in milliseconds instead.
            bool parsed = Int32.TryParse(ticks, out seed);

            if (parsed) {
                globalRandom = new System.Random(seed);
                UnityEngine.Random.InitState(seed);
            } else {
                seed = (int)(Time.deltaTime * 1000);
                globalRandom = new System.Random(seed);
                UnityEngine.Random.InitState(seed);
            }
        }

        #endregion

    }
}
