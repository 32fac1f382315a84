/*
 * Builds the game-selection screen as a singleton canvas. Start loads every GameObject under an
 * Addressables label; when loading succeeds, it instantiates the bottom menu, the scroll view and
 * each loaded prefab under a parent. The GameSelectionScrollViewCell components found in those
 * prefabs become hidden source cells, numbered in order, and their data feeds the scroll view and
 * the bottom menu icons. Play clicks map the scroll view's current index to a source cell and run
 * that cell's play logic. Subscription events recolour the cells and nudge the scroll view, and
 * OnDestroy releases loaded assets and unhooks those events.
 */
using JALRITO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static ELLEDEX.Constants;

namespace JALRITO.Managers
{
    public class GameSelectionUICanvasJALRITO : Singleton<GameSelectionUICanvasJALRITO>
    {
        [Header("Params & Refs")]
        public AssetLabelReference uiInterfaceLabel;

        [SerializeField] Transform prefabsInterfaceParent;
        [SerializeField] GameSelectionScrollView scrollViewPrefab;
        [SerializeField] GameSelectionBottomMenu bottomMenuPrefab;
        [SerializeField] Button playButton;
        [SerializeField] Button leftArrow;
        [SerializeField] Button rightArrow;

        bool m_init = false;

        [SerializeField]  GameSelectionScrollViewCell[] prefabCells;
        [SerializeField] GameSelectionScrollViewCell[] scrollerCells;
        /// <summary>
        /// Wait after a drag ends, also the cap for m_timer.
        /// </summary>
        float m_timeOnEndDrag = 0.31f;
        int m_indexWhenStartedDragging;
        /// <summary>
        /// One cached wait object shared by every end-drag coroutine.
        /// </summary>
        WaitForSeconds m_onEndDragTimeAfterCheck;
        float m_timer;
        bool m_dragging;

        [Header("Read Only")]
        [SerializeField] List<GameSelectionCellDto> cellData = new List<GameSelectionCellDto>();
        [SerializeField] List<GameObject> m_appLocations = new List<GameObject>();

        public ScrollPositionController ScrollController { get; private set; }
        public GameSelectionScrollView ScrollView { get; private set; }
        public GameSelectionBottomMenu BottomMenu { get; private set; }

        protected override void OnAwake()
        {
            m_init = false;
            m_onEndDragTimeAfterCheck = new WaitForSeconds(m_timeOnEndDrag);
            // Both handlers are removed again in OnDestroy.
            IAPEvraLioWorld.OnSubscribed += SetOnSubscribed;
            IAPEvraLioWorld.OnSubscriptionsNotFoundCallback += SetNOTSubscribed;
        }

        void Start()
        {
            if (Instance == null || Instance != this)
            {
                Init();
            }
            Apps.SetCurrentApp(Apps.CurrentAppName.EvraLioWorld);

            // Emptied here so the list holds only entries taken from the loaded prefabs.
            if (cellData != null)
                cellData.Clear();
            else
                cellData = new List<GameSelectionCellDto>();

            if (playButton)
            {
                playButton.onClick.AddListener(OnPlayButtonClicked);
            }

            // Loading is asynchronous; until Initialize finishes, m_init stays false and Update
            // and the drag handlers return early.
            LoadAddressableUIGames();
        }

