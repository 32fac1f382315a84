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

            Add<ScenesManager>(Object("ScenesManager"),
                ("splashScreenPrefab", SplashPrefab()),
                ("loadingAnimationPrefab", LoadingAnimationPrefab()));

            GameObject uiManager = Object("UIManager");
            Add<UIManager>(uiManager,
                ("fadingTime", 0.3f),
                ("PopupPanel", PopupPanel(uiManager.transform)),
                ("ParentsVerificator", Calculator(uiManager.transform)));
        }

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

        static GameObject LoadingAnimationPrefab()
        {
            return Engine.Prefab("LoadingAnimation", go =>
            {
                go.AddComponent<Canvas>();
                go.AddComponent<CanvasGroup>();
                Rect("Spinner", go.transform).gameObject.AddComponent<Image>();
            });
        }

        static PopupPanel PopupPanel(Transform parent)
        {
            Canvas canvas = Canvas("PopupPanel", parent);
            GameObject go = canvas.gameObject;
            go.AddComponent<CanvasGroup>();
            var background = Object("Background", go.transform).AddComponent<RawImage>();
            RectTransform parentCanvas = Rect("ParentCanvas", go.transform);
            RectTransform positionCanvas = Rect("PositionCanvas", parentCanvas);
            var panel = Add<PopupPanel>(go,
                ("background", background),
                ("parentCanvas", parentCanvas),
                ("positionCanvas", positionCanvas),
                ("canvasGroup", go.GetComponent<CanvasGroup>()),
                ("cancelButtons", new[] { Button("CancelButton", positionCanvas) }));
            panel.titleInfo.text = Text("Title", positionCanvas);
            panel.titleInfo.animationsParent = Rect("TitleAnimations", positionCanvas);
            panel.imagePlusTextPanel.panel = Object("ImagePlusTextPanel", positionCanvas);
            panel.imagePlusTextPanel.text = Text("Text", panel.imagePlusTextPanel.panel.transform);
            panel.yesNoPanel.panel = Object("YesNoPanel", positionCanvas);
            panel.rateUsPanel.panel = Object("RateUsPanel", positionCanvas);
            panel.imagesPanel.panel = Object("ImagesPanel", positionCanvas);
            return panel;
        }

        static CalculatorVerificationV2 Calculator(Transform parent)
        {
            Canvas canvas = Canvas("CalculatorVerificationV2", parent);
            GameObject go = canvas.gameObject;
            go.AddComponent<CanvasGroup>();
            RectTransform mainPanel = Rect("MainPanel", go.transform);
            var buttons = new[] { Button("Answer0", mainPanel, "0"), Button("Answer1", mainPanel, "0"), Button("Answer2", mainPanel, "0") };
            var matt = Rect("Matt", mainPanel).gameObject.AddComponent<PopupMattAnimation>();
            matt.redLight = Object("RedLight", matt.transform).AddComponent<Image>();
            matt.blueLight = Object("BlueLight", matt.transform).AddComponent<Image>();
            matt.leftEye = Rect("LeftEye", matt.transform);
            matt.rightEye = Rect("RightEye", matt.transform);
            matt.eyebrows = Rect("Eyebrows", matt.transform);
            matt.mouth = Rect("Mouth", matt.transform);
            matt.mattButton = Button("MattButton", matt.transform);
            return Add<CalculatorVerificationV2>(go,
                ("mainPanel", mainPanel),
                ("closeButtons", new[] { Button("CloseButton", mainPanel) }),
                ("m_currentOperationText", Text("Operation", mainPanel)),
                ("mattAnimation", matt),
                ("m_solutionButtons", buttons),
                ("m_operations", new[]
                {
                    new CalculatorVerificationV2.Operation(12, 7, CalculatorVerificationV2.Operation.OperationType.Sum),
                    new CalculatorVerificationV2.Operation(15, 6, CalculatorVerificationV2.Operation.OperationType.Substract),
                    new CalculatorVerificationV2.Operation(23, 9, CalculatorVerificationV2.Operation.OperationType.Sum),
                }));
        }
    }
}
