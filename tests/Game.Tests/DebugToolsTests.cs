/*
 * Exercises debug and tooling components on a started game: a mouse-driven VR cursor, on-screen
 * and editor logging, an addressable scene download button, addressable load components, and app
 * build data that loads localization and physics layer masks. Each test calls StartGame first, so
 * the hub scene is loaded and fading has stopped before any test object is built.
 */
using System.IO;
using ELLEDEX;
using Polyglot;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Game.Tests
{
    public class DebugToolsTests : GameTest
    {
        [Fact]
        public void CursorFollowsTheMouseAndSubmitsWhatItTouches()
        {
            StartGame();
            // The cursor is a kinematic trigger box. Unity raises trigger contacts only when at
            // least one side has a Rigidbody. The 10-unit depth lets the thin 0.2 square overlap
            // the target whatever their z offset.
            var cursor = new GameObject("Cursor");
            var box = cursor.AddComponent<BoxCollider>();
            box.size = new Vector3(0.2f, 0.2f, 10f);
            box.isTrigger = true;
            cursor.AddComponent<Rigidbody>().isKinematic = true;
            var vr = cursor.AddComponent<VRCursor>();
            vr.xSens = 0.01f;
            vr.ySens = 0.01f;
            var target = new GameObject("PlayButton");
            target.transform.position = new Vector3(3f, 2f, 0f);
            target.AddComponent<BoxCollider>();

            // The first tap is expected to put the cursor on the target at (3, 2, 0) and enter it
            // without submitting. A second tap on the same spot submits it. A tap at x 900 moves
            // the cursor off, so the target becomes the last exited object.
            Pointer.Tap(new Vector2(300f, 300f));
            Assert.Equal(new Vector3(3f, 2f, 0f), VRInputModule.cursorPosition);
            Assert.Same(target, VRInputModule.LastEntered);
            Assert.Null(VRInputModule.LastSubmitted);
            Pointer.Tap(new Vector2(300f, 300f));
            Assert.Same(target, VRInputModule.LastSubmitted);
            Pointer.Tap(new Vector2(900f, 300f));
            Assert.Same(target, VRInputModule.LastExited);
        }

        [Fact]
        public void LogCanvasAppendsLinesAndTheRemoteServerSaysItIsOff()
        {
            StartGame();
            var text = new GameObject("DebugText").AddComponent<Text>();
            DebugManager.Instance.DebugText = text;

            // LogCanvas adds each message plus a newline to the assigned Text, so two calls give
            // "first", newline, "second", newline. Log is expected to leave nothing in the engine
            // log here, while adding the remote console component logs that it is disabled.
            DebugManager.LogCanvas("first");
            DebugManager.LogCanvas("second");
            DebugManager.Log("editor only");
            new GameObject("Console").AddComponent<FlyingWormConsole3.ConsoleProRemoteServer>();

            Assert.Equal("first" + System.Environment.NewLine + "second" + System.Environment.NewLine, text.text);
            Assert.False(Logged("editor only"));
            Assert.True(Logged("Console Pro Remote Server is disabled"));
        }

        [Fact]
        public void BundleButtonPreloadsThenOpensTheAddressableScene()
        {
            StartGame();
            // The registered factory builds a Tree object when Bundle_Garden loads, so finding
            // Tree later shows the scene's content was created. Engine.Step lets the button's
            // components start before the click.
            Engine.RegisterScene("Bundle_Garden", () => new GameObject("Tree"));
            var button = Host.Build.Button("Download", null);
            var bundle = button.gameObject.AddComponent<DownloadAndLoadGameBundle>();
            bundle.sceneToLoad = new AssetReference("Bundles/Bundle_Garden.unity");
            bundle.percentageImage = new GameObject("Bar").AddComponent<Image>();
            Engine.Step();

            UIClick.Click(button.gameObject);
            // The wait needs both the active scene switch and the end of the fade. Afterwards the
            // progress bar must read full (1) and the new scene must be listed in loadedScenes.
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Bundle_Garden" && !ScenesManager.Instance.IsFading, 10f));

            Assert.Equal(1f, bundle.percentageImage.fillAmount);
            Assert.NotNull(GameObject.Find("Tree"));
            Assert.Contains(SceneManager.GetActiveScene(), AddressablesManager.Instance.loadedScenes);
        }

        [Fact]
        public void AddressableTestComponentsLoadWhatTheyAreAskedFor()
        {
            StartGame();
            Assets.Register("Tests/Crab.prefab", Engine.Prefab("Crab"));
            var second = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            Assets.RegisterLabel("stickers", Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero), second);
            var tester = new GameObject("Tester");
            var load = tester.AddComponent<LoadAssetTest>();
            load.address = "Tests/Crab.prefab";
            load.load = true;
            var sprites = tester.AddComponent<LoadMultipleSpritesAddressableTest>();
            sprites.spriteReference = "stickers";
            // The index is zero-based, so 1 picks the second sprite registered under the stickers
            // label, which is why the test keeps a reference to it.
            sprites.index = 1;
            sprites.rendToAssign = tester.AddComponent<SpriteRenderer>();
            sprites.load = true;
            var path = new GameObject("Path");
            var pathText = path.AddComponent<Text>();
            path.AddComponent<LogAddressablesPathText>();
            // Three frames let each component start and finish its load before the checks.
            Engine.Step(3);

            Assert.NotNull(GameObject.Find("Crab(Clone)"));
            Assert.Same(second, sprites.rendToAssign.sprite);
            Assert.StartsWith("Runtime Path: " + Addressables.RuntimePath, pathText.text);
        }

        [Fact]
        public void BuildDataLoadsLocalizationAndTheLayerCollisionMasks()
        {
            StartGame();
            var container = ScriptableObject.CreateInstance<AppsBuildDataContainerScriptableObject>();
            // Before any build data is assigned, CurrentApp reports JALRITO; after loading it
            // reports the product name instead.
            Assert.Equal("JALRITO", AppsBuildDataContainerScriptableObject.CurrentApp);
            var app = ScriptableObject.CreateInstance<AppBuildDataScriptableObject>();
            app.productName = "Underwater";
            container.CurrentBuildData = app;
            // The localization asset is tab-separated with a header row, so key HELLO maps to
            // "Hello there" in the English column.
            container.globalLocalizationAsset = new TextAsset("Key\tEnglish\nHELLO\tHello there");
            AppsBuildDataContainerScriptableObject.Instance = container;
            string folder = Path.Combine(Application.dataPath, "Resources", "LayersData");
            Directory.CreateDirectory(folder);
            var masks = new int[32];
            // These masks make layers 8 and 9 collide with each other: bit 9 (512) is set in row 8
            // and bit 8 (256) in row 9. The file is named after the product name plus
            // _layersData.txt under Resources/LayersData, where LoadLayersAndTags is expected to
            // read it.
            masks[8] = 1 << 9;
            masks[9] = 1 << 8;
            File.WriteAllText(Path.Combine(folder, "Underwater_layersData.txt"), JsonUtility.ToJson(new LayersJsonContainer { LayerCollisionMasks = masks }));

            app.LoadLocalization();
            app.LoadLayersAndTags();

            Assert.Equal("Underwater", AppsBuildDataContainerScriptableObject.CurrentApp);
            Assert.Equal("Hello there", Localization.Get("HELLO"));
            Assert.Equal(1 << 9, Physics2D.GetLayerCollisionMask(8));
        }
    }
}