        public void Initialize()
        {

            // Both the menu and the scroll view become the first sibling; the scroll view is moved
            // second, so it ends up drawn behind everything else.
            BottomMenu = Instantiate(bottomMenuPrefab, transform);
            if (BottomMenu)
            {
                BottomMenu.transform.SetAsFirstSibling();
                BottomMenu.playButton.onClick.AddListener(InvokeCurrentCellOnPlayClicked);
            }

            ScrollView = Instantiate(scrollViewPrefab, transform);
            if (ScrollView)
            {
                ScrollView.transform.SetAsFirstSibling();
                ScrollView.leftArrow = leftArrow;
                ScrollView.rightArrow = rightArrow;
                ScrollController = ScrollView.GetComponent<ScrollPositionController>();
                if (ScrollController)
                {
                    ScrollController.OnBeginDrag.AddListener(OnBeginDrag);
                    ScrollController.OnEndDrag.AddListener(OnEndDrag);
                }
                ScrollView.Init();
            }

            int c = m_appLocations.Count;
            for (int i = 0; i < c; i++)
            {
                GameObject go = m_appLocations[i];
                ConsoleProDebug.LogToFilter("instantiating: " + go.name, "Player");
                Instantiate(go, prefabsInterfaceParent);
            }

            ConsoleProDebug.LogToFilter("All prefabs instantiated, started setting values!", "Player");

            // Inactive children are included; hierarchy order sets each entry's Index and its
            // position in cellData, which play clicks rely on when indexing prefabCells.
            prefabCells = prefabsInterfaceParent.GetComponentsInChildren<GameSelectionScrollViewCell>(true);
            for (int i = 0; i < prefabCells.Length; i++)
            {
                prefabCells[i].data.Index = i;
                cellData.Add(prefabCells[i].data);
                // Source cells are hidden once their data is taken; Update drives only cells
                // active in the hierarchy.
                prefabCells[i].gameObject.SetActive(false);
            }

            ScrollView.UpdateData(cellData);

            if (BottomMenu)
            {
                BottomMenu.AddIconButtonsFromCellInfo(cellData, ScrollView);
            }

            // Init runs a second time, now with the data set and update enabled.
            ScrollView.update = true;
            ScrollView.Init();

            // These are the scroll view's own cells, kept so recolouring can reach them.
            scrollerCells = ScrollView.GetCellsParent().GetComponentsInChildren<GameSelectionScrollViewCell>(true);
            for (int i = 0; i < scrollerCells.Length; i++)
            {
                scrollerCells[i].playButtonImage.gameObject.SetActive(true);
            }

            // Presses the right arrow once after 0.1 s, as the subscription handlers also do.
            StartCoroutine(InvokeArrowClickAfterTime(true, 0.1f));
            ELLEDEX.ScenesManager.Instance.FadeOut();

            // Set last, so Update and the drag handlers wait until the whole screen is built.
            m_init = true;
        }

        void Update()
        {
            if (!m_init)
                return;

            int c = prefabCells.Length;
            for (int i = 0; i < c; i++)
            {
                if (prefabCells[i].gameObject.activeInHierarchy)
                    prefabCells[i].UpdateBehaviour();
            }

            // Counts up after a drag starts and stops at the end-drag wait of 0.31 s.
            if (m_timer < m_timeOnEndDrag)
            {
                m_timer += Time.deltaTime;
            }
        }
        private void OnDestroy()
        {
            if (m_appLocations != null)
            {
                // Each loaded prefab is released through the Addressables manager before the list
                // is dropped.
                for (int i = 0; i < m_appLocations.Count; i++)
                {
                    ELLEDEX.AddressablesManager.ReleaseAsset(m_appLocations[i]);
                    m_appLocations[i] = null;
                }
                m_appLocations = null;
            }
            IAPEvraLioWorld.OnSubscribed -= SetOnSubscribed;
            IAPEvraLioWorld.OnSubscriptionsNotFoundCallback -= SetNOTSubscribed;
        }

        void OnPlayButtonClicked()
        {
            // The scroll view's static index is assumed to match prefabCells order, as set in
            // Initialize.
            Debug.Log("Clicked Game: " + prefabCells[GameSelectionScrollView.CellIndex].data.AppName);
            // The source cells stay hidden, so whether the game is downloaded is worked out here.
            prefabCells[GameSelectionScrollView.CellIndex].OnSetVisible();
            prefabCells[GameSelectionScrollView.CellIndex].OnPlayButtonClicked();
        }

        /// <summary>
        /// The product id is not used; any subscription refreshes every cell.
        /// </summary>
        public void SetOnSubscribed(string productId)
        {
            SetGamesUIColorsDependingOnUserSubscribedOrNot();
            StartCoroutine(InvokeArrowClickAfterTime(true, 0.1f));
        }
        void SetNOTSubscribed()
        {
            SetGamesUIColorsDependingOnUserSubscribedOrNot();
            StartCoroutine(InvokeArrowClickAfterTime(true, 0.1f));
        }

