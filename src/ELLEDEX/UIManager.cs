/*
 * Singleton UI hub that fades canvas-group panels in and out, can slide them in from an edge, and
 * hands out the popup, parental-calculator, for-parents and full-version tools. OnAwake counts
 * sessions in PlayerPrefs and, unless the store review page was opened before, schedules the
 * rate-us popup when the stored count is 2 or 5. Static helpers open legal pages, a localized
 * video link, a feedback email and store pages, optionally after an online check and, for store
 * and feedback routes, after the parental calculator accepts an answer. ShowPanel, its slide
 * overload and HidePanel share one rule: a group whose alpha is mid-fade is left untouched.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DG.Tweening;
using Polyglot;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

#endregion

namespace ELLEDEX
{
    public class UIManager : Singleton<UIManager>
    {
        #region CONSTANTS

        private const string kEmail = "support@studio.example";
        private const string kSubjectEmail = "FEEDBACK: Carl Roadworks";

        //PRIVACIRY POLICY AND TERMS OF USE LINKS
        private const string kPrivacyPolicy = "https://studio.example/privacy.html";
        private const string kTermsOfUse = "https://studio.example/termsofservice.html";

        /// <summary>
        /// Localization key, not a URL: OpenYoutubeIfConnected opens whatever the current
        /// language's entry for this key holds, so each language can point at its own page.
        /// </summary>
        private const string kYoutubeLocalizedLink = "LINK-YOUTUBE";
        #endregion

        #region EXPOSED PROPERTIES

        /// <summary>
        /// Duration in seconds of the DOFade calls in ShowPanel and HidePanel; the slide in the
        /// CanvasTween overload uses its own fixed 0.5 s.
        /// </summary>
        [Header("Parameters")] public float fadingTime;
        [Header("Popup Tools")] public PopupPanel PopupPanel;
        [Header("Parents Verification Tools")] public CalculatorVerificationV2 ParentsVerificator;
        [Header("For Parents Tools")] [SerializeField] private ForParentsMultimenu forParentsCanvasTools;
        [Header("Get Full Version Tools")] [SerializeField] private CanvasTools getFullVersionCanvas;
        #endregion
                

        /// <summary>
        /// Logs and returns null when there is no instance or no PopupPanel; otherwise creates the
        /// PopupPanelTools on first access and keeps returning that same object stored on the
        /// panel.
        /// </summary>
        public static PopupPanelTools PopupTools
        {
            get
            {
                if (Instance == null || Instance.PopupPanel == null)
                {
                    Debug.Log("NO UIMANAGER!");
                    return null;
                }

                if (Instance.PopupPanel.popupPanelTools==null)
                {
                    Instance.PopupPanel.popupPanelTools=new PopupPanelTools();
                }
                          
                return Instance.PopupPanel.popupPanelTools;
            }
        }
                

        /// <summary>
        /// Same lazy pattern as PopupTools, storing the VerificationPanelTools on the
        /// CalculatorVerificationV2. The store and feedback helpers call OpenCalculator on the
        /// result directly, so they need a verificator in the scene.
        /// </summary>
        public static VerificationPanelTools ParentsVerificationTools
        {
            get
            {
                if (Instance == null || Instance.ParentsVerificator == null)
                {
                    Debug.Log("NO UIMANAGER!");
                    return null;
                }

                if (Instance.ParentsVerificator.parentsVerificationTools == null)
                {
                    Instance.ParentsVerificator.parentsVerificationTools = new VerificationPanelTools();
                }

                return Instance.ParentsVerificator.parentsVerificationTools;
            }
        }
                

        /// <summary>
        /// Only the instance is checked here, so this returns null when no for-parents menu was
        /// assigned or found by OnAwake.
        /// </summary>
        public static ForParentsMultimenu ForParentsTools
        {
            get
            {
                if (Instance == null)
                {
                    Debug.Log("NO UIMANAGER!");
                    return null;
                }

                return Instance.forParentsCanvasTools;
            }
        }
                

        public static CanvasTools GetFullVersionTools
        {
            get
            {
                if (Instance == null || Instance.getFullVersionCanvas == null)
                {
                    Debug.Log("NO UIMANAGER!");
                    return null;
                }

                return Instance.getFullVersionCanvas;
            }
        }

        #region FIELDS

        /// <summary>
        /// Static copies of the PlayerPrefs values read in OnAwake, shared by every instance of the
        /// class.
        /// </summary>
        private static bool clickedOnRateUs;
        private static int m_numberOfSessionForPopups = 0;
        
        /// <summary>
        /// PlayerPrefs keys: the session counter, a flag set to 1 by SetAlreadyRated, and the
        /// number of RateAppIOSNative calls that got past its early return.
        /// </summary>
        private const string kNumberOfsessions = "number_of_sessions";
        private const string kClickedOnRateUs = "clicked_on_rate_us";
        private const string kRateUsIOSShown = "rate_us_native_ios";
        
        [HideInInspector] public List<CanvasGroup> uiPanels = new List<CanvasGroup>();

        [Header("Read Only")] public bool allowSceneColliders = true;
        
        #endregion
                
        /// <summary>
        /// Cleared in Start and again on every scene load reported by ScenesManager.
        /// </summary>
        public bool InMenu { get; set; }
                

        protected override void OnAwake()
        {
            // The counter is read before it is incremented, so the value tested counts earlier
            // sessions: stored 2 means the popup appears on the third OnAwake with these prefs,
            // stored 5 on the sixth.
            m_numberOfSessionForPopups = PlayerPrefs.GetInt(kNumberOfsessions, 0);
            clickedOnRateUs = PlayerPrefs.GetInt(kClickedOnRateUs, 0) > 0;
            if (!clickedOnRateUs)
            {
                if (m_numberOfSessionForPopups.Equals(2) || m_numberOfSessionForPopups.Equals(5))
                {
                    // The coroutine runs on this object, so it is stopped if the manager is
                    // destroyed or its GameObject deactivated during the 4.5 s wait.
                    StartCoroutine(OpenLikeUsPanelOrReviewDependingOnOSAfterTime(4.5f));
                }
            }

            // Incremented and saved on every awake, whether or not the popup was scheduled.
            m_numberOfSessionForPopups++;
            PlayerPrefs.SetInt(kNumberOfsessions, m_numberOfSessionForPopups);

            // Inspector references take priority; only missing ones are searched for with
            // FindObjectOfType, which gives null when the scene has none. getFullVersionCanvas has
            // no such fallback.
            if (!ParentsVerificator)
            {
                ParentsVerificator = FindObjectOfType<CalculatorVerificationV2>();
            }

            if (!PopupPanel)
            {
                PopupPanel = FindObjectOfType<PopupPanel>();
            }

            if (!forParentsCanvasTools)
            {
                forParentsCanvasTools = FindObjectOfType<ForParentsMultimenu>();
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a Time.timeScale of 0 postpones the popup.
        /// </summary>
        private IEnumerator OpenLikeUsPanelOrReviewDependingOnOSAfterTime(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            PopupTools.OpenRateUsPanel();
        }

        /// <summary>
        /// Uses the references OnAwake resolved, subscribes the scene-load handler that OnDestroy
        /// removes, and gives the four popup canvases sorting order 10 while hiding them.
        /// </summary>
        private void Start()
        {
            if (PopupTools != null)
            {
                PopupPanel.popupPanelTools = new PopupPanelTools();
            }

            PopupPanel.popupPanelTools.Init();

            InMenu = false;

            ScenesManager.OnSceneLoaded += OnSceneLoaded;
            allowSceneColliders = true;

            SetSortingOrderAndDesactivate(PopupPanel.gameObject);
            SetSortingOrderAndDesactivate(ParentsVerificator.gameObject);
            // ForParentsMultimenu goes through the CanvasTools overload, which skips it when it is
            // unassigned.
            SetSortingOrderAndDesactivate(forParentsCanvasTools);
            SetSortingOrderAndDesactivate(getFullVersionCanvas);
        }

        private void OnDestroy()
        {
            // Removes the handler from the static event so scene loads no longer call into a
            // destroyed manager.
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(string sceneName)
        {
            InMenu = false;
        }

        /// <summary>
        /// The group most recently passed to ShowPanel, until its next-frame activation. Each call
        /// activates its own group.
        /// </summary>
        private CanvasGroup m_group;

        /// <summary>
        /// Fades a group from 0 to 1 over fadingTime, then calls onComplete. Alpha strictly between
        /// 0.05 and 0.95 counts as mid-fade and the call is ignored, so repeated taps cannot
        /// restart a running fade. The group is briefly activated to move it to the end of its
        /// siblings, deactivated, and reactivated one frame later by SetActiveAfterOneFrame while
        /// the fade has already started.
        /// </summary>
        public void ShowPanel(CanvasGroup group, UnityAction onComplete = null)
        {
            if (group == null)
            {
                return;
            }
            if (group.alpha > 0.05 && group.alpha < 0.95)
            {
                Debug.Log($"returning because of fading. current alpha when touched is {group.alpha.ToString()}");
                return;
            }

            m_group = group;
            // Forcing alpha to 0 makes a fully shown group (alpha 1) replay the fade instead of
            // being skipped as already visible.
            group.alpha = 0;
            group.gameObject.SetActive(true);
            // As the last sibling the group is drawn above the other children of its parent.
            group.transform.SetAsLastSibling();
            group.gameObject.SetActive(false);
            StartCoroutine(SetActiveAfterOneFrame(group));
            
            group.DOFade(1f, fadingTime).OnComplete(() => 
            {
                if(onComplete!=null)
                {
                    onComplete();
                }
                
            });

            PlayOpenPanelSound();
        }
        
        /// <summary>
        /// The bool check on group is false once the object is destroyed during the frame, so
        /// nothing is activated then. m_group is cleared only if no later ShowPanel call replaced
        /// it.
        /// </summary>
        private IEnumerator SetActiveAfterOneFrame(CanvasGroup group)
        {
            yield return null;
            if (group && !group.gameObject.activeInHierarchy)
            {
                group.gameObject.SetActive(true);
            }

            if (m_group == group)
            {
                m_group = null;
            }
        }


        /// <summary>
        /// Starting side for the slide in the CanvasTween overload; fromRandom picks one of four
        /// offsets per call and none adds no movement.
        /// </summary>
        public enum CanvasTween
        {
            none,
            fromRight,
            fromLeft,
            fromTop,
            fromBottom,
            fromRandom
        }

        /// <summary>
        /// Sets the parentCanvasTween of the group's CanvasTools off-screen, then appends a 0.5 s
        /// OutBack slide back to 0 to onComplete, so the slide runs only once the basic ShowPanel
        /// fade finishes. Without a CanvasTools or parentCanvasTween it falls through to the basic
        /// overload.
        /// </summary>
        public void ShowPanel(CanvasGroup group, UnityAction onComplete, CanvasTween tween)
        {
            if (group == null)
            {
                return;
            }
            if (group.alpha > 0.05 && group.alpha < 0.95)
            {
                Debug.Log($"returning because of fading. current alpha when touched is {group.alpha.ToString()}");
                return;
            }

            group.gameObject.SetActive(true);

            CanvasTools parent = group.GetComponent<CanvasTools>();

            if (parent && parent.parentCanvasTween)
            {
                // Drawn on every call, even when tween is not fromRandom. Values 0, 1 and 2 select
                // the bottom, top and right offsets; any other value selects the left one.
                int random = DataManager.GetRandomRange(0, 4);

                switch (tween)
                {
                    case CanvasTween.fromBottom:
                        // Only the axis that will be tweened is moved; the other coordinate keeps
                        // its current value.
                        parent.parentCanvasTween.anchoredPosition =
                            new Vector2(parent.parentCanvasTween.anchoredPosition.x, -3000);
                        break;
                    case CanvasTween.fromTop:
                        parent.parentCanvasTween.anchoredPosition =
                            new Vector2(parent.parentCanvasTween.anchoredPosition.x, 3000);
                        break;
                    // fromRight starts at x = -4000 and fromLeft at x = 4000; both slide toward x
                    // = 0.
                    case CanvasTween.fromRight:
                        parent.parentCanvasTween.anchoredPosition =
                            new Vector2(-4000, parent.parentCanvasTween.anchoredPosition.y);
                        break;
                    case CanvasTween.fromLeft:
                        parent.parentCanvasTween.anchoredPosition =
                            new Vector2(4000, parent.parentCanvasTween.anchoredPosition.y);
                        break;
                    case CanvasTween.fromRandom:

                        // 0 and 1 set a vertical offset and are tweened on Y in tmp; 2 and the
                        // rest set a horizontal offset and are tweened on X.
                        if (random == 0)
                        {
                            parent.parentCanvasTween.anchoredPosition =
                                new Vector2(parent.parentCanvasTween.anchoredPosition.x, -3000);
                        }
                        else if (random == 1)
                        {
                            parent.parentCanvasTween.anchoredPosition =
                                new Vector2(parent.parentCanvasTween.anchoredPosition.x, 3000);
                        }
                        else if (random == 2)
                        {
                            parent.parentCanvasTween.anchoredPosition =
                                new Vector2(-4000, parent.parentCanvasTween.anchoredPosition.y);
                        }
                        else
                        {
                            parent.parentCanvasTween.anchoredPosition =
                                new Vector2(4000, parent.parentCanvasTween.anchoredPosition.y);
                        }

                        break;
                }

                // Captures tween, random and parent, so the axis tweened always matches the offset
                // chosen above.
                UnityAction tmp = () =>
                {
                    switch (tween)
                    {
                        case CanvasTween.fromBottom:
                        case CanvasTween.fromTop:
                            parent.parentCanvasTween.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutBack);
                            break;
                        case CanvasTween.fromLeft:
                        case CanvasTween.fromRight:
                            parent.parentCanvasTween.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
                            break;
                        case CanvasTween.fromRandom:

                            if (random == 0 || random == 1)
                            {
                                parent.parentCanvasTween.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutBack);
                            }
                            else
                            {
                                parent.parentCanvasTween.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
                            }

                            break;
                    }

                };
                // Combining delegates runs the caller's callback first and then the slide, both
                // when the fade completes.
                if (onComplete == null)
                {
                    onComplete = tmp;
                }
                else
                {
                    onComplete += tmp;
                }
            }

            ShowPanel(group, onComplete);
        }


        /// <summary>
        /// Fades to 0 over fadingTime and deactivates the group when the tween completes. The
        /// mid-fade guard matches ShowPanel; a group already at alpha 0.05 or lower still runs a
        /// fade and plays the close sound.
        /// </summary>
        public void HidePanel(CanvasGroup group)
        {
            if (group == null)
            {
                return;
            }
            
            if (group.alpha > 0.05 && group.alpha < 0.95)
            {
                Debug.Log($"returning because of fading. current alpha when touched is {group.alpha.ToString()}");
                return;
            }

            group.DOFade(0f, fadingTime).OnComplete(() => { group.gameObject.SetActive(false); });

            PlayClosePanelSound();
        }

      
        /// <summary>
        /// Both overloads expect a Canvas on the same object, set its sorting order to 10 and hide
        /// it; a missing reference is skipped.
        /// </summary>
        private void SetSortingOrderAndDesactivate(CanvasTools canvasTools)
        {
            if (canvasTools)
            {
                canvasTools.GetComponent<Canvas>().sortingOrder = 10;
                canvasTools.gameObject.SetActive(false);
            }
        }

        private void SetSortingOrderAndDesactivate(GameObject canvasTools)
        {
            if (canvasTools)
            {
                canvasTools.GetComponent<Canvas>().sortingOrder = 10;
                canvasTools.gameObject.SetActive(false);
            }
        }



        /// <summary>
        /// Replaces the registered for-parents menu and gives its Canvas sorting order 10, as Start
        /// does, but leaves the object active.
        /// </summary>
        public void SetThisAsForParentsCanvas(ForParentsMultimenu forParentsCanvas)
        {
            forParentsCanvasTools = forParentsCanvas;
            Canvas c = forParentsCanvas.GetComponent<Canvas>();

            if (c)
            {
                c.sortingOrder = 10;
            }
        }

        /// <summary>
        /// OnAwake never searches for this canvas, so this setter or the inspector is the only way
        /// GetFullVersionTools returns something other than null.
        /// </summary>
        public void SetGetFullVersionCanvas(CanvasTools getFullVersionCanvas)
        {
            this.getFullVersionCanvas = getFullVersionCanvas;
            Canvas c = getFullVersionCanvas.GetComponent<Canvas>();

            if (c)
            {
                c.sortingOrder = 10;
            }
        }

        #region SOUNDS

        /// <summary>
        /// Only logs to the NotImplemented filter; ShowPanel and HidePanel call these on every
        /// successful show or hide.
        /// </summary>
        public static void PlayOpenPanelSound()
        {
            ConsoleProDebug.LogToFilter("ui sound not imported yet", "NotImplemented");
        }

        public static void PlayClosePanelSound()
        {
            ConsoleProDebug.LogToFilter("ui sound not imported yet", "NotImplemented");
        }

        #endregion

        #region MISCELANEOUS METHODS

        /// <summary>
        /// With checkInternetConnection the opener is handed to WWWUtility.GetOnlineConnection as
        /// its callback; otherwise the page opens at once. OpenTermsOfUse, OpenYoutube and
        /// SendEmail follow the same pattern.
        /// </summary>
        public static void OpenPrivacyPolicy(bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true,OpenPrivacyPolicyURL);
            }
            else
            {
                OpenPrivacyPolicyURL();
            }
        }

        public static void OpenTermsOfUse(bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true,OpenTermsOfUseURL);
            }
            else
            {
                OpenTermsOfUseURL();
            }
        }

        private static void OpenPrivacyPolicyURL()
        {
            Application.OpenURL(kPrivacyPolicy);
        }

        private static void OpenTermsOfUseURL()
        {
            Application.OpenURL(kTermsOfUse);
        }

        public static void OpenYoutube(bool checkInternetConnection = false)
        {
            if (checkInternetConnection)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true, OpenYoutubeIfConnected);
            }
            else
            {
                OpenYoutubeIfConnected();
            }
        }

        private static void OpenYoutubeIfConnected()
        {
            Application.OpenURL(Localization.Get(kYoutubeLocalizedLink));
        }

        public static void SendEmail(bool checkIfOnlineConnection = false)
        {
            if (checkIfOnlineConnection)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true,SendEmailIfConnected);
            }
            else
            {
                SendEmailIfConnected();
            }
        }


        #endregion

        #region NOTIFICATIONS

        /// <summary>
        /// Only logs an error.
        /// </summary>
        public static void AskForNotifications()
        {
            Debug.LogError("NOT IMPLEMENTED");
        }

        #endregion


        /// <summary>
        /// Subject and body go through EscapeURL, so spaces become %20 rather than '+', which
        /// mailto handlers do not read as a space. The body is the localized text with a colon
        /// appended after escaping.
        /// </summary>
        private static void SendEmailIfConnected()
        {
            var subject = EscapeURL(kSubjectEmail);
            var body = EscapeURL(Localization.Get("LIKE-3"))+":";

            Debug.Log(body);
            // Any exception from OpenURL is caught and logged instead of reaching the caller.
            try
            {
                Debug.Log("sending email operation finished");
                string s = "mailto:support@studio.example?subject=" + subject + "&body=" + body + "";
                Debug.Log(s);
                Application.OpenURL(s);
            }
            catch
            {
                // Email service does not exist
                Debug.LogError("something went wrong");
            }
        }

        /// <summary>
        /// Once the counter is above 3 (fourth call onward) it goes straight to WriteGoodFeedback
        /// without the calculator and leaves the counter unchanged. Otherwise it reads the
        /// major.minor OS version, opens the like panel for versions below 10.3, and increments the
        /// counter.
        /// </summary>
        public static void RateAppIOSNative()
        {
            if (PlayerPrefs.GetInt(kRateUsIOSShown, 0) > 3)
            {
                WriteGoodFeedback(false);
                return;
            }

            string os = SystemInfo.operatingSystem;

            var sb = new StringBuilder();
            bool passedFirstDot = false;
            // Keeps only digits and dots and stops at the second dot, so "iOS 12.4.1" becomes
            // "12.4" and "iPhone OS 9.3.5" becomes "9.3".
            foreach (var c in os.Where(c => char.IsDigit(c) || c == '.'))
            {
                if (c == '.')
                {
                    if (passedFirstDot) break;
                    passedFirstDot = true;
                }

                sb.Append(c);
            }

            // InvariantCulture makes the dot the decimal separator on devices whose locale uses a
            // comma.
            var osVersion = Convert.ToDecimal(sb.ToString(), CultureInfo.InvariantCulture);

            if (osVersion >= 10.3m)
            {
            }
            else
            {
                PopupTools.OpenLikePanel (false, null, null);
            }

            int ratedCount = PlayerPrefs.GetInt(kRateUsIOSShown, 0) + 1;
            PlayerPrefs.SetInt(kRateUsIOSShown, ratedCount);
        }
        
        #region STORE FEEDBACK METHODS
        /// <summary>
        /// Opens path either directly or inside the GetOnlineConnection callback. Both paths log
        /// the URL or the exception message to the Network filter.
        /// </summary>
        public static void OpenURL(string path, bool checkInternetConnection=false)
        {
            if (checkInternetConnection)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true,()=>
                {
                try
                {
                	Application.OpenURL(path);
                	ConsoleProDebug.LogToFilter("Opening url: "+path, "Network");
                }
                catch (Exception e)
                {
                	ConsoleProDebug.LogToFilter("Error opening url: "+path + " // Exception: " + e.Message, "Network");
                }
                });
            }
            else
            {
                try
                {
                    Application.OpenURL(path);
                    ConsoleProDebug.LogToFilter("Opening url: " + path, "Network"); 
                }
                catch (Exception e)
                {
                    ConsoleProDebug.LogToFilter("Error opening url: " + path + " // Exception: " + e.Message, "Network");
                }
            }
            
        }

        /// <summary>
        /// Passes the same URL as both platform arguments of OpenGameStore.
        /// </summary>
        public static void OpenStore(string localizedStoreUrl, bool useCalculator, string identifier = "", bool checkInternetConnection=false)
        {
            OpenGameStore(localizedStoreUrl, localizedStoreUrl, useCalculator, identifier, checkInternetConnection);
        }

        /// <summary>
        /// onGoodAnswer logs the redirection through GAManager and opens androidUrl; an empty
        /// androidUrl is still logged but opens nothing. Depending on the flags it runs
        /// immediately, after the calculator, after the online check, or after both, with the
        /// online check first.
        /// </summary>
        public static void OpenGameStore(string iosUrl, string androidUrl, bool useCalculator, string identifier="", bool checkInternetConnection=false)
        {
            UnityAction onGoodAnswer = () =>
            {
                string temp = identifier;
                GAManager.LogOtherGamesRedirection(temp);
                if (string.IsNullOrEmpty(androidUrl))
                {
                    return;
                }
                ConsoleProDebug.LogToFilter("Opening store: " + androidUrl, "Network");
                Application.OpenURL(androidUrl);
            };
            if (checkInternetConnection)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true,()=>
                {
                    if (useCalculator)
                    {
                        ParentsVerificationTools.OpenCalculator(onGoodAnswer);
                    }
                    else
                    {
                        onGoodAnswer();
                    }
                });
            }
            else
            {
                if (useCalculator)
                {
                    ParentsVerificationTools.OpenCalculator(onGoodAnswer);
                }
                else
                {
                    onGoodAnswer();
                }
            }
        }
        
        /// <summary>
        /// Reaches OnWriteGoodFeedbackGoodAnswerCallback with the same ordering as OpenGameStore:
        /// online check first, then calculator, each only when requested.
        /// </summary>
        public static void WriteGoodFeedback(bool useCalculator, bool checkInternetFirst = false )
        {
            Debug.Log("Good feedback");
            if (checkInternetFirst)
            {
                ELLEDEX.Functions.WWWUtility.GetOnlineConnection(true,()=>
                {
                    if (useCalculator)
                    {
                        ParentsVerificationTools.OpenCalculator(OnWriteGoodFeedbackGoodAnswerCallback);
                    }
                    else
                    {
                        OnWriteGoodFeedbackGoodAnswerCallback();
                    }
                });
            }
            else
            {
                if (useCalculator)
                {
                    ParentsVerificationTools.OpenCalculator(OnWriteGoodFeedbackGoodAnswerCallback);
                }
                else
                {
                    OnWriteGoodFeedbackGoodAnswerCallback();
                }
            }
        }

        /// <summary>
        /// Opens the Android store review page and sets the flag that stops OnAwake from scheduling
        /// the rate-us popup again.
        /// </summary>
        private static void OnWriteGoodFeedbackGoodAnswerCallback()
        {
            Application.OpenURL("market://details?id=com.examplestudio.games.evralioworld");
            SetAlreadyRated();
        }
        
        /// <summary>
        /// Unlike WriteGoodFeedback, the calculator comes first; the optional online check happens
        /// afterwards inside SendEmail.
        /// </summary>
        public static void WriteBadFeedback(bool useCalculator, bool checkIfInternetFirst = false)
        {
            Debug.Log("bad feedback");
            if (useCalculator)
            {
                ParentsVerificationTools.OpenCalculator(() =>
                {
                    SendEmail(checkIfInternetFirst);
                });
            }
            else
            {
                SendEmail(checkIfInternetFirst);
            }
        }

        private static void SetAlreadyRated()
        {
            PlayerPrefs.SetInt(kClickedOnRateUs, 1);
        }
        #endregion

        private static string EscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+","%20");
        }
    }
}
