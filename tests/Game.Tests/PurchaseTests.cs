/*
 * Tests for in-app purchases. They cover startup subscription checks, the paywall and its gate,
 * purchases and restores through StandInStore, price strings and the debug canvas. Ownership is
 * kept as a PlayerPrefs int of 1 under the product id. StandInStore refuses purchases unless
 * ApproveNextPurchase was called, and restores return nothing unless ApproveRestore names a
 * product. Store requests are made only after the gate is answered right.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELLEDEX;
using ELLEDEX.IAP;
using Host;
using JALRITO;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PurchaseTests : GameTest
    {
        /// <summary>
        /// Cast to the concrete paywall to reach its per-plan texts and buttons.
        /// </summary>
        static SubscribePanelJALRITO Paywall => (SubscribePanelJALRITO)UIManager.GetFullVersionTools;
        static PopupPanel Popup => UIManager.Instance.PopupPanel;
        static Text PopupTitle => Popup.titleInfo.text;

        /// <summary>
        /// Opens from the bottom and runs 1 s so the slide finishes.
        /// </summary>
        static void OpenPaywall()
        {
            UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
            Engine.Run(1f);
        }

        [Fact]
        public void LifetimeKeySubscribesAtStartAndOutlivesTheEmptyStore()
        {
            // Set before StartGame so the startup check sees it. The lifetime key survives even
            // though the store has no receipt for it.
            PlayerPrefs.SetInt("jalrito_lifetime1", 1);
            StartGame();

            Assert.True(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal("jalrito_lifetime1", IAPEvraLioWorld.Instance.lastSubscriptionFound);
            Assert.Equal(1, PlayerPrefs.GetInt("jalrito_lifetime1"));
        }

        [Fact]
        public void SubscriptionKeyWithNoStoreReceiptIsClearedForTheNextStart()
        {
            // A subscription key plus a saved receipt file. With no store receipt, startup is
            // expected to clear the key, delete the file and raise the not-found callback.
            PlayerPrefs.SetInt("jalrito_sub_year1", 1);
            string receipt = Constants.LocalUrls.PersistentDataPath + "jalrito_sub_year1.data";
            File.WriteAllText(receipt, "old");
            bool notFound = false;
            // Subscribed before StartGame because the check runs during startup.
            IAPEvraLioWorld.OnSubscriptionsNotFoundCallback += () => notFound = true;
            StartGame();

            Assert.True(IAPManager.PurchaserIsInitialized());
            Assert.False(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal(0, PlayerPrefs.GetInt("jalrito_sub_year1"));
            Assert.False(File.Exists(receipt));
            Assert.True(notFound);
        }

        [Fact]
        public void PaywallFillsItsPricesAndTrialLabel()
        {
            StartGame();
            OpenPaywall();

            Assert.Equal("$4.99 / month", Paywall.monthlyTexts[0].text);
            // The yearly price is also shown per month: 39.99 / 12 = 3.3325, displayed as $3.33.
            Assert.Equal("$3.33 / month ($39.99 / year)", Paywall.annualTexts[0].text);
            Assert.Equal("$59.99", Paywall.lifetimeTexts[0].text);
            Assert.Equal("Try it free for 7 days", Paywall.freeTrialTexts[0].text);
            Assert.False(Paywall.monthlySubscribedRT[0].gameObject.activeSelf);
        }

        [Fact]
        public void RefusedPurchaseShowsTheNotBoughtPopupAndKeepsTheLock()
        {
            StartGame();
            OpenPaywall();

            // Plan button, then the gate, then one store request for the monthly id.
            UIClick.Click(Paywall.monthlyButtons[0].gameObject);
            Engine.Run(1f);
            Calculator.Answer(right: true);

            Assert.Equal(new[] { "jalrito_sub_monthly1" }, StandInStore.RequestedPurchases);
            Assert.False(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal(0, PlayerPrefs.GetInt("jalrito_sub_monthly1"));
            // The store refuses by default, so the lock stays, the key stays 0, and an "Oops!"
            // popup replaces the spinner.
            Assert.Equal("Oops!", PopupTitle.text);
            Assert.False(Popup.waitingMango.gameObject.activeSelf);
        }

        [Fact]
        public void WrongGateAnswersAskTheStoreForNothing()
        {
            StartGame();
            OpenPaywall();

            UIClick.Click(Paywall.lifetimeButtons[0].gameObject);
            Engine.Run(1f);
            // Three wrong answers never reach the store.
            for (int i = 0; i < 3; i++) Calculator.Answer(right: false);

            Assert.Empty(StandInStore.RequestedPurchases);
        }

        [Fact]
        public void ApprovedPurchaseSubscribesClosesThePaywallAndSaysThanks()
        {
            StartGame();
            OpenPaywall();
            StandInStore.ApproveNextPurchase();

            UIClick.Click(Paywall.annualButtons[0].gameObject);
            Engine.Run(1f);
            // The longer wait covers the purchase, closing the paywall and the thank-you popup.
            Calculator.Answer(right: true, wait: 4f);

            Assert.True(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal(1, PlayerPrefs.GetInt("jalrito_sub_year1"));
            Assert.False(Paywall.gameObject.activeSelf);
            Assert.Equal("Yes!", PopupTitle.text);
            Assert.False(Popup.waitingMango.gameObject.activeSelf);
            // Reopened, the paywall marks the yearly plan as owned and hides its button.
            OpenPaywall();
            Assert.True(Paywall.annualSubscribedRT[0].gameObject.activeSelf);
            Assert.False(Paywall.annualButtons[0].gameObject.activeSelf);
        }

        [Fact]
        public void RestoreBringsBackOnlyWhatTheStoreReturns()
        {
            StartGame();
            // With no approved restore, the popup reports nothing to restore and the spinner is
            // gone.
            IAPManager.Instance.RestorePurchases();
            Engine.Run(3.5f);
            Assert.False(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal("Nothing to restore.", Popup.imagePlusTextPanel.text.text);
            Assert.False(Popup.waitingMango.gameObject.activeSelf);

            // Only the lifetime product is returned, and its key is set to 1.
            StandInStore.ApproveRestore("jalrito_lifetime1");
            IAPManager.Instance.RestorePurchases();
            Engine.Run(2.5f);

            Assert.True(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal(1, PlayerPrefs.GetInt("jalrito_lifetime1"));
            Assert.True(Logged("restorepurchase_completed"));
        }

        [Fact]
        public void LegalLinksOpenAfterTheGate()
        {
            StartGame();
            OpenPaywall();

            // The learn-more link also waits for the gate.
            UIClick.Click(Paywall.learnMoreButtons[0].gameObject);
            Engine.Run(1f);
            Assert.Empty(Application.OpenedUrls);
            Calculator.Answer(right: true);

            Assert.Equal(new[] { "https://example-studio.example/" }, Application.OpenedUrls);
            Assert.True(Logged("click_learnmore"));
        }

        [Fact]
        public void GetFullVersionButtonOpensThePaywallAndFollowsTheSubscription()
        {
            StartGame();
            var button = Build.Button("GetFullVersion", null);
            // Kept inactive until all references are assigned.
            button.gameObject.SetActive(false);
            var open = button.gameObject.AddComponent<OpenGetFullVersion>();
            open.suscribeButton = button;
            open.updateSubscriptionValues = true;
            open.notSubscribedPanel = Build.Object("Locked", button.transform);
            open.subscribedPanel = Build.Object("Unlocked", button.transform);
            open.subscribedPanel.AddComponent<Image>();
            open.subscribeColoredImage = button.GetComponent<Image>();
            button.gameObject.SetActive(true);
            Engine.Step();
            // Not subscribed, so the locked panel shows.
            Assert.True(open.notSubscribedPanel.activeSelf);

            UIClick.Click(button.gameObject);
            Engine.Run(1f);

            Assert.True(Paywall.gameObject.activeSelf);
        }

        [Fact]
        public void PricesAnswerFromTheStoreAndFallBackBeforeIt()
        {
            StartGame();
            var product = ScriptableObject.CreateInstance<IAPProductDataScriptableObject>();
            product.storeProductId = "jalrito_sub_week1";
            product.iconAddress = "IAP/Icons/star.v2.png";

            Assert.Equal("$1.99", product.GetLocalizedPriceString());
            Assert.Equal("$", IAPManager.Instance.GetCurrencySymbol());
            Assert.Equal("€", IAPManager.Instance.GetCurrencySymbol("EUR"));
            // An unknown product id returns the fallback text passed in.
            Assert.Equal("***", IAPManager.Instance.GetLocalizedProductPriceString("no_such_product", "***"));
            Assert.False(product.IsProductBought());
            // Ownership is read from the PlayerPrefs key named after the store product id.
            PlayerPrefs.SetInt("jalrito_sub_week1", 1);
            Assert.True(product.IsProductBought());
            // Loads the icon through the addressables manager. ReleaseIconAsset must then remove
            // it from the loaded objects.
            AddressablesManager.LoadAsset<Sprite>(product.iconAddress);
            Engine.Step(2);
            product.ReleaseIconAsset();
            Assert.DoesNotContain(AddressablesManager.Instance.loadedObjects, o => o.name == "star");
        }

        [Fact]
        public void DebugCanvasShowsTheSubscriptionKeysAndTheStoreLog()
        {
            StartGame();
            var canvas = new GameObject("IAPDebug").AddComponent<DebugIAPEvraLioWorldCanvas>();
            canvas.text = Build.Text("State", canvas.transform);
            canvas.logsText = Build.Text("Logs", canvas.transform);

            PlayerPrefs.SetInt("jalrito_sub_monthly1", 1);
            DebugIAPEvraLioWorldCanvas.LogText("store says hi");
            // The canvas refreshes on a frame. The state lines end with a space except the last,
            // and each logged message is followed by a newline.
            Engine.Step();

            Assert.Equal(string.Join(System.Environment.NewLine, "IsSubscribed: False ", "Monthly: 1 ", "Year: 0 ", "Lifetime: 0"), canvas.text.text);
            Assert.Equal("store says hi" + System.Environment.NewLine, canvas.logsText.text);
        }
    }
}