        /// <summary>
        /// Waits, then invokes the right arrow when forward and present; otherwise it invokes the
        /// left arrow if there is one, so a forward call without a right arrow goes left.
        /// </summary>
        IEnumerator InvokeArrowClickAfterTime(bool forward, float time)
        {
            yield return new WaitForSeconds(time);
            if (ScrollView)
            {
                if (forward && ScrollView.rightArrow)
                {
                    ScrollView.rightArrow.onClick.Invoke();
                }
                else if (ScrollView.leftArrow)
                {
                    ScrollView.leftArrow.onClick.Invoke();
                }
            }
        }

        public void SetGamesUIColorsDependingOnUserSubscribedOrNot()
        {
            // Source cells are recoloured as well, so their state is current when a play click
            // reaches them.
            for (int i = 0; i < prefabCells.Length; i++)
            {
                prefabCells[i].ReloadUIColors();
            }

            if (scrollerCells != null)
            {
                for (int i = 0; i < scrollerCells.Length; i++)
                {
                    scrollerCells[i].ReloadUIColors();
                }
            }
            else
            {
                // Before Initialize has collected the scroller cells, every cell in the scene is
                // searched for instead.
                GameSelectionScrollViewCell[] currentCells = FindObjectsOfType<GameSelectionScrollViewCell>();
                if (currentCells != null)
                {
                    for (int i = 0; i < currentCells.Length; i++)
                    {
                        currentCells[i].ReloadUIColors();
                    }
                }
            }


        }

        void LoadAddressableUIGames()
        {
            Debug.Log("started loading assets with label: " + uiInterfaceLabel.labelString);
            ELLEDEX.AddressablesManager.LoadAssets<GameObject>(uiInterfaceLabel, null, OnUIInterfacesInitialized);
        }


        void OnUIInterfacesInitialized(IAsyncOperation<IList<GameObject>> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                // On success the results are copied and the screen is built; on failure only an
                // error is logged and m_init stays false.
                m_appLocations = new List<GameObject>(op.Result);
                Initialize();
            }
            else
            {
                Debug.LogError("Failed to retrieve data from addressables");
            }
        }
        IEnumerator MovePlanets(int times, float waitTime)
        {
            WaitForSeconds wf = new WaitForSeconds(waitTime);
            int timesCounted = 0;
            while (timesCounted < times)
            {
                timesCounted++;
                ScrollView.GoToNextElement();
                yield return wf;
            }
        }

        #region // Delegate Callbacks

        void OnBeginDrag()
        {
            if (!m_init)
                return;
            // Keeps the index at drag start for comparison once the drag ends, and restarts the
            // timer.
            m_indexWhenStartedDragging = GameSelectionScrollView.CellIndex;

            m_dragging = true;
            m_timer = 0;
        }

        void OnEndDrag()
        {
            if (!m_init)
                return;
            m_dragging = false;
            StopCoroutine(OnEndDragAfterTime());
            StartCoroutine(OnEndDragAfterTime());
        }

        IEnumerator OnEndDragAfterTime()
        {
            yield return m_onEndDragTimeAfterCheck;

            if (m_indexWhenStartedDragging != GameSelectionScrollView.CellIndex)
                yield break;
        }
        #endregion


        /// <summary>
        /// Replaces the list reference; no cells or views are refreshed.
        /// </summary>
        public void AssignDataList(List<GameSelectionCellDto> cellData)
        {
            this.cellData = cellData;
        }

        public void InvokeCurrentCellOnPlayClicked()
        {
            // Same as OnPlayButtonClicked, but exceptions such as an index outside prefabCells are
            // logged instead of thrown.
            try
            {
                prefabCells[GameSelectionScrollView.CellIndex].OnSetVisible();
                prefabCells[GameSelectionScrollView.CellIndex].OnPlayButtonClicked();
            }
            catch(System.Exception e)
            {
                Debug.LogError("Error while calling OnPlayButtonClicked. Exception: " + e.Message);
            }
        }

        public GameSelectionScrollViewCell[] GetPrefabCells()
        {
            // Returns the field's array itself, so changes to its elements show here.
            return prefabCells;
        }
    }
}
