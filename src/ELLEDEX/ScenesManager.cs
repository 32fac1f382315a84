/*
 * Runs scene transitions: a full-screen fader canvas and a loading-animation canvas are faded up,
 * and the active scene is unloaded, through AddressablesManager when it tracks that scene and
 * through SceneManager otherwise. The next scene is then loaded additively, either directly or
 * through Addressables, made active, and the fade is reversed. The flags isFading and
 * isLoadingScene are shared by the entry points and make them reject new requests while a switch
 * is running. Addressable loads finish in callbacks, so fields such as m_fadeOut and
 * addressablesLastLoadingScene carry each request across to them. OnAwake, run from Singleton's
 * Awake, must build the camera and fader before any other method is used.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ELLEDEX
{
    public class ScenesManager : Singleton<ScenesManager>
    {
        [Header("Assignations")]
        [SerializeField] private GameObject splashScreenPrefab = null;
        [SerializeField] private GameObject loadingAnimationPrefab = null;

        [Header("Read Only")]
        private bool isFading = false;
        public bool IsFading => isFading;

        /// <summary>
        /// Raised when a scene switch starts and lowered once the new scene is active or its load
        /// has failed; the string FadeAndLoadScene refuses to start while it is true.
        /// </summary>
        private bool isLoadingScene = false;
        public bool IsLoadingScene => isLoadingScene;

        private Camera cam;
        private SplashscreenAnim splashScreen;
        private CanvasGroup loadingAnimation;
        private CanvasGroup faderCanvasGroup;

        private int loadingTweenId;

        /// <summary>
        /// Copy of the inspector fadeDuration taken in OnAwake. When a string-based load completes,
        /// fadeDuration is reset to it, undoing the per-call value set by FadeAndLoadScene(string,
        /// float, bool).
        /// </summary>
        private float startFadeDuration;

        /// <summary>
        /// Listeners get the name of the active scene about to be unloaded. OnSceneLoaded gets the
        /// name of the scene just loaded, or of the previous scene when an addressable load fails.
        /// </summary>
        public static event Action<string> OnBeforeSceneUnloaded;
        public static event Action<string> OnSceneLoaded;

        public float FadeDuration => fadeDuration;

        [SerializeField] private float fadeDuration = 1.0f;
        public string CurrentSceneName = "ScenesManager";

        /// <summary>
        /// While true, Fade touches only the fader and leaves the loading animation alone. Any
        /// finished Fade clears it, so the loading animation appears from the second transition on.
        /// </summary>
        public bool isFirstFade = true;

        /// <summary>
        /// Holds a string key or an AssetReference between the start of an addressable load and the
        /// callback that performs it; it is typed object so that both kinds fit.
        /// </summary>
        private object addressablesLastLoadingScene;
        /// <summary>
        /// The fadeOut request is saved for OnAddressableSceneLoaded, which runs as a callback
        /// outside the coroutine that received it.
        /// </summary>
        private bool m_fadeOut=true;

        /// <summary>
        /// Read once in OnAwake into the instance field below and then set back to true, so setting
        /// it false before the manager scene loads affects only that Awake.
        /// </summary>
        public static bool LoadedFromManagerScene = true;
        private bool loadedFromManagerScene = true;

        /// <summary>
        /// With verification, the manager scene is loaded additively only when no instance exists
        /// and fewer than two scenes are open. For example, one open scene and no manager loads it,
        /// while two open scenes skip it even without a manager.
        /// </summary>
        public static void LoadCCScenesManagerScene(bool verifyIfAlreadyLoaded = true)
        {
            if (verifyIfAlreadyLoaded)
            {
                if (Instance == null && SceneManager.sceneCount < 2)
                {
                    SceneManager.LoadScene("ScenesManager", LoadSceneMode.Additive);
                }
            }
            else
            {
                SceneManager.LoadScene("ScenesManager", LoadSceneMode.Additive);
            }
        }

        protected override void OnAwake()
        {

            if (!LoadedFromManagerScene)
            {
                loadedFromManagerScene = false;
            }

            // The snapshot is taken before any per-call override, so later loads can restore the
            // inspector value.
            startFadeDuration = fadeDuration;
            if (cam == null)
            {
                cam = GetComponentInChildren<Camera>();
            }
            // Fallback camera with an audio listener, parented to this object. It is switched off
            // at the end of OnAwake and turned on by the load routines only while no Camera.main
            // exists.
            if (cam == null)
            {
                GameObject _cam = new GameObject("FadeCam");
                _cam.transform.position = Constants.Vectors.Zero;
                _cam.transform.SetParent(transform);

                _cam.AddComponent<AudioListener>();

                _cam.AddComponent<Camera>();
                cam = _cam.GetComponent<Camera>();
            }

            if (faderCanvasGroup == null)
            {
                faderCanvasGroup = GetComponentInChildren<CanvasGroup>();
            }

            // Fallback fader: a screen-space overlay canvas with a full-stretch Image. It starts
            // fully opaque and blocks raycasts until the first fade to clear, and it survives
            // scene loads.
            if (faderCanvasGroup == null)
            {
                GameObject faderObject = new GameObject("FadeCanvas", typeof(Canvas));
                faderObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                faderObject.GetComponent<Canvas>().sortingLayerName = "Manager";
                faderObject.GetComponent<Canvas>().sortingOrder = 500;

                faderCanvasGroup = faderObject.AddComponent<CanvasGroup>();
                faderObject.AddComponent<Image>();

                faderObject.GetComponent<RectTransform>().anchorMin = Vector2.zero;
                faderObject.GetComponent<RectTransform>().anchorMax = Vector2.one;

                faderCanvasGroup.alpha = 1;
                faderCanvasGroup.blocksRaycasts = true;
                DontDestroyOnLoad(faderObject);
            }

            // An unassigned prefab makes Instantiate throw; the exception is caught and logged.
            try
            {
                loadingAnimation = Instantiate(loadingAnimationPrefab).GetComponent<CanvasGroup>();
                DontDestroyOnLoad(loadingAnimation);

                //if it was not loaded from the manager scene, meaning, if the scene manager is not on the first scene in the build index
                if (!loadedFromManagerScene)
                {
                    loadingAnimation.gameObject.SetActive(false);
                }
            }
            catch
            {
                Debug.LogError("Please assign a splash screen with a CanvasGroup component");
            }

            // The splash screen is created only before the first fade and only when the manager
            // was loaded from its own scene.
            if(isFirstFade && LoadedFromManagerScene)
            {
                try
                {
                    splashScreen = Instantiate(splashScreenPrefab).GetComponent<SplashscreenAnim>();
                }
                catch
                {
                    Debug.LogError("Please assign a splash screen with an SplashscreenAnim component");
                }
            }

            cam.gameObject.SetActive(false);

            LoadedFromManagerScene = true;
        }

        /// <summary>
        /// With only one scene open, this shows the fallback camera and hides the loading
        /// animation, leaving the fader opaque. With more scenes open, it tells the splash screen
        /// it has finished and fades to clear over a fixed second. Clearing isFirstFade first makes
        /// that fade also fade out and reset the loading animation.
        /// </summary>
        public void FirstSceneLoad()
        {
            if (SceneManager.sceneCount <= 1)
            {
                cam.gameObject.SetActive(true);

                DebugManager.LogCanvas("cam set active");

                loadingAnimation.gameObject.SetActive(false);
                DebugManager.LogCanvas("loading aniamation set not active");
            }
            else
            {
                if (Singleton<ScenesManager>.Instance.splashScreen != null)
                {
                    Singleton<ScenesManager>.Instance.splashScreen.OnSplashScreenAnimationFinished();

                    Debug.Log("calling onsplashscreen animation finished");
                }
                else
                {
                    DebugManager.LogCanvas("no referenced splashscreen");
                }

                isFirstFade = false;
                StartCoroutine(Fade(0.0f, 1.0f));
            }

        }


        /// <summary>
        /// Restores the pulsing child to full scale after StartLoadingTween; Fade calls it once the
        /// loading animation has faded out.
        /// </summary>
        public void EndLoadingTween()
        {
            loadingAnimation.transform.GetChild(0).GetComponent<RectTransform>().localScale = Constants.Vectors.One;
            loadingTweenId = 0;
        }

        /// <summary>
        /// Subscribes to the static SplashscreenAnim event only when this manager created a splash
        /// screen; otherwise the callback is dropped and never called.
        /// </summary>
        public void AddOnSplashScreenFinishedListener(System.Action onSplashScreenEnded)
        {

            if (Singleton<ScenesManager>.Instance.splashScreen != null)
            {
                DebugManager.LogCanvas("added action to onsplashscreenfinished");
                SplashscreenAnim.OnSplashScreenFinished += onSplashScreenEnded;
            }
            else
            {
                DebugManager.LogCanvas("splash screen is NULL. NO ACTION ADDED");
                return;
            }
                
        }

        /// <summary>
        /// Loads a scene next to the current one without unloading anything or fading in first; the
        /// coroutine ends with a fade to clear. The request is refused while a fade is running.
        /// </summary>
        public void LoadSceneAdditive(string sceneName)
        {
           
            DebugManager.LogCanvas("called load scene additive");
            if (sceneName == string.Empty)
            {
                DebugManager.LogCanvas("scene name is null, returning");
                return;
            }

            DebugManager.LogCanvas("starting loading scene additive");
            if (!isFading)
            {
                DebugManager.LogCanvas("starting coroutine");
                StartCoroutine(LoadSceneAdditiveCO(sceneName));
            }
            else
            {
                DebugManager.LogCanvas("not loading because it was fading");
            }
                

        }

        /// <summary>
        /// AssetReference path; unlike the string overload, it checks only isFading and not
        /// isLoadingScene.
        /// </summary>
        public void FadeAndLoadScene(AssetReference sceneToLoad, bool fadeIn = true, bool fadeOut = true)
        {

            if (sceneToLoad == null)
                return;

            if (!isFading)
            {
                StartCoroutine(FadeAndSwitchScenes(sceneToLoad, fadeIn,fadeOut));
            }
        }

        /// <summary>
        /// Addressable load with fade in and fade out, keeping other addressable scenes loaded.
        /// </summary>
        public void FadeAndLoadSceneAddressable(string sceneName)
        {
            FadeAndLoadScene(sceneName, true, false, true, true);
        }

        public void FadeAndLoadScene(string sceneName, bool sceneToLoadIsAddressable, bool unloadAllAddressables = false, bool fadeIn = true, bool fadeOut = true)
        {
            // Null or empty names, and requests made during a fade or switch, are dropped
            // silently.
            if (string.IsNullOrEmpty(sceneName) || IsFading || IsLoadingScene)
                return;

            StartCoroutine(FadeAndSwitchScenes(sceneName, sceneToLoadIsAddressable, unloadAllAddressables, fadeIn, fadeOut));

        }

        public void InvokeBeforeSceneUnloaded()
        {
            if (OnBeforeSceneUnloaded != null)
            {
                OnBeforeSceneUnloaded(SceneManager.GetActiveScene().name);
            }
        }

        /// <summary>
        /// AddressablesManager receives the given name, but listeners receive the active scene's
        /// name, which may differ from it.
        /// </summary>
        public void InvokeOnSceneLoaded(string name)
        {

            if (AddressablesManager.Instance != null)
            {
                AddressablesManager.Instance.UnloadDataOnSceneLoaded(name);
            }

            if (OnSceneLoaded != null)
            {
                OnSceneLoaded(SceneManager.GetActiveScene().name);
            }
        }

        public GameObject GetCam()
        {
            return cam.gameObject;
        }

        /// <summary>
        /// The custom duration holds for this switch; the string load routines reset fadeDuration
        /// to startFadeDuration when they finish.
        /// </summary>
        public void FadeAndLoadScene(string sceneName,float fadeTime,bool isAddressable = false)
        {
            fadeDuration = fadeTime;
            FadeAndLoadScene(sceneName, isAddressable);
        }
        /// <summary>
        /// The parameter shadows the field, so the duration passed here is used instead of the
        /// inspector value.
        /// </summary>
        public void FadeOut(float fadeDuration)
        {
            StartCoroutine(Fade(0.0f, fadeDuration));
        }         
        public void FadeOut()
        {
            StartCoroutine(Fade(0.0f, fadeDuration));
        }
            

        /// <summary>
        /// Fades up, unloads the active scene, then hands the load to
        /// AddressablesManager.PreloadDependencies; the switch continues in LoadAddressableScene.
        /// Here isLoadingScene is raised only after the fade-in.
        /// </summary>
        private IEnumerator FadeAndSwitchScenes(AssetReference sceneToLoad,bool fadeIn = true, bool fadeOut = true)
        {
            if (fadeIn)
            {
                yield return StartCoroutine(Fade(1.0f,fadeDuration));
            }
                

            isLoadingScene = true;
            var sceneToUnload = SceneManager.GetActiveScene();

            if (OnBeforeSceneUnloaded != null)
            {
                OnBeforeSceneUnloaded(sceneToUnload.name);
            }

            // Scenes that AddressablesManager loaded are unloaded through it, and anything else
            // through SceneManager.
            if (AddressablesManager.Instance != null && AddressablesManager.Instance.loadedScenes.Contains(sceneToUnload))
            {
                yield return AddressablesManager.UnloadScene(sceneToUnload, false);
            }
            else
            {
                yield return SceneManager.UnloadSceneAsync(sceneToUnload);
            }

            // If unloading removed the only main camera, the fallback camera is enabled until the
            // next scene has loaded.
            if (Camera.main == null)
            {
                cam.gameObject.SetActive(true);
            }

            // Started but not awaited, so it runs alongside the load that follows.
            Resources.UnloadUnusedAssets();

            addressablesLastLoadingScene = sceneToLoad;

            m_fadeOut = fadeOut;

            AddressablesManager.PreloadDependencies(sceneToLoad, LoadAddressableScene);
        }

        /// <summary>
        /// String path: isLoadingScene is raised before the fade-in, so any other request during
        /// the fade is rejected. Non-addressable scenes finish inside this coroutine; addressable
        /// ones finish in OnAddressableSceneLoaded.
        /// </summary>
        private IEnumerator FadeAndSwitchScenes(string sceneName, bool isAddressable, bool unloadAllAddressables=false, bool fadeIn = true, bool fadeOut = true)
        {
            if(isFading || isLoadingScene)
            {
                ConsoleProDebug.LogToFilter("already loading scene!", "Player");
                yield break;
            }

            isLoadingScene = true;

            m_fadeOut = fadeOut;

            if (fadeIn)
            {
                yield return StartCoroutine(Fade(1.0f,fadeDuration));
            }
            

            var sceneToUnload = SceneManager.GetActiveScene();

            if (OnBeforeSceneUnloaded != null)
            {
                OnBeforeSceneUnloaded(sceneToUnload.name);
            }

            if (AddressablesManager.Instance != null && AddressablesManager.Instance.loadedScenes.Contains(sceneToUnload))
            {
                yield return AddressablesManager.UnloadScene(sceneToUnload, false);
            }
            else
            {
                yield return SceneManager.UnloadSceneAsync(sceneToUnload);
            }

            if (Camera.main == null)
            {
                cam.gameObject.SetActive(true);
            }

            Resources.UnloadUnusedAssets();

            if (!isAddressable)
            {
                if (unloadAllAddressables)
                {
                    AddressablesManager.Instance.UnloadAllScenes(true);
                }
                
                // Loads the named scene additively and waits until it has been made active.
                yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

                cam.gameObject.SetActive(false);
                Tween.ClearDictionary();

                if (OnSceneLoaded != null)
                {
                    OnSceneLoaded(sceneName);
                }

                ScenesManager.Instance.CurrentSceneName = sceneName;
                if (fadeOut)
                {
                    yield return StartCoroutine(Fade(0.0f,fadeDuration));
                }

                isLoadingScene = false;
                // Restores the inspector duration after any per-call override.
                fadeDuration = startFadeDuration;
            }
            else
            {
                if (unloadAllAddressables)
                {
                    AddressablesManager.Instance.UnloadAllScenes(true);
                }
                addressablesLastLoadingScene = sceneName;
                // Because addressablesLastLoadingScene is typed object, the object overload is
                // chosen at compile time.
                LoadAddressableSceneAndSetActive(addressablesLastLoadingScene);
            }
        }

        /// <summary>
        /// Callback for PreloadDependencies. On success it loads addressablesLastLoadingScene; on
        /// failure it passes the failed operation straight to OnAddressableSceneLoaded, which
        /// reloads the previous scene. The object overload is chosen here too, even when the field
        /// holds an AssetReference.
        /// </summary>
        private void LoadAddressableScene(IAsyncOperation op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                Debug.Log("Load Catalogs: operation succeeded! Loading Scene");
                LoadAddressableSceneAndSetActive(addressablesLastLoadingScene);
            }
            else
            {
                Debug.LogError("sceneNotFound");
                OnAddressableSceneLoaded(op);
            }
        }

        /// <summary>
        /// The camera is enabled and isLoadingScene raised before loading. There is no fade-in, so
        /// only the final fade to clear runs.
        /// </summary>
        private IEnumerator LoadSceneAdditiveCO(string sceneName)
        {
            DebugManager.LogCanvas("called loadsceneadditiveco");

            cam.gameObject.SetActive(true);
            isLoadingScene = true;

            if (AddressablesManager.Instance != null)
            {
                AddressablesManager.Instance.UnloadDataOnSceneLoaded(sceneName);
            }

            yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

            cam.gameObject.SetActive(false);
            Tween.ClearDictionary();

            if (OnSceneLoaded != null)
            {
                OnSceneLoaded(sceneName);
            }

            ScenesManager.Instance.CurrentSceneName = sceneName;
            isLoadingScene = false;
            yield return StartCoroutine(Fade(0.0f, fadeDuration));


            isLoadingScene = false;
            isFading = false;

        }

        /// <summary>
        /// Loads additively, waits one more frame, then makes the last scene in SceneManager's list
        /// active, taking it to be the one just loaded; a full garbage collection follows.
        /// </summary>
        public IEnumerator LoadSceneAndSetActive(string sceneName)
        {
            DebugManager.LogCanvas("called LoadSceneAndSetActive");
            DebugManager.LogCanvas("loading:" + sceneName);
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);


            yield return null;
            SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));

            ScenesManager.Instance.CurrentSceneName = sceneName;

            System.GC.Collect();
        }

        /// <summary>
        /// Clears AddressablesManager data with an empty scene name, then loads the scene
        /// additively; OnAddressableSceneLoaded finishes the switch when the operation completes.
        /// </summary>
        private void LoadAddressableSceneAndSetActive(object sceneToLoad)
        {

            if (AddressablesManager.Instance != null)
            {
                AddressablesManager.Instance.UnloadDataOnSceneLoaded(string.Empty);
            }

            ConsoleProDebug.LogToFilter("loading addressable scene from manager", "Player");

            AddressablesManager.LoadScene(sceneToLoad, LoadSceneMode.Additive).Completed += OnAddressableSceneLoaded;
        }

        private void LoadAddressableSceneAndSetActive(AssetReference sceneToLoad)
        {
            if (AddressablesManager.Instance != null)
            {
                AddressablesManager.Instance.UnloadDataOnSceneLoaded(string.Empty);
            }

            AddressablesManager.LoadScene(sceneToLoad, LoadSceneMode.Additive).Completed += OnAddressableSceneLoaded;

        }

        /// <summary>
        /// Ends every addressable switch. On success, the newest scene becomes active and supplies
        /// the name. On failure, the name stays CurrentSceneName, which is still the previous scene
        /// because it is updated only after a load, and that scene is reloaded through
        /// LoadSceneAdditive. isFading is cleared first because LoadSceneAdditive refuses to start
        /// while it is true. Both cases then hide the camera, notify listeners and fade out if
        /// requested.
        /// </summary>
        private void OnAddressableSceneLoaded(IAsyncOperation operation)
        {
            string sceneName = Singleton<ScenesManager>.Instance.CurrentSceneName;

            if (operation.Status == AsyncOperationStatus.Succeeded)
            {
                var sceneToSet = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
                SceneManager.SetActiveScene(sceneToSet);

                sceneName = sceneToSet.name;

                System.GC.Collect();

                isLoadingScene = false;
            }
            else
            {
                Debug.LogError("Addressable Scene could not be loaded, reloading last scene here!");
                isFading = false;
                isLoadingScene = false;
                Singleton<ScenesManager>.Instance.LoadSceneAdditive(sceneName);
            }

            cam.gameObject.SetActive(false);
            Tween.ClearDictionary();

            if (OnSceneLoaded != null)
            {
                OnSceneLoaded(sceneName);
            }

            ScenesManager.Instance.CurrentSceneName = sceneName;


            if (m_fadeOut)
            {
                StartCoroutine(Fade(0.0f, fadeDuration));
            }
            // Restores the inspector duration; the fade started above has already received the old
            // value as its argument.
            fadeDuration = startFadeDuration;
        }

        /// <summary>
        /// A fadeDuration of -1 means the field is used. A target of 0.5 or above covers the
        /// screen: the fader fades first, then, after the first fade, the loading animation fades
        /// in with its pulse. A target below 0.5 waits 0.3 s, uncovers in reverse order and
        /// disables the fader. isFading is cleared only when the target is below 0.1, so it stays
        /// true between a fade up and the next fade down.
        /// </summary>
        public IEnumerator Fade(float finalAlpha,float fadeDuration = -1.0f)
        {
          

            if(fadeDuration == -1.0f)
            {
                fadeDuration = this.fadeDuration;
            }

            isFading = true;

            faderCanvasGroup.gameObject.SetActive(true);

            faderCanvasGroup.blocksRaycasts = true;


            if (finalAlpha >= 0.5f)
            {

                // Speed is alpha per second: 0 to 1 over 1 s gives 1, and over 0.5 s gives 2.
                // Starting at 0.4 toward 1 over 1 s gives 0.6, so the duration holds however far
                // the alpha has to go.
                float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;


                yield return FadeCanvas(faderCanvasGroup, finalAlpha, fadeSpeed);

                if (!isFirstFade)
                {
                    // Recomputed from the loading animation's own alpha, which may differ from the
                    // fader's.
                    fadeSpeed = Mathf.Abs(loadingAnimation.alpha - finalAlpha) / fadeDuration;

                    loadingAnimation.gameObject.SetActive(true);

                    StartLoadingTween();

                    yield return FadeCanvas(loadingAnimation, finalAlpha, fadeSpeed);
                }

            }
            else
            {
                yield return new WaitForSeconds(.3f);

                float fadeSpeed = Mathf.Abs(loadingAnimation.alpha - finalAlpha) / fadeDuration;

                if (!isFirstFade)
                {
                    yield return FadeCanvas(loadingAnimation, finalAlpha, fadeSpeed);

                    EndLoadingTween();
                    loadingAnimation.gameObject.SetActive(false);
                }

               

                fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;

                yield return FadeCanvas(faderCanvasGroup, finalAlpha, fadeSpeed);

                faderCanvasGroup.blocksRaycasts = false;


                faderCanvasGroup.gameObject.SetActive(false);


            }
            // Any finished fade, up or down, enables the loading animation for later fades.
            isFirstFade = false;

            if (finalAlpha < 0.1)
            {
                isFading = false;
            }
            faderCanvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Each frame moves alpha toward the target by fadeSpeed × deltaTime until
        /// Mathf.Approximately matches, then snaps it exactly. At speed 1 and 60 fps each step is
        /// about 0.0167, so 0 to 1 takes about 60 frames. If the alpha already matches, no frame is
        /// waited.
        /// </summary>
        private IEnumerator FadeCanvas(CanvasGroup canvas, float finalAlpha, float fadeSpeed)
        {
            while (!Mathf.Approximately(canvas.alpha, finalAlpha))
            {
                var alpha = Mathf.MoveTowards(canvas.alpha, finalAlpha, fadeSpeed * Time.deltaTime);
                canvas.alpha = alpha;
                yield return null;
            }

            
            canvas.alpha = finalAlpha;

        }

        /// <summary>
        /// Pulses the first child: it scales from 1 to 0.85 over 1 s with InOutSine, yoyo 5 times
        /// (1→0.85→1→0.85→1→0.85), ending at 0.85 after 5 s. EndLoadingTween sets it back to 1.
        /// </summary>
        private void StartLoadingTween()
        {
            var rt = loadingAnimation.transform.GetChild(0).GetComponent<RectTransform>();
            rt.localScale = Constants.Vectors.One;
            rt.DOScale(rt.localScale * .85f, 1f).SetEase(Ease.InOutSine).SetLoops(5, LoopType.Yoyo);
        }

    }
}
