/*
 * Drives the loading screen shown while a game's Addressables dependencies are fetched and its
 * scene is opened. DownloadAndLoadScene may first wait for an online check, then
 * PreloadDependenciesAndOpenScene sets m_loading, opens the waiting canvas and preloads an
 * optional extra asset followed by the scene's dependencies. OnCatalogueLoaded hands a successful
 * preload to ScenesManager, and any failure goes to CancelLoadingAndCloseCanvas. That method
 * releases the operations, bumps m_loadId so stale callbacks drop themselves, and restores the
 * selection UI. While m_loading is true, Update moves the slider from the operation's progress.
 * The cache lookup helpers search Unity's cache folders for a bundle name.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ELLEDEX;
using MM.Constants;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement;
using UnityEngine.UI;

namespace JALRITO
{
    public class GameLoaderJALRITO : Singleton<GameLoaderJALRITO>
    {
        public CanvasGroup gameSelectionCanvas;
        public CanvasGroup topCanvas;
        public CanvasGroup canvasOnLoading;
        public GameObject minigameParent;
        public Slider slider;
        public Text loadingText;
        public Button cancelButton;

        public List<string> cachePaths;

        public List<string> appNames;

        /// <summary>
        /// Works only in the editor, because Start clears it elsewhere. It skips preloading and
        /// fills the bar at 0.04 per second, reaching 0.995 after about 25 seconds.
        /// </summary>
        [Header("Editor Tools")] public bool testModeOnlyPlayGame = false;

        /// <summary>
        /// Progress from 0 to 1 shown by the slider. OpenWaitingCanvasCR resets it to 0.
        /// </summary>
        [Header("Read Only")] [SerializeField] float m_time;
        [SerializeField] string m_loadingScene = string.Empty;

        /// <summary>
        /// Blocks a second DownloadAndLoadScene while set. Update only advances progress while it
        /// is true.
        /// </summary>
        [SerializeField] bool m_loading = false;
        IAsyncOperation op = null;
        IAsyncOperation m_extraOp = null;
        /// <summary>
        /// Load counter bumped on each cancel. The extra-asset callback captures it and returns
        /// early if it changed.
        /// </summary>
        int m_loadId = 0;
        System.Collections.IEnumerator m_onlineCheckCR;

        /// <summary>
        /// Counts the dots currently appended to loadingText.
        /// </summary>
        int m_numberOfLoadingPoints = 0;
        /// <summary>
        /// Time since the last dot change. It is set negative after the third dot to hold "..." on
        /// screen longer.
        /// </summary>
        float m_changeLoadingPointsTime = 0;

        System.Collections.IEnumerator m_openingCR;

        public bool fadeOutWhenLoaded = true;

        List<string> foldersFound = new List<string>();

        string m_extraAssetToPreload = string.Empty;

        List<string> streamingAssetBundles = new List<string>();
        
        /// <summary>
        /// Nothing in this class changes it from 1, so progress maps straight onto the bar.
        /// </summary>
        float m_loaderValueMultiplier = 1f;

        void Start() 
        {
            if (!Application.isEditor)
                testModeOnlyPlayGame = false;
            
            ReloadCachePaths();

            if (canvasOnLoading != null) 
            {
                canvasOnLoading.gameObject.SetActive(false);
                canvasOnLoading.alpha = 0;
            }
            if (minigameParent != null) minigameParent.SetActive(false);
            if (cancelButton != null) cancelButton.onClick.AddListener(CancelLoadingAndCloseCanvas);
        }

        void OnEnable()
        {
            if (cancelButton != null) 
            {
                // The cancel button starts at zero scale and pops in after a 15 second delay.
                // Every enable restarts this.
                cancelButton.transform.localScale = ELLEDEX.Constants.Vectors.Zero;
                cancelButton.transform.DOScale(1, .5f).SetEase(Ease.OutBack).SetDelay(15);
            }
        }

        void Update() 
        {
            if (m_loading)
            {
                UpdateLoadingPoints();

                if (testModeOnlyPlayGame)
                {
                    m_time += Time.deltaTime * 0.04f;
                }
                else if(op != null)
                {
                    // op stays null until the scene preload starts, so during an extra-asset
                    // preload m_time is left unchanged.
                    m_time = op.PercentComplete * m_loaderValueMultiplier;
                }
                
                if(slider != null)
                    slider.value = m_time;

                // Anything at 0.995 or above counts as done. The bar snaps to 1 and updates stop,
                // while the scene load itself goes on through OnCatalogueLoaded.
                if (m_time >= 0.995f)
                {
                    if(slider != null)
                        slider.value = 1f;
                    
                    m_loading = false;
                }
            }
        }

        public void ReloadCachePaths()
        {
            cachePaths = new List<string>(1);
            Caching.GetAllCachePaths(cachePaths);
        }

        public void AddAppBundleName(string appBundleName)
        {
            if (appNames == null)
                appNames = new List<string>(1);

            appNames.Add(appBundleName);
        }

        /// <summary>
        /// Returns true on the first cache path that has an immediate subfolder whose path contains
        /// the lower-cased bundle name, clearing foldersFound before returning. An empty cache path
        /// list is reloaded first.
        /// </summary>
        public bool FoundCachedDataForApp(string appBundleName)
        {
            if (cachePaths == null || cachePaths.Count <= 0)
                ReloadCachePaths();

            for (int i = 0; i < cachePaths.Count; i++)
            {
                DirSearch(cachePaths[i], appBundleName);
                if (foldersFound != null && foldersFound.Count > 0)
                {
                    foldersFound.Clear();
                    return true;
                }
            }

            return false;
        }

        public float GetTime()
        {
            return m_time;
        }

        public void OpenWaitingCanvas()
        {
            m_openingCR = OpenWaitingCanvasCR();
            StartCoroutine(m_openingCR);
        }

        /// <summary>
        /// Does nothing while a load is running. Any pending online check is stopped so only one
        /// can resume loading. When isDownloaded is false, preloading waits for the online check
        /// coroutine, whose callback clears m_onlineCheckCR before continuing.
        /// </summary>
        public void DownloadAndLoadScene(string loadingScene, bool fadeOutWhenLoaded, string extraAssetToPreload, bool isDownloaded)
        {
            if (m_loading)
            {
                Debug.LogError("loading a scene already!");
                return;
            }
            
            m_extraAssetToPreload = extraAssetToPreload;
            m_loadingScene = loadingScene;
            this.fadeOutWhenLoaded = fadeOutWhenLoaded;

            if (m_onlineCheckCR != null)
                StopCoroutine(m_onlineCheckCR);
            m_onlineCheckCR = null;

            if (!isDownloaded)
            {
                m_onlineCheckCR = WWWUtility.GetIfIsOnlineCoroutine(true,
                    new UnityAction(delegate { 
                    m_onlineCheckCR = null;
                    PreloadDependenciesAndOpenScene(); }));
                StartCoroutine(m_onlineCheckCR);
            }
            else
            {
                PreloadDependenciesAndOpenScene();
            }
        }

        void PreloadDependenciesAndOpenScene()
        {
            m_loading = true;
            ConsoleProDebug.LogToFilter("preloading dependencies", "Player");
            OpenWaitingCanvas();
            
            if (!testModeOnlyPlayGame)
            {
                try
                {
                    if (!string.IsNullOrEmpty(m_extraAssetToPreload))
                    {
                        // Captured so that a cancel made during the extra-asset preload stops the
                        // scene preload from starting afterwards.
                        int loadId = m_loadId;
                        // The extra asset is preloaded first, and only its completion callback
                        // starts the scene preload.
                        m_extraOp = AddressablesManager.PreloadDependencies(m_extraAssetToPreload,
                            (operation) => { if (loadId != m_loadId) return; op = AddressablesManager.PreloadDependencies(m_loadingScene, OnCatalogueLoaded); });
                    }
                    else
                    {
                        m_extraOp = null;
                        op = AddressablesManager.PreloadDependencies(m_loadingScene, OnCatalogueLoaded);
                    }
                }
                catch (Exception e)
                {
                    // Only exceptions thrown while starting a preload reach here. Failures
                    // reported later go through OnCatalogueLoaded.
                    Debug.LogError(e.Message);
                    CancelLoadingAndCloseCanvas();
                }
            }

            // Cleared so the next load does not preload the same extra asset again unless it is
            // passed again.
            m_extraAssetToPreload = string.Empty;
        }

        /// <summary>
        /// A dot is added every 0.45 s. After the third the timer is set to -0.33, so "..." stays
        /// for 0.78 s. The next tick pushes the count to 4, resets it to 0 and trims the trailing
        /// dots.
        /// </summary>
        void UpdateLoadingPoints()
        {
            if (loadingText != null)
            {
                m_changeLoadingPointsTime += Time.deltaTime;
                if (m_changeLoadingPointsTime > 0.45f)
                {
                    m_numberOfLoadingPoints++;
                    m_changeLoadingPointsTime = (m_numberOfLoadingPoints == 3) ? m_changeLoadingPointsTime = -.33f : 0f;

                    if (m_numberOfLoadingPoints > 3)
                    {
                        m_numberOfLoadingPoints = 0;
                        loadingText.text = loadingText.text.TrimEnd('.');
                    }
                    else
                    {
                        loadingText.text += '.';
                    }

                    Debug.Log(loadingText.text);
                }
            }
        }

        /// <summary>
        /// Locks input on the selection and top canvases and activates the loading canvas at zero
        /// alpha. After one second it fades the loading canvas in and shows minigameParent.
        /// Cancelling stops this coroutine.
        /// </summary>
        System.Collections.IEnumerator OpenWaitingCanvasCR()
        {          
            m_time = 0f;
            if (gameSelectionCanvas != null)
            {
                gameSelectionCanvas.blocksRaycasts = false;
                gameSelectionCanvas.interactable = false;
            }
            if (topCanvas != null)
            {
                topCanvas.interactable = false;
                topCanvas.blocksRaycasts = false;
            }

            if (canvasOnLoading != null)
            { 
                canvasOnLoading.alpha = 0;
                canvasOnLoading.gameObject.SetActive(true);
            }

            // Relies on GameManagerJALRITO already having a selected cell.
            Apps.SetCurrentApp(Singleton<JALRITO.Managers.GameManagerJALRITO>.Instance.selectedCellData.AppName);

            yield return new WaitForSeconds(1f);

            if (canvasOnLoading != null)
            {
                canvasOnLoading.DOFade(1, .5f).SetEase(Ease.OutBack);
            }
            if (minigameParent != null) minigameParent.SetActive(true);
        }

        /// <summary>
        /// Shared exit for the cancel button, a failed preload and a preload that throws. It undoes
        /// everything a load set up and switches the current app back to EvraLioWorld.
        /// </summary>
        public void CancelLoadingAndCloseCanvas()
        {
            if (op != null) 
            {
                op.Release();
                op = null;
                m_time = 0f;
            }

            if (m_extraOp != null)
            {
                m_extraOp.Release();
                m_extraOp = null;
            }
            // Invalidates any extra-asset callback still pending.
            m_loadId++;

            if(m_openingCR !=  null)
                StopCoroutine(m_openingCR);
            m_openingCR = null;
            m_loading = false;

            // The canvas is deactivated only when the fade finishes, so it stays visible while
            // fading out.
            if (canvasOnLoading != null)
                canvasOnLoading.DOFade(0, .5f).SetEase(Ease.OutBack)
                    .OnComplete(SetCanvasActiveFalse);

            if (minigameParent != null) 
                minigameParent.SetActive(false);

            if (gameSelectionCanvas != null)
            {
                gameSelectionCanvas.blocksRaycasts = true;
                gameSelectionCanvas.interactable = true ;
            }

            if (topCanvas != null)
            {
                topCanvas.interactable = true;
                topCanvas.blocksRaycasts = true;
            }

            Apps.SetCurrentApp(ELLEDEX.Constants.Apps.EvraLioWorld);
        }

        void SetCanvasActiveFalse()
        {
            if (canvasOnLoading != null)
                canvasOnLoading.gameObject.SetActive(false);
        }

        /// <summary>
        /// On success the current app is set again and ScenesManager fades to the scene, honoring
        /// fadeOutWhenLoaded. A null or unsuccessful operation cancels the load. m_loading is not
        /// cleared here; Update clears it once progress reaches 0.995.
        /// </summary>
        void OnCatalogueLoaded(IAsyncOperation operation)
        {
            if (operation != null && operation.Status == AsyncOperationStatus.Succeeded)
            {
                ConsoleProDebug.LogToFilter("Load Catalogs: operation succeeded! Loading Scene", "Player");

                Apps.SetCurrentApp(Singleton<JALRITO.Managers.GameManagerJALRITO>.Instance.selectedCellData.AppName);
                Singleton<ELLEDEX.ScenesManager>.Instance.FadeAndLoadScene(m_loadingScene, true, false, true, fadeOutWhenLoaded);
            }
            else
            {
                if(operation != null)
                    ConsoleProDebug.LogToFilter("operation failed. Status: " + operation.Status, "Player");
                
                CancelLoadingAndCloseCanvas();
            }
        }

        /// <summary>
        /// Checks only the immediate subfolders of directory, not deeper levels. Matching is
        /// case-sensitive against the lower-cased name. If GetDirectories throws, the error is
        /// logged and foldersFound stays empty.
        /// </summary>
        void DirSearch(string directory, string appBundleName)
        {
            foldersFound.Clear();
            appBundleName = appBundleName.ToLower();
            try
            {
                foreach (string d in System.IO.Directory.GetDirectories(directory))
                {
                    if (d.Contains(appBundleName))
                        foldersFound.Add(d);
                }
            }
            catch (System.Exception excpt)
            {
                Debug.Log(excpt.Message);
            }
        }
    }
}
