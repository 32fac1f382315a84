/*
 * Runs an in-app purchase storefront canvas: a full-version button, a row of category tabs built
 * from a catalogue asset, and a scrollable list of that category's product buttons. On awake it
 * registers itself with the UI manager and as the IAP manager's purchase handler, deferring either
 * step to the singleton's initialization event when that instance does not exist yet. Start builds
 * the tabs and simulates a click on the first, and every tab click restarts one coroutine that
 * releases the previous category's icons, fades out, reuses or spawns product buttons, initializes
 * them in turn and fades back in. Completed purchases refresh the visible buttons, and purchase
 * and cancel callbacks are forwarded to analytics.
 */
using DG.Tweening;
using ELLEDEX;
using ELLEDEX.Functions;
using ELLEDEX.IAP;
using MM.Interfaces;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
public class GetFullVersionCanvasWithEvraLioWorld : CanvasTools, IIapAppHandler
{
    #region inspector
    [Header("Catalogue")]
    public IAPGameProductsListScriptableObject IAPCatalogue;
    [Header("Panel Rerences")]
    public IAPButtonBehaviour getFullVersionButton;
    public RectTransform evraLioWorldBigRatioPanel;
    public RectTransform evraLioWorldSmallRatioPanel;
    public Button[] evraLioWorldButtons; 
    public Button restorePurchasesButton;
    /// <summary>
    /// Faded out and back in around a product rebuild when fading is on; otherwise deactivated
    /// during the rebuild and reactivated afterwards.
    /// </summary>
    public CanvasGroup fadeCanvasGroup;
    /// <summary>
    /// Cloned once for each catalogue category flagged withStar.
    /// </summary>
    public GameObject starPrefab;
    public Transform categoriesParent;
    public IAPCategorySelector categorySelectorButtonPrefab;
    public Transform productsParent;
    public ScrollRect productsScroller;
    public IAPButtonBehaviour productElementPrefab;
    [Header("Params")]
    public bool fadeCategories;
    [Range(0f, 1f)]
    public float categoriesChangeFadeTime = 0.15f;
    [Header("Read Only")]
    public IAPCategorySelector currentCategorySelector;
    #endregion

    #region privateVariables
    private IAPCategorySelector[] m_categorySelectors;
    private IAPButtonBehaviour[] m_productObjects;
    private WaitForSeconds m_wfs;
    [SerializeField]
    private List<GameObject> m_stars = new List<GameObject>();
    /// <summary>
    /// -1 means no category's icons are loaded, so ReleaseAddressableIcons has nothing to release.
    /// </summary>
    private int m_lastCategoryIndex = -1;
    /// <summary>
    /// Set only at the end of InitCategories, so OnEnable does not click into the selector array
    /// before Start has built it.
    /// </summary>
    private bool m_categoriesInitialized = false;
    private Coroutine m_categoryClickedRoutine;
    #endregion

    /// <summary>
    /// Each registration runs now if its singleton already exists, otherwise once that singleton
    /// reports it is initialized.
    /// </summary>
    public override void OnAwake()
    {
        if(UIManager.Instance)
        {
            SetThisAsGetFullVersionPanel();
        }
        else
        {
            UIManager.OnInitializedSingleton += SetThisAsGetFullVersionPanel;
        }

        if (IAPManager.Instance)
        {
            SetThisAsIAPHandler();
        }
        else
        {
            IAPManager.OnInitializedSingleton += SetThisAsIAPHandler;
        }
    }

    private void Start()
    {
        Init();
        // These subscriptions are removed again in OnDestroy.
        IAPManager.OnProductBoughtCallbackString += LogEventOnProductBought;
        IAPManager.OnProductCanceledCallback += LogEventOnProductCanceled;
    }

