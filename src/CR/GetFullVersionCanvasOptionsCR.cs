/*
 * Drives the full-version purchase panel. On start it sets the price label, then wires the buy and
 * restore buttons. This wiring happens at once if the IAP manager is already initialized, or later
 * through its initialization event. The panel registers itself with the purchaser and UI manager,
 * then destroys its own object for premium users. Otherwise it adds its CanvasGroup as a blocking
 * panel, which OnDestroy removes again. During sales the label shows the normal price struck
 * through beside the sale price, and the sales badge pulses in a looping scale tween.
 */
using ELLEDEX.IAP;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;
using CR.Managers;
using Polyglot;

namespace CR {
    //--------------------------------------------------------------
    /// <summary>
    /// Get full version canvas options
    /// </summary>
    public class GetFullVersionCanvasOptionsCR : CanvasTools {

        [Header("Canvas")]
        public Text titleText;
        public RawImage backgroundImage;
        public Image backgroundColor;
        public SVGImage subtitleImage;
        public Image salesImage;

        [Header("Buy")]
        public Button buyButton;
        public Text priceText;
        public Image buyButtonImage;

        [Header("Restore")]
        public Button restoreButton;
        public Text restoreText;

        /// <summary>
        /// Set once the sales pulse is launched, so enabling the object again does not start a
        /// second looping tween on the same RectTransform.
        /// </summary>
        private bool salesImageTweenInit;

        //------------------------------------------------------
        // Start()
        //------------------------------------------------------
        private void Start() {

            // Localized label text that stays in place until InitUI writes a store price over it.
            if (Localization.KeyExist("PARENTS-GETFULL")) {
                priceText.text = Localization.Get("PARENTS-GETFULL");
            }

            if (!Singleton<IAPManager>.Instance.IsInitialized()) {
                IAPManager.OnPurchaserInitialized += InitUI;
            }
            else {
                InitUI();
            }

            if (IAPPurchaserRoadworks.Instance) {
                IAPPurchaserRoadworks.Instance.SetCanvasOptions(this);
            }

            // These registrations run before the premium check, so they happen even when the
            // object is destroyed right after.
            Singleton<ELLEDEX.UIManager>.Instance.SetGetFullVersionCanvas(this);

            if (IAPPurchaserRoadworks.IsPremiumUser) {
                Destroy(gameObject);
                return;
            }

            if (XMLSerializationManager.Instance != null && XMLSerializationManager.Instance.SalesCalculated && XMLSerializationManager.Instance.InSales) {
                XMLSerializationManager.Instance.OnSceneLoaded();
            }

            BlockingCanvasRoadworksManager.AddPanel(GetComponent<CanvasGroup>());
        }

        private void OnEnable() {
            if (!salesImageTweenInit && XMLSerializationManager.Instance != null && XMLSerializationManager.Instance.InSales && salesImage != null) {
                // Scales the badge to 85% of its current scale over 1 second after a 0.2 s delay,
                // ping-ponging endlessly (-1 loops). For example, a scale of 1 pulses between 1
                // and 0.85.
                ELLEDEX.Tween.Launch(LeanTween.scale(salesImage.GetComponent<RectTransform>(), salesImage.GetComponent<RectTransform>().localScale * 0.85f, 1.0f).setLoopPingPong(-1).setEase(LeanTweenType.easeInOutSine).setDelay(0.2f));
                salesImageTweenInit = true;
            }
        }

        private void OnDestroy() {
            BlockingCanvasRoadworksManager.RemovePanel(GetComponent<CanvasGroup>());
        }

        //------------------------------------------------------
        // NeedRestoreButton()
        //------------------------------------------------------
        private bool NeedRestoreButton() {
            // Always false, so InitUI keeps the restore button hidden while still wiring its
            // listener.
            return false;
        }
        //------------------------------------------------------
        // OnRestoreButtonClicked()
        //------------------------------------------------------
        public void OnRestoreButtonClicked() {
            Singleton<IAPManager>.Instance.RestorePurchases();
        }
        //------------------------------------------------------
        // InitUI()
        //------------------------------------------------------
        public void InitUI() {
            if (restoreButton) {
                restoreButton.gameObject.SetActive(NeedRestoreButton());
                // Clearing first keeps repeated InitUI calls from stacking duplicate restore
                // handlers.
                restoreButton.onClick.RemoveAllListeners();
                restoreButton.onClick.AddListener(OnRestoreButtonClicked);
            }
            if (buyButton) {
                buyButton.onClick.AddListener(IAPPurchaserRoadworks.Instance.OpenCalculatorAndSetToBuyProduct);
            }
            if (priceText) {
                if (XMLSerializationManager.Instance == null || !XMLSerializationManager.Instance.InSales) {
                    // "***" is the default returned when no price is available, and the check
                    // below uses it to fall back to the localized label.
                    string localizedProductPriceString = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("full_product", "***");

                    priceText.text = localizedProductPriceString;
                    if (priceText.text.Equals("***")) {
                        if (Localization.KeyExist("PARENTS-GETFULL")) {
                            priceText.text = Localization.Get("PARENTS-GETFULL");
                        }
                    }
                } else {
                    string normalString = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("full_product", "***");
                    string salePriceString = Singleton<IAPManager>.Instance.GetLocalizedProductPriceString("full_product_sales", "***");
                    // Example: "$4.99" becomes each character followed by U+0336, which renders as
                    // struck-through text.
                    string normalStringStrike = StrikeThrough(normalString);

                    priceText.text = normalStringStrike + " / " + salePriceString;
                    // If either price is missing, the combined label would contain "***". It is
                    // then replaced by the localized label or, without that key, by "***" alone.
                    if (normalString.Equals("***") || salePriceString.Equals("***")) {
                        if (Localization.KeyExist("PARENTS-GETFULL")) {
                            priceText.text = Localization.Get("PARENTS-GETFULL");
                        }
                        else {
                            priceText.text = "***";
                        }
                    }
                }
            }
        }

        //------------------------------------------------------
        // StrikeThrough()
        //------------------------------------------------------
        public static string StrikeThrough(string s) {
            // Builds the result by appending each character and then the combining stroke overlay
            // U+0336. For example, "12" yields 1, U+0336, 2, U+0336 (length 4), and an empty input
            // returns an empty string.
            string strikethrough = string.Empty;
            foreach (char c in s) {
                strikethrough = string.Concat(strikethrough, c);
                strikethrough = string.Concat(strikethrough, '\u0336');
            }
            return strikethrough;
        }
    }
}
