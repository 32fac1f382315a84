/*
 * Builds Roadworks garage UI pieces by hand in the opened garage and checks how each one reacts:
 * the offer panel and its parent-gated buy button, the rate button, objects shown by user type,
 * the button that opens the offer, and colour, panel and line helpers. OfferPanel adds the
 * purchaser, and a canvas with a CanvasGroup, before the panel component, so they exist when it
 * starts; it then runs two frames.
 */
using CR;
using CR.Managers;
using ELLEDEX;
using Host;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Roadworks offer, rating, full-version and look pieces, put in the garage as a menu holds them.
    /// </summary>
    public class GarageOfferTests : GarageTest
    {
        GetFullVersionCanvasOptionsCR OfferPanel()
        {
            new GameObject("IAPPurchaserRoadworks").AddComponent<IAPPurchaserRoadworks>();
            Canvas canvas = Build.Canvas("RoadworksOffer");
            canvas.gameObject.AddComponent<CanvasGroup>();
            var panel = canvas.gameObject.AddComponent<GetFullVersionCanvasOptionsCR>();
            panel.priceText = Build.Text("Price", canvas.transform);
            panel.buyButton = Build.Button("Buy", canvas.transform);
            panel.restoreButton = Build.Button("Restore", canvas.transform);
            Engine.Step(2);
            return panel;
        }

        [Fact]
        public void OfferPanelShowsItsPriceAndBuysBehindTheParentGate()
        {
            OpenGarage();
            GetFullVersionCanvasOptionsCR panel = OfferPanel();

            // The panel registers itself as the UI manager's full-version tools, shows the default
            // price text and hides restore. The buy click only opens the parent gate. After the
            // correct answer, the purchase is refused because no full_product exists, so nothing
            // is requested or saved.
            Assert.Equal(panel, UIManager.GetFullVersionTools);
            Assert.Equal("Get the full version", panel.priceText.text);
            Assert.False(panel.restoreButton.gameObject.activeSelf);
            Assert.True(UIClick.Click(panel.buyButton.gameObject));
            Engine.Run(1f);
            Assert.False(Logged("full_product"));
            Calculator.Answer(true);
            Assert.True(Logged("No product has id full_product"));
            Assert.Empty(StandInStore.RequestedPurchases);
            Assert.Equal(0, PlayerPrefs.GetInt("full_product"));
        }

        [Fact]
        public void OfferPanelRemovesItselfForSubscribers()
        {
            OpenGarage();
            StandInStore.ApproveNextPurchase();
            IAPEvraLioWorld.Instance.BuySubscribeLifetime();
            Engine.Run(1f);

            GetFullVersionCanvasOptionsCR panel = OfferPanel();

            // For a lifetime subscriber the panel destroys itself, which Unity's == reports as
            // null.
            Assert.True(panel == null);
        }

        [Fact]
        public void RateButtonLogsAndOpensTheLikePopup()
        {
            OpenGarage();
            Button button = Build.Button("Rate", Build.Canvas("Menu").transform);
            button.gameObject.AddComponent<WriteReviewOnClickCR>();
            Engine.Step();

            // The click logs the like event, sets both screen trackers to the like screen, and
            // opens the popup.
            Assert.True(UIClick.Click(button.gameObject));
            Engine.Run(1f);

            Assert.True(Logged("Log Event: click_like_TYPE"));
            Assert.Equal("mainMenu", FirebaseAnalytics.currentFirebaseScreen);
            Assert.Equal(ScreenType.like_screen, GAManager.Instance.CurrentScreen);
            Assert.True(UIManager.Instance.PopupPanel.gameObject.activeInHierarchy);
        }

        [Fact]
        public void FullVersionTogglesFollowTheFullProductKey()
        {
            OpenGarage();
            GameObject fullOnly = new GameObject("FullOnly"), freeOnly = new GameObject("FreeOnly");
            // The object is inactive while the component is added, so Unity delays the component's
            // Awake and OnEnable until activation, which comes after activateIfFullVersion is set.
            fullOnly.SetActive(false);
            fullOnly.AddComponent<ActivateDependingOfUserTypeCR>().activateIfFullVersion = true;
            fullOnly.SetActive(true);
            freeOnly.AddComponent<ActivateDependingOfUserTypeCR>();
            Engine.Step();

            // Without the full product, the full-only object turns itself off and the free-only
            // one stays on.
            Assert.False(fullOnly.activeSelf);
            Assert.True(freeOnly.activeSelf);
        }

        [Fact]
        public void OpenOfferButtonOpensTheOfferBehindTheParentGate()
        {
            OpenGarage();
            Button button = Build.Button("GetFull", Build.Canvas("Menu").transform);
            button.gameObject.AddComponent<OpenGetFullVersionPanelCR>();
            Engine.Step();

            Assert.True(UIClick.Click(button.gameObject));
            Engine.Run(1f);

            // The click shows the parent gate first; only a correct answer shows the offer.
            Assert.True(UIManager.Instance.ParentsVerificator.gameObject.activeInHierarchy);
            Calculator.Answer(true);
            Assert.True(UIManager.GetFullVersionTools.canvasGroup.alpha > 0f);
        }

        [Fact]
        public void LookPiecesPaintSlideAndFollow()
        {
            OpenGarage();
            var painted = new GameObject("Painted");
            painted.AddComponent<SpriteRenderer>();
            var swap = painted.AddComponent<SwapColour>();
            swap.swapRandomColourAtStart = false;
            swap.baseColors = new[] { Color.red, Color.green, Color.blue, Color.black, Color.white };
            RectTransform tom = Build.Rect("TomPanel", Build.Canvas("Menu").transform);
            tom.anchoredPosition = new Vector2(30f, 40f);
            tom.gameObject.AddComponent<MoveTomPanelToPosition>().delay = 0.5f;
            var line = new GameObject("Line").AddComponent<LineRenderer>();
            line.positionCount = 2;
            var placement = line.gameObject.AddComponent<LinePlacement>();
            placement.linePoints = new[] { Build.Object("A").transform, Build.Object("B").transform };
            placement.linePoints[1].position = new Vector3(3f, 2f, 0f);
            Engine.Step();

            // One frame in, the panel is moved down to y -285. After the 0.5-second delay and the
            // 2.5-second run, it is back at (30, 40) and tilted.
            Assert.Equal(-285f, tom.anchoredPosition.y);
            var block = new MaterialPropertyBlock();
            painted.GetComponent<SpriteRenderer>().GetPropertyBlock(block);
            // _Color3 is expected to hold baseColors[2], blue, and LinePlacement copies point B to
            // line position 1.
            Assert.Equal(Color.blue, block.GetColor("_Color3"));
            Assert.Equal(new Vector3(3f, 2f, 0f), line.GetPosition(1));
            // Swapping to all white with the flag set is checked only after 2.5 seconds, when the
            // red channel of _Color3 must be above 0.9.
            swap.SwapColor(new[] { Color.white, Color.white, Color.white, Color.white, Color.white }, true);
            Engine.Run(2.5f);
            painted.GetComponent<SpriteRenderer>().GetPropertyBlock(block);
            Assert.True(block.GetColor("_Color3").r > 0.9f);
            Assert.Equal(new Vector2(30f, 40f), tom.anchoredPosition);
            Assert.NotEqual(0f, tom.eulerAngles.z);
        }
    }
}