    public void Init()
    {
        if (IAPCatalogue != null)
        {        
            if(fadeCategories)
            {
                // Cached only when fading is enabled at this point; the coroutine later skips the
                // fade whenever this stays null.
                m_wfs = new WaitForSeconds(categoriesChangeFadeTime);
            }
            InitCategories();

            // Force first category click
            m_categorySelectors[0].button.onClick.Invoke();
        }
        else
        {
            Debug.LogError("PLEASE ASSIGN A IAP CATALOGUE TO SHOW GET FULL VERSION PANEL");
            Close();
        }

        if(restorePurchasesButton)
        {
            // Reads IAPManager.Instance directly, so the manager must exist by the time Init runs.
            restorePurchasesButton.onClick.AddListener(IAPManager.Instance.RestorePurchases);
        }
    }

    private void OnEnable()
    {
        if (IAPCatalogue != null)
        {
            if (m_categoriesInitialized)
            {
                // Each re-enable reopens the first category, which rebuilds the product list from
                // scratch.
                m_categorySelectors[0].button.onClick.Invoke();
            }
        }
        else
        {
            Debug.LogError("PLEASE ASSIGN A IAP CATALOGUE TO SHOW GET FULL VERSION PANEL");
            Close();
        }

        // Activate Desired Ratio Canvas
        bool isRatioUltraWide = ScreenInfo.GetAspectRatio() > 1.55f;

        if (isRatioUltraWide)
        {
            evraLioWorldBigRatioPanel.gameObject.SetActive(true);
            evraLioWorldSmallRatioPanel.gameObject.SetActive(false);
        }
        else
        {
            evraLioWorldBigRatioPanel.gameObject.SetActive(false);
            evraLioWorldSmallRatioPanel.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        // Icons are released whenever the canvas is hidden, and reloaded by the next category
        // rebuild.
        ReleaseAddressableIcons();
    }

    private void OnDestroy()
    {
        IAPManager.OnProductBoughtCallbackString -= LogEventOnProductBought;
        IAPManager.OnProductCanceledCallback -= LogEventOnProductCanceled;
        if (IAPManager.Instance != null)
        {
            // Clears the handler slot that SetThisAsIAPHandler filled.
            IAPManager.Instance.IAPHandler = null;
        }
    }

    /// <summary>
    /// Clears every button's sprite reference first, then asks each product of the last shown
    /// category to release its icon asset. It returns true when a category had been loaded and
    /// false when nothing was; the category coroutine waits one frame after a true result.
    /// </summary>
    public bool ReleaseAddressableIcons()
    {
        if (m_lastCategoryIndex != -1)
        {
            if (m_productObjects != null)
            {
                for (int i = 0; i < m_productObjects.Length; i++)
                {
                    if (m_productObjects[i] != null && m_productObjects[i].iconImage != null)
                    {
                        m_productObjects[i].iconImage.sprite = null;
                    }
                }
            }

            int count = IAPCatalogue.categories[m_lastCategoryIndex].products.Count;
            for (int i = 0; i < count; i++)
            {
                IAPCatalogue.categories[m_lastCategoryIndex].products[i].ReleaseIconAsset();
            }
            return true;
        }
        return false;
    }

    private void InitCategories()
    {
        // Existing children of the categories parent are reused as selectors before any new ones
        // are instantiated.
        int count = categoriesParent.childCount;
        m_categorySelectors = new IAPCategorySelector[IAPCatalogue.categories.Length];

        int configCategoriesLength = IAPCatalogue.categories.Length;

        // DESTROY OLD STARS
        if (m_stars != null)
        {
            int m_starsCount = m_stars.Count;
            // Walking backwards keeps RemoveAt from shifting entries that are still to be visited.
            for (int i = m_starsCount - 1; i >= 0; i--)
            {
                Destroy(m_stars[i]);
                m_stars.RemoveAt(i);
            }
        }

        for (int i = 0; i < configCategoriesLength; i++)
        {
            if (i < count)
            {
                m_categorySelectors[i] = categoriesParent.GetChild(i).GetComponent<IAPCategorySelector>();
                categoriesParent.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                m_categorySelectors[i] = Instantiate(categorySelectorButtonPrefab);
                m_categorySelectors[i].transform.SetParent(categoriesParent);
                m_categorySelectors[i].transform.SetAsLastSibling();
            }

            m_categorySelectors[i].gfvc = this;
            m_categorySelectors[i].index = i;
            m_categorySelectors[i].text.text = IAPCatalogue.categories[i].categoryId;
            m_categorySelectors[i].categoryToOpen = IAPCatalogue.categories[i];
            m_categorySelectors[i].OnCategorySelected += OnCategoryClicked;
            // Only the last tab hides its separator: with three categories, indices 0 and 1 show
            // one and index 2 does not.
            m_categorySelectors[i].separator.SetActive(i != configCategoriesLength - 1);
        }

        for (int i = 0; i < m_categorySelectors.Length; i++)
        {
          if(m_categorySelectors[i].categoryToOpen.withStar)
            {
                RectTransform star = Instantiate(starPrefab).GetComponent<RectTransform>();
                star.SetParent(m_categorySelectors[i].transform);
                // Fixed offset from the selector's pivot, applied while the star is still the
                // selector's child.
                star.anchoredPosition = new Vector2(-21, -8);
                star.gameObject.SetActive(true);
                float angle = DataManager.GetRandomRange(0, 360);
                star.transform.eulerAngles = new Vector3(0, 0, angle);
                // Turns a full circle over 5 seconds and back again, looping forever.
                star.DORotate(new Vector3(0, 0, angle + 360), 5, RotateMode.FastBeyond360)
                    .SetEase(Ease.InOutQuad)
                    .SetLoops(-1, LoopType.Yoyo);
                m_stars.Add(star.gameObject);
            }
        }
        // Reparenting is deferred to the next frame by the coroutine below.
        StartCoroutine(ReplaceStarsParent());

        // Surplus pooled selectors beyond the catalogue's category count are hidden, not
        // destroyed.
        for (int i = configCategoriesLength; i < count; i++)
        {
            categoriesParent.GetChild(i).gameObject.SetActive(false);
        }

        m_categoriesInitialized = true;
    }

    /// <summary>
    /// After one frame, moves every star under the scene root while keeping its world position, and
    /// makes it the last sibling so it draws on top.
    /// </summary>
    IEnumerator ReplaceStarsParent()
    {
        yield return null;

        int count = m_stars.Count;
        for (int i = 0; i < count; i++)
        {
            m_stars[i].transform.SetParent(transform.root, true);
            m_stars[i].transform.SetAsLastSibling();
        }
    }


    /// <summary>
    /// Deselects the other tabs, releases the old icons, then rebuilds the product list for the
    /// current selector's category. Yields between steps, so a later click can stop it partway
    /// through.
    /// </summary>
    IEnumerator OnCategoryClickedCR()
    {
        if (currentCategorySelector)
        {
            for (int i = 0; i < m_categorySelectors.Length; i++)
            {
                if (m_categorySelectors[i] != currentCategorySelector)
                {
                    m_categorySelectors[i].SetSelectedFeedback(false);
                }
            }

            // When icons were released, waits a frame before loading the new category's icons.
            bool alreadyReleased = ReleaseAddressableIcons();
            if (alreadyReleased)
            {
                yield return null;
            }

            int currentCatIndex = currentCategorySelector.index;
            int goCount = productsParent.childCount;
            int productsCount = IAPCatalogue.categories[currentCatIndex].products.Count;
            m_productObjects = new IAPButtonBehaviour[productsCount];

            // Recorded before any later yield, so the next release targets this category even if
            // the coroutine is stopped during the rebuild.
            m_lastCategoryIndex = currentCatIndex;

            // Fading needs both the flag and the wait cached in Init; switching the flag on later
            // still takes the instant path.
            if (fadeCategories && m_wfs != null)
            {
                fadeCanvasGroup.DOFade(0, categoriesChangeFadeTime).SetEase(Ease.InSine);

                yield return m_wfs;
            }
            else
            {
                fadeCanvasGroup.gameObject.SetActive(false);
            }

            // Deactivate unused Objects
            for (int i = productsCount; i < goCount; i++)
            {
                productsParent.GetChild(i).gameObject.SetActive(false);
            }

            // The full-version button is initialized before any category product.
            yield return getFullVersionButton.Initialize(IAPCatalogue.fullProduct);

            for (int i = 0; i < productsCount; i++)
            {
                // Buttons already under the products parent are reused in order; any extra
                // products get a new instance of the prefab.
                if (i < goCount)
                {
                    m_productObjects[i] = productsParent.GetChild(i).GetComponent<IAPButtonBehaviour>();
                    productsParent.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    m_productObjects[i] = Instantiate(productElementPrefab);
                    m_productObjects[i].transform.SetParent(productsParent);
                    m_productObjects[i].transform.SetAsLastSibling();
                }

                // Products are initialized one after another, each waiting for the previous
                // initialization to finish.
                yield return m_productObjects[i].Initialize(IAPCatalogue.categories[currentCatIndex].products[i]);
            }

            // A vertical position of 1 scrolls the list back to its top.
            productsScroller.verticalNormalizedPosition = 1;
            fadeCanvasGroup.gameObject.SetActive(true);
            if (fadeCategories)
            {
                fadeCanvasGroup.DOFade(1, categoriesChangeFadeTime).SetEase(Ease.OutSine);
            }
        }
    }

    /// <summary>
    /// Stopping the running rebuild keeps two category loads from interleaving on the same buttons.
    /// </summary>
    private void OnCategoryClicked()
    {
        if (m_categoryClickedRoutine != null)
        {
            StopCoroutine(m_categoryClickedRoutine);
        }
        m_categoryClickedRoutine = StartCoroutine(OnCategoryClickedCR());
    }

    #region analytics
    /// <summary>
    /// Called when a product has been bought in current get_full_version canvas
    /// </summary>
    /// <param name="productName">productId which has been bought</param>
    public void LogEventOnProductBought(string productName)
    {
        GAManager.LogIAPEvent("purchase_completed_" + productName);
    }

    /// <summary>
    /// Called when a product purchase has been canceled in current get_full_version canvas
    /// </summary>
    /// <param name="productName">productId whose purchase has been canceled</param>
    public void LogEventOnProductCanceled(string productName, string reason)
    {
        // A cancel with reason "user" for product "pack" logs "purchase_canceled_user_pack".
        GAManager.LogIAPEvent("purchase_canceled_" + reason + "_" + productName);
    }
    /// <summary>
    /// Called when a restore purchase has been performed.
    /// </summary>
    public void OnProductRecuperated()
    {
        GAManager.LogIAPEvent("restorepurchase_completed");
    }
    #endregion

    #region IIapAppHandler implementation
    /// <summary>
    /// Registers the catalogue's products with the purchasing builder, and adds nothing when no
    /// catalogue is assigned.
    /// </summary>
    public void AddProductsToBuilder(ConfigurationBuilder builder)
    {
        if (IAPCatalogue)
        {
            IAPCatalogue.AddProductsToBuilder(builder);
        }
    }

    /// <summary>
    /// Refreshes the product buttons once a purchase has completed
    /// </summary>
    /// <param name="p">Bought product</param>
    public bool OnProductBoughtComplete(Product p)
    {
        // Lets the full-version button and each shown product button update their look for the new
        // purchase state; returns true afterwards.
        getFullVersionButton.SetUIDependingOnProductBought();
        for (int i = 0; i < m_productObjects.Length; i++)
        {
            if (m_productObjects[i] != null)
            {
                m_productObjects[i].SetUIDependingOnProductBought();
            }
        }

        return true;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {

    }

#endregion

    #region ISingleton implementation
    private void SetThisAsIAPHandler()
    {
        // Points the IAP manager's handler at this canvas so its purchase callbacks reach the
        // methods above.
        IAPManager.Instance.IAPHandler = this;
    }
    private void SetThisAsGetFullVersionPanel()
    {
        UIManager.Instance.SetGetFullVersionCanvas(this);
    }
    #endregion
}
