/*
 * Builds the manager scene's three top objects in a fixed order: the game manager, the scenes
 * manager with its splash and loading prefabs, and the UI manager. Each UI panel is a canvas built
 * under the UI manager's object and handed to UIManager as a field value, so the panels sit in its
 * hierarchy. Each helper builds its panel's parts, passes the main component through Wire and
 * returns it as a field value.
 */
using ELLEDEX;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// "JALRITO_Scenes_Manager": the game manager, the scenes manager with its splash and loading
    /// animation, and the UI manager with its popup panel and parent gate.
    /// </summary>
    public static class ManagerSceneBuilder
    {
        public static void Build()
        {
            Object("GameManagerJALRITO").AddComponent<GameManagerJALRITO>();

            // SplashPrefab and LoadingAnimationPrefab run as the argument list is built, so their
            // prefabs exist when ScenesManager receives them.
            Add<ScenesManager>(Object("ScenesManager"),
                ("splashScreenPrefab", SplashPrefab()),
                ("loadingAnimationPrefab", LoadingAnimationPrefab()));

            GameObject uiManager = Object("UIManager");
            // The UI manager object must exist before the panels, because each helper parents its
            // canvas under uiManager.transform; the fading time is 0.3.
            Add<UIManager>(uiManager,
                ("fadingTime", 0.3f),
                ("PopupPanel", PopupPanel(uiManager.transform)),
                ("ParentsVerificator", Calculator(uiManager.transform)),
                ("forParentsCanvasTools", ForParents(uiManager.transform)),
                ("getFullVersionCanvas", SubscribePanel(uiManager.transform)));
        }

        // The parents panel: news, about and settings tabs, and a button of each kind.
        static ForParentsMultimenu ForParents(Transform parent)
        {
            // Each button array holds a single button on Root, which is also the tween target.
            Canvas canvas = Canvas("ForParents", parent);
            Transform root = Rect("Root", canvas.transform);
            var panel = Add<ForParentsMultimenu>(canvas.gameObject,
                ("parentCanvasTween", root),
                ("closeButtons", new[] { Button("Close", root) }),
                ("restorePurchaseButtons", new[] { Button("Restore", root) }),
                ("writeReviewButtons", new[] { Button("WriteReview", root) }),
                ("contactButtons", new[] { Button("Contact", root) }),
                ("privacyPolicyButtons", new[] { Button("PrivacyPolicy", root) }),
                ("youtubeButtons", new[] { Button("Youtube", root) }),
                ("facebookButtons", new[] { Button("Facebook", root) }),
                ("pritanexButtons", new[] { Button("Website", root) }),
                ("cctvButtons", new[] { Button("TV", root) }),
                ("getFullVersionButtons", new[] { Button("GetFullVersion", root) }));
            return Wire(panel);
        }

        // The paywall: a buy button, a price text and a "subscribed" marker per plan, and its links.
        static JALRITO.SubscribePanelJALRITO SubscribePanel(Transform parent)
        {
            // Follows the same layout as ForParents: a canvas under the UI manager and a Root
            // tween target holding every part. Price texts start with placeholder strings, and the
            // free-trial text is made without a text argument.
            Canvas canvas = Canvas("SubscribePanel", parent);
            Transform root = Rect("Root", canvas.transform);
            return Wire(Add<JALRITO.SubscribePanelJALRITO>(canvas.gameObject,
                ("parentCanvasTween", root),
                ("closeButtons", new[] { Button("Close", root) }),
                ("monthlyButtons", new[] { Button("BuyMonthly", root) }),
                ("monthlySubscribedRT", new[] { Rect("MonthlySubscribed", root) }),
                ("monthlyTexts", new[] { Text("MonthlyPrice", root, "*** / month") }),
                ("annualButtons", new[] { Button("BuyAnnual", root) }),
                ("annualSubscribedRT", new[] { Rect("AnnualSubscribed", root) }),
                ("annualTexts", new[] { Text("AnnualPrice", root, "*** / month (--- / year)") }),
                ("lifetimeButtons", new[] { Button("BuyLifetime", root) }),
                ("lifetimeSubscribedRT", new[] { Rect("LifetimeSubscribed", root) }),
                ("lifetimeTexts", new[] { Text("LifetimePrice", root, "***") }),
                ("freeTrialTexts", new[] { Text("FreeTrial", root) }),
                ("privacyPolicyButtons", new[] { Button("PrivacyPolicy", root) }),
                ("termsOfUseButtons", new[] { Button("TermsOfUse", root) }),
                ("learnMoreButtons", new[] { Button("LearnMore", root) }),
                ("restorePurchasesButtons", new[] { Button("Restore", root) })));
        }

        /// <summary>
        /// The splash prefab carries a canvas and an audio source; SplashscreenAnim gets the
        /// CanvasGroup of the Logo child.
        /// </summary>
        static GameObject SplashPrefab()
        {
            return Engine.Prefab("Splashscreen", go =>
            {
                go.AddComponent<Canvas>();
                go.AddComponent<AudioSource>();
                var group = Rect("Logo", go.transform).gameObject.AddComponent<CanvasGroup>();
                Add<SplashscreenAnim>(go, ("splashscreenGroup", group));
            });
        }

        /// <summary>
        /// A canvas with its own CanvasGroup and a Spinner image child; no controller component is
        /// added.
        /// </summary>
        static GameObject LoadingAnimationPrefab()
        {
            return Engine.Prefab("LoadingAnimation", go =>
            {
                go.AddComponent<Canvas>();
                go.AddComponent<CanvasGroup>();
                Rect("Spinner", go.transform).gameObject.AddComponent<Image>();
            });
        }

        /// <summary>
        /// The hierarchy is PopupPanel canvas, then ParentCanvas, then PositionCanvas. The
        /// CanvasGroup and the parentCanvas field go on ParentCanvas, reached as
        /// positionCanvas.parent, while the content and cancel button sit on PositionCanvas.
        /// </summary>
        static PopupPanel PopupPanel(Transform parent)
        {
            Canvas canvas = Canvas("PopupPanel", parent);
            GameObject go = canvas.gameObject;
            RectTransform positionCanvas = Rect("PositionCanvas", Rect("ParentCanvas", go.transform));
            var waitingMango = Object("WaitingMango", go.transform).AddComponent<Image>();
            // The waiting image has its own CanvasGroup, separate from the one on ParentCanvas.
            waitingMango.gameObject.AddComponent<CanvasGroup>();
            var panel = Add<PopupPanel>(go,
                ("canvasGroup", positionCanvas.parent.gameObject.AddComponent<CanvasGroup>()),
                ("parentCanvas", positionCanvas.parent),
                ("positionCanvas", positionCanvas),
                ("waitingMango", waitingMango),
                ("cancelButtons", new[] { Button("CancelButton", positionCanvas) }));
            // The nested titleInfo and imagePlusTextPanel members are filled after Add, each with
            // an animations parent and the animations built under it.
            panel.titleInfo.animationsParent = Rect("TitleAnimations", positionCanvas);
            panel.titleInfo.birdAnimation = Animation<BirdPopupAnimation>("Bird", panel.titleInfo.animationsParent);
            panel.titleInfo.taupeAnimation = Animation<PopupTaupeAnimation>("Taupe", panel.titleInfo.animationsParent);
            // The image-plus-text panel is a plain object under PositionCanvas; its three
            // animations share the Animations child.
            panel.imagePlusTextPanel.panel = Object("ImagePlusTextPanel", positionCanvas);
            panel.imagePlusTextPanel.animationsParent = Rect("Animations", panel.imagePlusTextPanel.panel.transform);
            panel.imagePlusTextPanel.lapinAnimation = Animation<PopupRabbitAnimation>("Rabbit", panel.imagePlusTextPanel.animationsParent);
            panel.imagePlusTextPanel.carlSadAnimation = Animation<PopupSadCarlAnimation>("SadCarl", panel.imagePlusTextPanel.animationsParent);
            panel.imagePlusTextPanel.wifiAnimation = Animation<PopupNoInternetAnimation>("NoInternet", panel.imagePlusTextPanel.animationsParent);
            return Wire(panel);
        }

        /// <summary>
        /// Creates a UI child of parent, adds the animation (limited to PopupBaseAnimation types)
        /// and passes it through Wire.
        /// </summary>
        static T Animation<T>(string name, Transform parent) where T : PopupBaseAnimation
        {
            return Wire(Rect(name, parent).gameObject.AddComponent<T>());
        }

        /// <summary>
        /// The parent gate: a canvas with its own CanvasGroup and a main panel holding the close
        /// button, three answer buttons and the Matt animation.
        /// </summary>
        static CalculatorVerificationV2 Calculator(Transform parent)
        {
            Canvas canvas = Canvas("CalculatorVerificationV2", parent);
            GameObject go = canvas.gameObject;
            go.AddComponent<CanvasGroup>();
            RectTransform mainPanel = Rect("MainPanel", go.transform);
            // The three answer buttons start labelled "0"; the operations pair 12 and 7 as a Sum,
            // 15 and 6 as a Substract, and 23 and 9 as a Sum.
            var calculator = Add<CalculatorVerificationV2>(go,
                ("mainPanel", mainPanel),
                ("closeButtons", new[] { Button("CloseButton", mainPanel) }),
                ("mattAnimation", Animation<PopupMattAnimation>("Matt", mainPanel)),
                ("m_solutionButtons", new[] { Button("Answer0", mainPanel, "0"), Button("Answer1", mainPanel, "0"), Button("Answer2", mainPanel, "0") }),
                ("m_operations", new[]
                {
                    new CalculatorVerificationV2.Operation(12, 7, CalculatorVerificationV2.Operation.OperationType.Sum),
                    new CalculatorVerificationV2.Operation(15, 6, CalculatorVerificationV2.Operation.OperationType.Substract),
                    new CalculatorVerificationV2.Operation(23, 9, CalculatorVerificationV2.Operation.OperationType.Sum),
                }));
            return Wire(calculator);
        }
    }
}
