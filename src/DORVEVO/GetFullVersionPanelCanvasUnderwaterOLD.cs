/*
 * A CanvasTools panel that sells a full version plus three packs (winter, night, alien) and shows
 * each pack card in its bought state once owned. Start wires the buttons and subscribes to
 * IAPManager's static events, then fills prices right away if the store is initialized or later
 * through OnPurchaserInitialized. A pack click routes the purchase-completed event to UpdateUI,
 * which marks cards as bought, while a full-version click routes it to CloseGetFullVersionPanel.
 * Bought cards are also refreshed when the panel opens and when products are recovered. OnUpdate
 * pulses the full-version button at intervals, and OnDestroy removes the handlers from the static
 * events.
 */
using ELLEDEX;
using ELLEDEX.IAP;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DORVEVO
{

    public class GetFullVersionPanelCanvasUnderwaterOLD : CanvasTools
    {

        /// <summary>
        /// UI references for one pack card; SetUIToBought switches it from its for-sale layout to
        /// its owned layout.
        /// </summary>
        [System.Serializable]
        public class PackMenu
        {
            public Text title;

            public Button buyButton;

            public Text priceText;

            public SVGImporter.SVGImage backgroundImage;

            public RectTransform subtitle;

            public RectTransform icons;

            public RectTransform plusIconsImage;

            public RectTransform buyButtonGroup;

            public RectTransform titleBoughtPosition;

            public RectTransform iconsBoughtPosition;

            public RectTransform boughtStars;

            public Color boughtTitleColor = Color.white;

            public Color boughtBackgroundColor = Color.white;

            /// <summary>
            /// Moves the title and icons onto their bought anchor positions, recolors the title and
            /// background, and shows the stars; the purchase controls are then hidden or removed.
            /// </summary>
            public void SetUIToBought()
            {
                title.GetComponent<RectTransform>().position = titleBoughtPosition.position;
                title.color = boughtTitleColor;
                backgroundImage.color = boughtBackgroundColor;

                icons.position = iconsBoughtPosition.position;

                boughtStars.gameObject.SetActive(true);

                // In the editor during play mode the controls are only deactivated; in every other
                // case they are destroyed, and for buyButton only the Button component is
                // destroyed, leaving its GameObject in place.
                if (Application.isEditor && Application.isPlaying)
                {
                    subtitle.gameObject.SetActive(false);
                    buyButtonGroup.gameObject.SetActive(false);
                    plusIconsImage.gameObject.SetActive(false);
                    buyButton.gameObject.SetActive(false);
                }
                else
                {
                    Destroy(buyButtonGroup.gameObject);
                    Destroy(subtitle.gameObject);
                    Destroy(plusIconsImage.gameObject);
                    Destroy(buyButton);
                }
            }
        }

        [Header("Get Full Version Menu")]

        [SerializeField]
        private Button m_getFullVersionButton;

        [SerializeField]
        private Text m_fullProductPriceText;

        [SerializeField]
        private Text m_subtitlePriceText;

        [Header("Restore Purchases Menu")]

        [SerializeField]
        private Button m_restorePurchasesButton;

        [Header("Pack Menus")]

        [SerializeField]
        private PackMenu m_winterUI;

        [SerializeField]
        private PackMenu m_nightUI;

        [SerializeField]
        private PackMenu m_alienUI;

        /// <summary>
        /// Pulse settings: once m_timer reaches m_timeToBump seconds, the full-version button's
        /// graphic gets a scale tween with m_scaleMultiplier and m_scaleTweenTime, ping-ponged
        /// m_scaleLoopTimes times.
        /// </summary>
        [SerializeField]
        private float m_timeToBump = 4.0f;

        [SerializeField]
        private float m_scaleMultiplier = 1.2f;

        [SerializeField]
        private float m_scaleTweenTime = 0.15f;

        [SerializeField]
        private int m_scaleLoopTimes = 3;

        /// <summary>
        /// Seconds since the last pulse; OnEnable seeds it and OnUpdate resets it after each pulse.
        /// </summary>
        float m_timer;


        /// <summary>
        /// Registers this panel with UIManager when it wakes.
        /// </summary>
        public override void OnAwake( )
        {
            UIManager.Instance.SetGetFullVersionCanvas(this);
        }

        private void Start( )
        {
            // Stars start hidden, so they appear only through SetUIToBought.
            if (m_winterUI.boughtStars)
            {
                m_winterUI.boughtStars.gameObject.SetActive(false);
            }

            if (m_nightUI.boughtStars)
            {
                m_nightUI.boughtStars.gameObject.SetActive(false);
            }

            if (m_alienUI.boughtStars)
            {
                m_alienUI.boughtStars.gameObject.SetActive(false);
            }

            InitButton(m_getFullVersionButton, GetFullVersion);

            InitButton(m_winterUI.buyButton, GetWinterPack);

            InitButton(m_nightUI.buyButton, GetNightPack);

            InitButton(m_alienUI.buyButton, GetAlienPack);

            m_restorePurchasesButton.onClick.AddListener(RestorePurchases);

            // These IAPManager events are static, so OnDestroy has to remove each handler added
            // here.
            IAPManager.OnProductRecuperated += UpdateUIFromProductRecuperated;

            IAPManager.OnProductBoughtCallbackString += LogEventOnProductBought;
            IAPManager.OnProductCanceledCallback += LogEventOnProductCanceled;

            // Prices can only be read once the store is initialized; if it is not ready yet,
            // filling them waits for the OnPurchaserInitialized event.
            if (IAPManager.Instance != null && IAPManager.Instance.IsInitialized())
            {
                InitUIWithStoreData();
            }
            else
            {
                IAPManager.OnPurchaserInitialized += InitUIWithStoreData;
            }

            SetSortingOrder();
        }

        /// <summary>
        /// Seeding the timer with 3 brings the first pulse sooner: with the default m_timeToBump of
        /// 4, it comes about one second after the panel is enabled.
        /// </summary>
        private void OnEnable( )
        {
            m_timer = 3.0f;
        }

        public override void OnUpdate( )
        {
            // Without a button or target graphic there is nothing to scale, so the timer does not
            // advance.
            if (!m_getFullVersionButton || !m_getFullVersionButton.targetGraphic)
            {
                return;
            }

            m_timer += Time.deltaTime;

            if (m_timer >= m_timeToBump)
            {
                UnityEngine.Component component = m_getFullVersionButton.targetGraphic;
                Tween.LaunchScale(component.gameObject, m_scaleMultiplier, m_scaleTweenTime, null)
                    .setLoopPingPong(m_scaleLoopTimes)
                    .setEaseInOutSine();

                m_timer = 0.0f;
            }
        }

        private void OnDestroy( )
        {
            // The three purchase-completed removals run only while that event has subscribers; the
            // other two events are unsubscribed unconditionally.
            if (ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString != null)
            {
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= CloseGetFullVersionPanel;
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= UpdateUI;
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= LogEventOnProductBought;
            }

            IAPManager.OnProductRecuperated -= UpdateUIFromProductRecuperated;
            IAPManager.OnProductCanceledCallback -= LogEventOnProductCanceled;
        }

        protected override void OnPanelOpened( )
        {
            // Cards for packs bought before the panel opened are switched to their owned layout on
            // every open.
            if (IAP.IAPUnderwater.WinterProductBought)
            {
                m_winterUI.SetUIToBought();
            }
            if (IAP.IAPUnderwater.NightProductBought)
            {
                m_nightUI.SetUIToBought();
            }
            if (IAP.IAPUnderwater.AlienProductBought)
            {
                m_alienUI.SetUIToBought();
            }

            // Logs time spent on the screen that is still current and whether it counts as "game";
            // this must run before SetCurrentScreen below replaces it.
            GAManager.LogScreenTime(GAManagerUnderwater.ScreenTypeToScreenLogName(GAManager.Instance.CurrentScreen), GAManager.GetIsGameOrPanelFromScreenType(GAManager.Instance.CurrentScreen) == "game");

            GAManager.LogStartEvent("iappanel", true, true);

            GAManager.SetCurrentScreen(ScreenType.get_full_version_screen);
        }

        /// <summary>
        /// Closes the panel's analytics session and hands the current screen back to the one
        /// belonging to the scene.
        /// </summary>
        protected override void OnPanelClosed( )
        {
            GAManager.LogScreenTime("iappanel", false);
            GAManager.LogReturnEvent("iappanel", true, true);

            GAManager.SetCurrentScreenSameAsSceneScreen();
        }

        /// <summary>
        /// Each pack's price text comes from its product id, with "***" passed as the fallback
        /// string; the full-product price is filled the same way.
        /// </summary>
        private void InitUIWithStoreData( )
        {
            if (m_winterUI != null)
            {
                m_winterUI.priceText.text = IAPManager.Instance.GetLocalizedProductPriceString("cs_winter_product", "***");
            }
            if (m_alienUI != null)
            {
                m_alienUI.priceText.text = IAPManager.Instance.GetLocalizedProductPriceString("cs_alien_product", "***");
            }
            if (m_nightUI != null)
            {
                m_nightUI.priceText.text = IAPManager.Instance.GetLocalizedProductPriceString("cs_night_product", "***");
            }

            if (m_fullProductPriceText)
            {
                m_fullProductPriceText.text = IAPManager.Instance.GetLocalizedProductPriceString("cs_full_product", "***");
            }

            // The subtitle shows the sum of the three pack prices: for example, 1.99 + 2.99 + 0.99
            // gives 5.97, which GetPriceWithCurrencySymbol formats and which replaces the "***"
            // placeholder in the localized "IAP-FULLPACK-CTA2" text.
            if (m_subtitlePriceText)
            {
                Debug.Log("IAP - calculating three products price");
                decimal price = IAPManager.Instance.GetLocalizedProductPriceDecimal("cs_winter_product")
                                    + IAPManager.Instance.GetLocalizedProductPriceDecimal("cs_night_product")
                                    + IAPManager.Instance.GetLocalizedProductPriceDecimal("cs_alien_product");

                Debug.Log("IAP - price calculated is: " + price.ToString());

                string priceWithCurrencySymbol = IAPManager.Instance.GetPriceWithCurrencySymbol(price);

                Debug.Log("IAP - price with currency: " + priceWithCurrencySymbol);

                string subtitle = Localization.Get("IAP-FULLPACK-CTA2");
                Debug.Log("IAP - subtitle is: " + subtitle);

                string text = subtitle.Replace("***", priceWithCurrencySymbol);
                Debug.Log("IAP - subtitle text: " + text);

                m_subtitlePriceText.text = text;
            }
        }

        /// <summary>
        /// A missing button is logged with this panel's GameObject as context and skipped, so one
        /// unassigned reference does not stop the rest of Start.
        /// </summary>
        private void InitButton(Button button, UnityAction call)
        {
            if (button == null)
            {
                Debug.LogError("Button is null", gameObject);
                return;
            }

            button.onClick.AddListener(call);
        }

        /// <summary>
        /// While any pack is still unowned, closing the parents verification calculator returns the
        /// current screen to get_full_version_screen.
        /// </summary>
        private void SetCalculatorAction( )
        {
            if (!IAP.IAPUnderwater.AllProductsBought)
            {
                UIManager.ParentsVerificationTools.SetOnCloseCalculatorAction(() =>
                {
                    GAManager.SetCurrentScreen(ScreenType.get_full_version_screen);
                }
                );
            }
        }

        /// <summary>
        /// Logs the click and makes CloseGetFullVersionPanel, instead of UpdateUI, react to the
        /// next purchase completion, so a bought full version closes the panel.
        /// </summary>
        void GetFullVersion( )
        {
            if (IAPManager.Instance && IAPManager.Instance.IsInitialized())
            {
                GAManager.LogIAPEvent("click_cs_full_product");

                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= UpdateUI;
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString += CloseGetFullVersionPanel;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        /// <summary>
        /// The pack handlers do the opposite of GetFullVersion: UpdateUI replaces
        /// CloseGetFullVersionPanel, so a completed pack purchase marks its card instead of closing
        /// the panel.
        /// </summary>
        void GetWinterPack( )
        {
            if (IAPManager.Instance && IAPManager.Instance.IsInitialized())
            {
                SetCalculatorAction();

                GAManager.LogIAPEvent("click_cs_winter_product");

                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= CloseGetFullVersionPanel;
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString += UpdateUI;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        void GetNightPack( )
        {
            if (IAPManager.Instance && IAPManager.Instance.IsInitialized())
            {
                SetCalculatorAction();

                GAManager.LogIAPEvent("click_cs_night_product");

                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= CloseGetFullVersionPanel;
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString += UpdateUI;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        void GetAlienPack( )
        {
            if (IAPManager.Instance && IAPManager.Instance.IsInitialized())
            {
                SetCalculatorAction();

                GAManager.LogIAPEvent("click_cs_alien_product");

                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString -= CloseGetFullVersionPanel;
                ELLEDEX.IAP.IAPManager.OnProductBoughtCallbackString += UpdateUI;
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        /// <summary>
        /// Restoring goes through the parents verification calculator, which receives
        /// IAPManager.Instance.RestorePurchases as its action instead of having it called directly.
        /// </summary>
        void RestorePurchases( )
        {
            if (IAPManager.Instance && IAPManager.Instance.IsInitialized())
            {
                SetCalculatorAction();

                GAManager.LogIAPEvent("click_restorepurchase");
                UIManager.ParentsVerificationTools.OpenCalculator(IAPManager.Instance.RestorePurchases, null);
            }
            else
            {
                OnStoreNotPrepared();
            }
        }

        /// <summary>
        /// For example, product "cs_winter_product" is logged as
        /// "purchase_completed_cs_winter_product".
        /// </summary>
        public void LogEventOnProductBought(string productName)
        {
            GAManager.LogIAPEvent("purchase_completed_" + productName);
        }

        /// <summary>
        /// The reason comes before the product, so reason R and product P are logged as
        /// "purchase_canceled_R_P".
        /// </summary>
        public void LogEventOnProductCanceled(string productName, string reason)
        {
            GAManager.LogIAPEvent("purchase_canceled_" + reason + "_" + productName);
        }

        private void OnStoreNotPrepared( )
        {
            Debug.Log("Store note prepared!");
        }

        /// <summary>
        /// The bool argument is not read; the panel closes if all products are owned, and each
        /// owned pack's card is switched to its bought layout.
        /// </summary>
        void UpdateUIFromProductRecuperated(bool productRecuperated)
        {
            if (IAP.IAPUnderwater.AllProductsBought)
            {
                UIManager.GetFullVersionTools.Close();
            }
            if (IAP.IAPUnderwater.WinterProductBought)
            {
                m_winterUI.SetUIToBought();
            }
            if (IAP.IAPUnderwater.NightProductBought)
            {
                m_nightUI.SetUIToBought();
            }
            if (IAP.IAPUnderwater.AlienProductBought)
            {
                m_alienUI.SetUIToBought();
            }
        }

        /// <summary>
        /// Matching uses Contains, so any id that includes a pack's product id marks that card;
        /// afterwards the panel closes if every product is now owned.
        /// </summary>
        void UpdateUI(string definitionId)
        {
            Debug.Log("Updating Get Full Versions UI with new product bought");

            if (definitionId.Contains("cs_winter_product"))
            {
                m_winterUI.SetUIToBought();
            }
            if (definitionId.Contains("cs_night_product"))
            {
                m_nightUI.SetUIToBought();
            }
            if (definitionId.Contains("cs_alien_product"))
            {
                m_alienUI.SetUIToBought();
            }

            if (IAP.IAPUnderwater.AllProductsBought)
            {
                UIManager.GetFullVersionTools.Close();
            }
        }

        /// <summary>
        /// The product id is not read; any completed purchase routed here closes the panel with
        /// true.
        /// </summary>
        private void CloseGetFullVersionPanel(string productId)
        {
            Debug.Log("called close get full version panel");
            UIManager.GetFullVersionTools.Close(true);
        }
    }

}
