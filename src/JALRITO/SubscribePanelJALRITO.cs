/*
 * Drives the purchase panel for three plans, monthly, annual and lifetime: it wires every button
 * to a purchase, policy, link or restore action, fills price placeholders in the plan texts from
 * the store, and switches each plan between its buy buttons and its subscribed markers. OnAwake
 * hides all subscribed markers and hooks the subscription events, and Start registers for
 * localization, keeps only one panel as the full-version canvas and adds the click listeners.
 * Prices are written when the purchaser is initialized, either right away from OnEnable and
 * OnLocalize or later through the purchaser-initialized event. Product flags stored in PlayerPrefs
 * pick which plan is shown as owned, and OnDestroy removes the event handlers again.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using Polyglot;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using ELLEDEX;
using ELLEDEX.IAP;
using System;

namespace JALRITO {
    /// <summary>
    /// Implements ILocalize so that, once registered in Start, Localization can call OnLocalize and
    /// the price texts are refilled.
    /// </summary>
    public class SubscribePanelJALRITO : CanvasTools, ILocalize
    {
        [Header("Subscription References")]
        public Button[] monthlyButtons;
        /// <summary>
        /// Markers shown in place of the monthly buttons once the monthly plan is owned; hidden in
        /// OnAwake and at the start of every UI update.
        /// </summary>
        public RectTransform[] monthlySubscribedRT;
        /// <summary>
        /// Each text is either a literal containing priceKey or a localization key wrapped in
        /// square brackets; ReloadPriceTexts replaces priceKey with the monthly store price.
        /// </summary>
        public Text[] monthlyTexts;

        public Button[] annualButtons;
        public RectTransform[] annualSubscribedRT;
        /// <summary>
        /// Annual texts take two placeholders: annualPriceTotalKey becomes the yearly store price,
        /// and priceKey becomes that price divided by twelve.
        /// </summary>
        public Text[] annualTexts;

        public Button[] lifetimeButtons;
        public RectTransform[] lifetimeSubscribedRT;
        /// <summary>
        /// Lifetime texts are used as literals only; bracketed keys are not looked up for them,
        /// only priceKey is replaced.
        /// </summary>
        public Text[] lifetimeTexts;

        /// <summary>
        /// Emptied at the start of every price reload.
        /// </summary>
        public Text[] infoTexts;

        [Header("Other Buttons")]
        public Button[] privacyPolicyButtons;
        public Button[] termsOfUseButtons;
        public Button[] learnMoreButtons;
        public Button[] restorePurchasesButtons;

        /// <summary>
        /// Shows the join-now label once the PlayerPrefs flag free_trial_finished is 1, and the
        /// trial label otherwise.
        /// </summary>
        public Text[] freeTrialTexts;

        [Header("Params")]
        public string priceKey = "***";
        public string annualPriceTotalKey = "---"; // for example 29.99$
        public string fallbackKey = "***";
        public string infoTextMonthKey = "[price-month]";
        public string infoTextYearKey = "[price-year]";

        public override void OnAwake()
        {
            // Order 10 draws this canvas above canvases with a lower order in the same sorting
            // layer.
            base.GetComponent<Canvas>().sortingOrder = 10;

            // Markers start hidden so no plan appears owned before a subscription event or
            // OnEnable says so.
            for (int i = 0; i < monthlySubscribedRT.Length; i++)
            {
                monthlySubscribedRT[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < annualSubscribedRT.Length; i++)
            {
                annualSubscribedRT[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < lifetimeSubscribedRT.Length; i++)
            {
                lifetimeSubscribedRT[i].gameObject.SetActive(false);
            }

            // Both events refresh the plans through an UpdateUIDependingOnSubscriptions overload
            // picked by each event's delegate type; the parameterless one resets every plan to
            // buyable.
            IAPEvraLioWorld.OnSubscribed += UpdateUIDependingOnSubscriptions;
            IAPEvraLioWorld.OnSubscriptionsNotFoundCallback += UpdateUIDependingOnSubscriptions;
        }

        void Start()
        {
            // Pairs with the removal in OnDestroy, which also runs when this copy is destroyed
            // just below.
            Localization.Instance.AddOnLocalizeEvent(this);

            // If another panel is already registered as the full-version canvas, this copy removes
            // itself so only the first stays in use.
            if (UIManager.Instance != null && UIManager.GetFullVersionTools != null && UIManager.GetFullVersionTools != this)
            {
                Destroy(gameObject);
                return;
            }

            // When UIManager does not exist yet, registration waits for its initialization event.
            if (UIManager.Instance != null)
            {
                SetThisAsGetFullVersionPanel();
            }
            else
            {
                UIManager.OnInitializedSingleton += SetThisAsGetFullVersionPanel;
            }

            #region Add click listeners
            // Listeners are added only here, and Start runs once per instance, so they are not
            // doubled when the panel is re-enabled.
            if (monthlyButtons != null)
            {
                for (int i = 0; i < monthlyButtons.Length; i++)
                {
                    monthlyButtons[i].onClick.AddListener(BuyMonthlySubscription);
                }
            }
            if (annualButtons != null)
            {
                for (int i = 0; i < annualButtons.Length; i++)
                {
                    annualButtons[i].onClick.AddListener(BuyAnnualSubscription);
                }
            }
            if (lifetimeButtons != null)
            {
                for (int i = 0; i < lifetimeButtons.Length; i++)
                {
                    lifetimeButtons[i].onClick.AddListener(BuyLifetimeSubscription);
                }
            }

            if (privacyPolicyButtons != null)
            {
                for (int i = 0; i < privacyPolicyButtons.Length; i++)
                {
                    privacyPolicyButtons[i].onClick.AddListener(OpenPrivacyPolicy);
                }
            }
            if (termsOfUseButtons != null)
            {
                for (int i = 0; i < termsOfUseButtons.Length; i++)
                {
                    termsOfUseButtons[i].onClick.AddListener(OpenTermsOfUse);
                }
            }
            if (learnMoreButtons != null)
            {
                for (int i = 0; i < learnMoreButtons.Length; i++)
                {
                    learnMoreButtons[i].onClick.AddListener(OpenLearnMore);
                }
            }
            if (restorePurchasesButtons != null)
            {
                for (int i = 0; i < restorePurchasesButtons.Length; i++)
                {
                    restorePurchasesButtons[i].onClick.AddListener(RestorePurchases);
                }
            }
            #endregion

            // On the first enable OnEnable runs before Start, so this handler only matters when
            // the store was still initializing at that point.
            if (!IAPManager.PurchaserIsInitialized())
            {
                IAPManager.OnPurchaserInitialized += ReloadPriceTexts;
            }

            for (int i = 0; i < freeTrialTexts.Length; i++)
            {
                freeTrialTexts[i].text = PlayerPrefs.GetInt("free_trial_finished", 0) == 1 ? Localization.Get("SUBSCRIPTION-BUTTON-JOIN-NOW") : Localization.Get("SUBSCRIPTION-BUTTON-7D-TEST");
            }
        }

        void OnEnable()
        {
            if (IAPManager.PurchaserIsInitialized())
            {
                ReloadPriceTexts();
            }

            // If the player is subscribed, call UpdateUIDependingOnSubscriptions method to update depending on what he has subscribed to jalrito_lifetime1 or jalrito_sub_monthly1 or jalrito_sub_year1
            if (IAPEvraLioWorld.IsSubscribed)
            {
                // Flags are checked in the order lifetime, monthly, yearly, so lifetime wins if
                // several are set; with none set the empty id leaves every plan buyable.
                string subProductId = string.Empty;

                if (PlayerPrefs.GetInt("jalrito_lifetime1") == 1)
                {
                    subProductId = "jalrito_lifetime1";
                }
                else if (PlayerPrefs.GetInt("jalrito_sub_monthly1") == 1)
                {
                    subProductId = "jalrito_sub_monthly1";
                }
                else if (PlayerPrefs.GetInt("jalrito_sub_year1") == 1)
                {
                    subProductId = "jalrito_sub_year1";
                }

                UpdateUIDependingOnSubscriptions(subProductId);
            }
            // The first child is switched on each time the panel is enabled.
            transform.GetChild(0).gameObject.SetActive(true);
        }

        void OnDestroy()
        {
            IAPEvraLioWorld.OnSubscribed -= UpdateUIDependingOnSubscriptions;
            if (IAPEvraLioWorld.OnSubscriptionsNotFoundCallback != null)
            {
                IAPEvraLioWorld.OnSubscriptionsNotFoundCallback -= UpdateUIDependingOnSubscriptions;
            }
            Localization.Instance.RemoveOnLocalizeEvent(this);
        }

        void SetThisAsGetFullVersionPanel()
        {
            UIManager.Instance.SetGetFullVersionCanvas(this);
        }

        /// <summary>
        /// An empty id skips the owned branch, so this resets all plans to buyable.
        /// </summary>
        void UpdateUIDependingOnSubscriptions()
        {
            UpdateUIDependingOnSubscriptions(string.Empty);
        }

        /// <summary>
        /// Works in two passes: every buy button is shown and every marker hidden, then the owned
        /// plan, if any, turns its buttons off and its markers on. Example: jalrito_sub_year1 hides
        /// the annual buttons, shows the annual markers and removes the local monthly record.
        /// </summary>
        void UpdateUIDependingOnSubscriptions(string productId)
        {

            // Disable all subscribed visual feedback
            // Show all subscriptions as available to subscribe
            #region All default
            for (int i = 0; i < monthlyButtons.Length; i++)
            {
                if (monthlyButtons[i] != null)
                {
                    monthlyButtons[i].gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < annualButtons.Length; i++)
            {
                if (annualButtons[i] != null)
                {
                    annualButtons[i].gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < lifetimeButtons.Length; i++)
            {
                if (lifetimeButtons[i] != null)
                {
                    lifetimeButtons[i].gameObject.SetActive(true);
                }
            }

            for (int i = 0; i < monthlySubscribedRT.Length; i++)
            {
                if (monthlySubscribedRT[i] != null)
                {
                    monthlySubscribedRT[i].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < annualSubscribedRT.Length; i++)
            {
                if (annualSubscribedRT[i] != null)
                {
                    annualSubscribedRT[i].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < lifetimeSubscribedRT.Length; i++)
            {
                if (lifetimeSubscribedRT[i] != null)
                {
                    lifetimeSubscribedRT[i].gameObject.SetActive(false);
                }
            } 
            #endregion

            // Setting subscribed or all subscriptions enabled to subscribe if the product id is empty
            if (!string.IsNullOrEmpty(productId))
            {
                if (productId == "jalrito_sub_monthly1")
                {
                    for (int i = 0; i < monthlyButtons.Length; i++)
                    {
                        monthlyButtons[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < monthlySubscribedRT.Length; i++)
                    {
                        monthlySubscribedRT[i].gameObject.SetActive(true);
                    }

                    // Only one subscription is active at a time, so the other one is removed locally
                    IAPManager.RemoveLocalSubscription("jalrito_sub_year1");
                }
                else if (productId == "jalrito_sub_year1")
                {
                    for (int i = 0; i < annualButtons.Length; i++)
                    {
                        annualButtons[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < annualSubscribedRT.Length; i++)
                    {
                        annualSubscribedRT[i].gameObject.SetActive(true);
                    }

                    IAPManager.RemoveLocalSubscription("jalrito_sub_monthly1");
                }
                else if (productId == "jalrito_lifetime1")
                {
                    // Lifetime also hides the monthly and annual buttons while their markers stay
                    // off, and both local recurring records are removed.
                    for (int i = 0; i < lifetimeButtons.Length; i++)
                    {
                        lifetimeButtons[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < lifetimeSubscribedRT.Length; i++)
                    {
                        lifetimeSubscribedRT[i].gameObject.SetActive(true);
                    }

                    for (int i = 0; i < monthlyButtons.Length; i++)
                    {
                        monthlyButtons[i].gameObject.SetActive(false);
                    }
                    for (int i = 0; i < annualButtons.Length; i++)
                    {
                        annualButtons[i].gameObject.SetActive(false);
                    }

                    IAPManager.RemoveLocalSubscription("jalrito_sub_year1");
                    IAPManager.RemoveLocalSubscription("jalrito_sub_monthly1");
                }
            }

            // Re-reads free_trial_finished on every update, so the labels match the flag as it is
            // when the event arrives.
            for (int i = 0; i < freeTrialTexts.Length; i++)
            {
                if (freeTrialTexts[i] != null)
                {
                    freeTrialTexts[i].text = PlayerPrefs.GetInt("free_trial_finished", 0) == 1 ? Localization.Get("SUBSCRIPTION-BUTTON-JOIN-NOW") : Localization.Get("SUBSCRIPTION-BUTTON-7D-TEST");
                }
            }
        }

        // ILocalize interface implementation

        public void OnLocalize()
        {
            // The texts are filled in place, so they are filled only once the store has the prices.
            if (IAPManager.PurchaserIsInitialized())
            {
                ReloadPriceTexts();
            }
        }

        /// <summary>
        /// Each text group uses its own product price, in the order monthly, lifetime, annual;
        /// localizedPrice must still hold the yearly price when the monthly share is derived at the
        /// end.
        /// </summary>
        void ReloadPriceTexts()
        {
            ConsoleProDebug.LogToFilter("Setting localized prices ui text", "IAP");

            for (int i = 0; i < infoTexts.Length; i++)
            {
                infoTexts[i].text = string.Empty;
            }

            string localizedInfo;
            string localizedPrice = IAPManager.Instance.GetLocalizedProductPriceString("jalrito_sub_monthly1", fallbackKey);
            Text textRef;
            StringBuilder stringBuilder = new StringBuilder();
            // A text like [KEY] loses its brackets and becomes Localization.Get(KEY), then each
            // priceKey in it becomes the monthly price. Example: a translation Only *** per month
            // with price 4.99$ gives Only 4.99$ per month.
            for (int i = 0; i < monthlyTexts.Length; i++)
            {
                textRef = monthlyTexts[i];
                if (textRef)
                {
                    stringBuilder.Append(textRef.text);
                    if (textRef.text[0] == '[' && textRef.text[textRef.text.Length - 1] == ']')
                    {
                        stringBuilder.Remove(0, 1);
                        stringBuilder.Remove(stringBuilder.Length - 1, 1);
                        // A new builder is made because the translation replaces the whole
                        // content.
                        stringBuilder = new StringBuilder(Localization.Get(stringBuilder.ToString()));
                    }
                    localizedInfo = stringBuilder.Replace(priceKey, localizedPrice).ToString();
                    monthlyTexts[i].text = localizedInfo;
                    // Emptied so the next text starts from nothing.
                    stringBuilder.Remove(0, stringBuilder.Length);
                }
            }
            textRef = null;

            localizedPrice = IAPManager.Instance.GetLocalizedProductPriceString("jalrito_lifetime1", fallbackKey);
            for (int i = 0; i < lifetimeTexts.Length; i++)
            {
                if (lifetimeTexts[i])
                {
                    lifetimeTexts[i].text = lifetimeTexts[i].text.Replace(priceKey, localizedPrice);
                }
            }

            localizedPrice = IAPManager.Instance.GetLocalizedProductPriceString("jalrito_sub_year1", fallbackKey);
            for (int i = 0; i < annualTexts.Length; i++)
            {
                textRef = annualTexts[i];
                if (textRef)
                {
                    stringBuilder.Append(textRef.text);
                    if (textRef.text[0] == '[' && textRef.text[textRef.text.Length - 1] == ']')
                    {
                        stringBuilder.Remove(0, 1);
                        stringBuilder.Remove(stringBuilder.Length - 1, 1);
                        stringBuilder = new StringBuilder(Localization.Get(stringBuilder.ToString()));
                    }
                    // Only the yearly total is filled in this pass; priceKey is left for the
                    // monthly share computed next.
                    localizedInfo = stringBuilder.Replace(annualPriceTotalKey, localizedPrice).ToString();
                    annualTexts[i].text = localizedInfo;
                    stringBuilder.Remove(0, stringBuilder.Length);
                }
            }

            // A price of zero or less skips the monthly share, leaving priceKey in the annual
            // texts.
            double annualPriceDecimal = (double)IAPManager.Instance.GetLocalizedProductPriceDecimal("jalrito_sub_year1");
            if (annualPriceDecimal > 0)
            {
                // The symbol and its side are read from the formatted yearly price so the derived
                // monthly share is written the same way.
                bool symbolFirst = IAPManager.Instance.CurrencySymbolPositionedBeforePrice(localizedPrice);
                string symbolString = IAPManager.Instance.GetCurrencySymbolFromString(localizedPrice);
                string monthlyPriceString = (annualPriceDecimal / 12).ToString();
                // Keeps the first four characters, truncating instead of rounding: 29.99 / 12 =
                // 2.49916... gives 2.49, but 239.99 / 12 = 19.9991... gives 19.9, so two-digit
                // amounts keep one decimal.
                string fourChannelsString = monthlyPriceString.Substring(0, Math.Min(4, monthlyPriceString.Length));
                string convertLocalized = symbolFirst ? symbolString + fourChannelsString : fourChannelsString + symbolString;
                for (int i = 0; i < annualTexts.Length; i++)
                {
                    if (annualTexts[i])
                    {
                        annualTexts[i].text = annualTexts[i].text.Replace(priceKey, convertLocalized);
                    }
                }
            }
        }

        #region Button methods

        /// <summary>
        /// Each purchase opens the parents verification calculator with the buy method to run;
        /// nothing happens if either IAP singleton is missing.
        /// </summary>
        void BuyMonthlySubscription()
        {
            if (HasIAPInstance())
            {
                UIManager.ParentsVerificationTools.OpenCalculator(IAPEvraLioWorld.Instance.BuySubscribeMonthly, null);
            }
        }

        void BuyAnnualSubscription()
        {
            if (HasIAPInstance())
            {
                UIManager.ParentsVerificationTools.OpenCalculator(IAPEvraLioWorld.Instance.BuySubscribeAnnual, null);
            }
        }

        void BuyLifetimeSubscription()
        {
            if (HasIAPInstance())
            {
                UIManager.ParentsVerificationTools.OpenCalculator(IAPEvraLioWorld.Instance.BuySubscribeLifetime, null);
            }
        }

        /// <summary>
        /// The click is logged before the verification, so it is recorded whether or not the check
        /// is passed.
        /// </summary>
        void OpenPrivacyPolicy()
        {
            if (!UIManagerInstance())
                return;

            GAManager.LogForParentsClick("privacypolicy");
            UIManager.ParentsVerificationTools.OpenCalculator(OpenPrivacyPolicyWithoutVerif, null);
        }

        /// <summary>
        /// Callback handed to the calculator, run only after the verification.
        /// </summary>
        void OpenPrivacyPolicyWithoutVerif()
        {
            UIManager.OpenPrivacyPolicy(false);
        }


        void OpenTermsOfUse()
        {
            if (!UIManagerInstance())
                return;

            GAManager.LogForParentsClick("termsofuse");
            UIManager.ParentsVerificationTools.OpenCalculator(OpenTermsOfUseWithoutVerif, null);
        }

        void OpenTermsOfUseWithoutVerif()
        {
            UIManager.OpenTermsOfUse(false);
        }

        void OpenLearnMore()
        {
            if (!UIManagerInstance())
                return;

            GAManager.LogForParentsClick("learnmore");
            UIManager.ParentsVerificationTools.OpenCalculator(() =>
            {
                UIManager.OpenURL("https://example-studio.example/", false);
            }, null);
        }

        /// <summary>
        /// Starts a restore directly, without the parents verification used by the purchase
        /// buttons.
        /// </summary>
        void RestorePurchases()
        {
            IAPManager.Instance.RestorePurchases();
        }
        #endregion

        /// <summary>
        /// Purchases need both the store manager and the subscription object whose buy methods are
        /// passed to the calculator.
        /// </summary>
        bool HasIAPInstance()
        {
            return IAPManager.Instance != null && IAPEvraLioWorld.Instance != null;
        }
    }
}
