/*
 * Starts the game and exercises the shared services. These are UIManager's panels, slide tweens,
 * links and parent check, the offline popup, DataManager's seeded random, AddressablesManager's
 * tracking of assets and instances, the Tween registry, WWWUtility's connection check and file
 * cache, and the screen and device helpers. Each test calls StartGame first, since the managers
 * are reached through their singletons. Opened links are read back from Application.OpenedUrls.
 * Remote requests fail here, as the offline assertions show, which exercises the failure paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELLEDEX;
using ELLEDEX.Functions;
using Host;
using Spine.Unity;
using SVGImporter;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every test is independent and builds its own objects after StartGame.
    /// </summary>
    public class ServicesTests : GameTest
    {
        [Fact]
        public void ShowPanelFadesInThenHidePanelFadesOutAndDeactivates()
        {
            StartGame();
            var group = new GameObject("Panel").AddComponent<CanvasGroup>();
            group.gameObject.SetActive(false);
            bool shown = false;

            // ShowPanel activates the inactive panel and fades its alpha in, partway after 0.1
            // seconds. The HidePanel issued mid-fade has no effect: after 0.5 seconds the panel is
            // fully shown and its callback has run.
            UIManager.Instance.ShowPanel(group, () => shown = true);
            Engine.Run(0.1f);
            Assert.True(group.alpha > 0f && group.alpha < 1f);
            UIManager.Instance.HidePanel(group);
            Engine.Run(0.5f);

            Assert.True(shown);
            Assert.Equal(1f, group.alpha);
            Assert.True(group.gameObject.activeSelf);
            // Once the panel is fully shown, HidePanel fades alpha to 0 and deactivates the
            // object.
            UIManager.Instance.HidePanel(group);
            Engine.Run(0.5f);
            Assert.Equal(0f, group.alpha);
            Assert.False(group.gameObject.activeSelf);
        }

        [Fact]
        public void TwoPanelsShownInOneFrameBothAppear()
        {
            StartGame();
            var first = new GameObject("First").AddComponent<CanvasGroup>();
            var second = new GameObject("Second").AddComponent<CanvasGroup>();
            // Both panels must appear, even when shown back to back in one frame.
            UIManager.Instance.ShowPanel(first);
            UIManager.Instance.ShowPanel(second);
            Engine.Run(0.5f);
            Assert.True(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);
        }

        [Fact]
        public void ShowPanelWithATweenSlidesItsRootInFromBelow()
        {
            StartGame();
            var panel = Build.Canvas("Shop").gameObject;
            var root = Build.Rect("Root", panel.transform);
            panel.AddComponent<CanvasGroup>().alpha = 0f;
            // Engine.Set fills CanvasTools' parentCanvasTween field with the rect to slide.
            Engine.Set(panel.AddComponent<CanvasTools>(), "parentCanvasTween", root);

            // With fromBottom, the root sits at y -3000 on the next frame and slides up to 0
            // within 1.5 seconds.
            UIManager.Instance.ShowPanel(panel.GetComponent<CanvasGroup>(), null, UIManager.CanvasTween.fromBottom);
            Engine.Step();
            Assert.Equal(-3000f, root.anchoredPosition.y);
            Engine.Run(1.5f);
            Assert.Equal(0f, root.anchoredPosition.y, 1);
        }

        [Fact]
        public void LinksOpenTheirAddresses()
        {
            StartGame();
            // Each call records one opened address, in call order. WriteGoodFeedback also stores
            // clicked_on_rate_us as 1.
            UIManager.OpenPrivacyPolicy();
            UIManager.OpenTermsOfUse();
            UIManager.OpenYoutube();
            UIManager.SendEmail();
            UIManager.WriteGoodFeedback(false);

            Assert.Equal(new[]
            {
                "https://studio.example/privacy.html",
                "https://studio.example/termsofservice.html",
                "https://www.youtube.com/user/ExampleStudio",
                "mailto:support@studio.example?subject=FEEDBACK%3A%20Carl%20Roadworks&body=Tell%20us%20what%20we%20can%20do%20better:",
                "market://details?id=com.examplestudio.games.evralioworld",
            }, Application.OpenedUrls);
            Assert.Equal(1, PlayerPrefs.GetInt("clicked_on_rate_us"));
        }

        [Fact]
        public void StoreLinkOpensOnlyAfterTheParentAnswersRight()
        {
            StartGame();
            // With the check flag true, nothing opens until Calculator.Answer gives a right
            // answer. That answer opens the address and logs redirection_other.
            UIManager.OpenStore("market://details?id=other", true, "other");
            Engine.Run(1f);
            Assert.Empty(Application.OpenedUrls);

            Calculator.Answer(right: true);

            Assert.Equal(new[] { "market://details?id=other" }, Application.OpenedUrls);
            Assert.True(Logged("redirection_other"));
        }

        [Fact]
        public void StoreLinkStaysClosedAfterThreeWrongAnswers()
        {
            StartGame();
            UIManager.OpenStore("market://details?id=other", true, "other");
            Engine.Run(1f);

            // Three wrong answers close the parent check without opening the address.
            for (int i = 0; i < 3; i++) Calculator.Answer(right: false);

            Assert.Empty(Application.OpenedUrls);
            Assert.False(UIManager.Instance.ParentsVerificator.gameObject.activeSelf);
        }

        [Fact]
        public void LinkThatChecksTheConnectionOpensTheNoInternetPopupInstead()
        {
            StartGame();
            // With the connection check on, the address stays closed and the image-and-text popup
            // shows, since IsOnline is false.
            UIManager.OpenURL("https://studio.example/", true);
            Engine.Run(1f);

            Assert.Empty(Application.OpenedUrls);
            Assert.False(DataManager.IsOnline);
            Assert.True(UIManager.Instance.PopupPanel.imagePlusTextPanel.panel.activeInHierarchy);
        }

        [Fact]
        public void CustomSeedRepeatsTheSequenceInThousandths()
        {
            StartGame();
            // Seeding with 42 twice yields the same five values. Each lies in 0.5 to 2 and is a
            // whole number of thousandths, such as 1.237 but not 1.2374.
            DataManager.Instance.RestartRandomSeed(true, 42);
            var first = Enumerable.Range(0, 5).Select(i => DataManager.GetRandomRange(0.5f, 2f)).ToArray();
            // Random.value is read between the two seeded runs and read again after them
            // unchanged, so reseeding and drawing leave Unity's own generator alone.
            float unity = UnityEngine.Random.value;
            DataManager.Instance.RestartRandomSeed(true, 42);
            var second = Enumerable.Range(0, 5).Select(i => DataManager.GetRandomRange(0.5f, 2f)).ToArray();

            Assert.Equal(first, second);
            Assert.Equal(unity, UnityEngine.Random.value);
            Assert.All(first, f => Assert.Equal(f, System.MathF.Round(f * 1000f) / 1000f, 4));
            Assert.All(first, f => Assert.InRange(f, 0.5f, 2f));
        }

        [Fact]
        public void LoadedAssetsAreTrackedAndReleasedOnSceneLoads()
        {
            StartGame();
            // Registers the prefab under the address that Instantiate requests below.
            Assets.Register("UI/Prefabs/Star.prefab", Engine.Prefab("Star"));
            var manager = AddressablesManager.Instance;
            var sprite = AddressablesManager.LoadAsset<Sprite>("UI/Icons/heart.png");
            // The third argument true puts moon in loadedObjectsPersistent instead of
            // loadedObjects.
            var kept = AddressablesManager.LoadAsset<Sprite>("UI/Icons/moon.png", null, true);
            GameObject instance = null;
            AddressablesManager.Instantiate<GameObject>("UI/Prefabs/Star.prefab", op => instance = op.Result);
            Engine.Step(2);

            Assert.Contains(manager.loadedObjects, o => o.name == "heart");
            Assert.Equal("moon", manager.loadedObjectsPersistent.Single().name);
            // FindIndex by address gives the same index as searching loadedObjects by name.
            Assert.Equal(manager.loadedObjects.FindIndex(o => o.name == "heart"), manager.FindIndex("UI/Icons/heart.png"));
            Assert.Equal("Star(Clone)", instance.name);
            Assert.Same(instance, manager.loadedInstances.Single());

            // Unloading for a scene empties the normal list and destroys the tracked instance, but
            // keeps the persistent asset.
            manager.UnloadDataOnSceneLoaded("Garden");
            Engine.Step();
            Assert.Empty(manager.loadedObjects);
            Assert.Single(manager.loadedObjectsPersistent);
            Assert.True(instance == null);

            // Loading the game selection scene clears the persistent list too, already by the time
            // the call returns.
            ScenesManager.Instance.LoadSceneAdditive("JALRITO_Game_Selection");
            Assert.Empty(manager.loadedObjectsPersistent);
        }

        [Fact]
        public void LabelLoadsEveryAssetAndAMissingKeyFails()
        {
            StartGame();
            Assets.RegisterLabel("stickers", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
            IList<Sprite> sprites = null;
            AsyncOperationStatus missing = AsyncOperationStatus.None;
            // A label loads every asset registered under it, and both are tracked as Sprite
            // entries. A key with nothing behind it ends with status Failed.
            AddressablesManager.LoadAssets<Sprite>(new AssetLabelReference { labelString = "stickers" }, null, op => sprites = op.Result);
            AddressablesManager.LoadAsset<GameObject>("Nothing/Here.prefab", op => missing = op.Status);
            Engine.Step(2);

            Assert.Equal(2, sprites.Count);
            Assert.Equal(2, AddressablesManager.Instance.loadedObjects.Count(o => o.addressable is Sprite));
            Assert.Equal(AsyncOperationStatus.Failed, missing);
        }

        [Fact]
        public void AddressableArtIsAssignedOnWake()
        {
            StartGame();
            var go = new GameObject("Shell");
            go.SetActive(false);
            var svg = go.AddComponent<SVGRenderer>();
            // The object is inactive while the assigners get their references, so they wake with
            // the references already set once it is switched on.
            go.AddComponent<AssignAddressableSVGAsset>().svgAssetRef = new AssetReference("Underwater/Shell.svg");
            var skeleton = go.AddComponent<SkeletonAnimation>();
            go.AddComponent<AssignAddressableSkeletonData>().skeletonAssetData = new AssetReference("Underwater/Crab_SkeletonData.asset");
            go.SetActive(true);
            Engine.Step(2);

            Assert.Equal("Shell", svg.vectorGraphics.name);
            Assert.Equal("Crab_SkeletonData", skeleton.skeletonDataAsset.name);
            // Both addressable loads are tracked in loadedObjects.
            Assert.Equal(2, AddressablesManager.Instance.loadedObjects.Count(o => o.addressable is SVGAsset || o.addressable is SkeletonDataAsset));
        }

        [Fact]
        public void TweenRegistryKeepsOneTweenPerTypeAndCallsBackOnce()
        {
            StartGame();
            var go = new GameObject("Fish");
            int firstDone = 0, secondDone = 0;
            // A second move replaces the first on the same object, while the scale tween is kept
            // as a different type, giving two entries. Each move's callback still runs once, and
            // the object ends at y 5.
            Tween.LaunchMove(go, new Vector3(5f, 0f, 0f), 1f, () => firstDone++);
            Engine.Run(0.5f);
            Tween.LaunchMove(go, new Vector3(0f, 5f, 0f), 1f, () => secondDone++);
            Tween.LaunchScale(go, 2f, 1f);

            Assert.Equal(2, Tween.TweensOfGameObject(go).Count);
            Assert.True(Tween.HasTweenOfType(go, TweenAction.MOVE));
            Assert.Equal(0, secondDone);
            Engine.Run(1.2f);

            Assert.Equal(1, firstDone);
            Assert.Equal(1, secondDone);
            Assert.Equal(5f, go.transform.position.y, 2);
            // Finished tweens leave the registry, so the object has none after 1.2 seconds.
            Assert.Empty(Tween.TweensOfGameObject(go));
        }

        [Fact]
        public void ReplacingOrCancellingATweenWithItsCallbackKeepsTheOtherTweensRegistered()
        {
            StartGame();
            var go = new GameObject("Crab");
            Tween.LaunchMove(go, new Vector3(5f, 0f, 0f), 1f);
            LTDescr scale = Tween.LaunchScale(go, 2f, 1f);
            Tween.LaunchMove(go, new Vector3(0f, 5f, 0f), 1f, () => { });
            Assert.True(Tween.HasTweenOfType(go, TweenAction.SCALE));

            // Cancelling the scale tween by its id returns true and must not remove the move entry
            // that replaced the first move.
            Assert.True(Tween.CancelTween(go, scale.id, true));
            Assert.True(Tween.HasTweenOfType(go, TweenAction.MOVE));
        }

        [Fact]
        public void OfflineCheckAndFileCacheUseThePlayerFolder()
        {
            StartGame();
            bool offline = false, failed = false;
            string cached = null;
            // With no connection, the offline callback is called.
            WWWUtility.GetOnlineConnection(false, null, () => offline = true);
            string source = Path.Combine(PlayerFolder, "cover.bin");
            File.WriteAllBytes(source, new byte[] { 1, 2, 3 });
            // A file URL is copied into Covers under persistentDataPath as cover.data with its
            // bytes kept. The remote address calls its failure callback instead.
            DataManager.Instance.StartCoroutine(WWWUtility.RequestFileAndDownloadIfNotInLocal("file://" + source, "cover", "Covers", "bin", false, (path, www) => cached = path));
            DataManager.Instance.StartCoroutine(WWWUtility.RequestFileAndDownloadIfNotInLocal("https://images.example/a.jpg", "a", "Covers", "jpg", false, null, () => failed = true));
            Engine.Step(5);

            Assert.True(offline);
            Assert.True(failed);
            Assert.Equal(Path.Combine(Application.persistentDataPath, "Covers") + "/cover.data", cached);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(cached));
            // FilenameFromURL takes the last part of the path, cover.bin.
            Assert.Equal("cover.bin", WWWUtility.FilenameFromURL("file://" + source));
        }

        [Fact]
        public void PhoneScreenIsNotATabletAndWorldExtentsFollowTheCamera()
        {
            StartGame();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.orthographicSize = 5f;

            ScreenInfo.Calculate();

            // The default screen is 5.49 inches across, so it isn't a tablet. A camera of size 5
            // spans 10 units high and 17.78 wide at a 16:9 ratio of 1.778, from -8.89.
            Assert.Equal(5.49f, Device.DeviceDiagonalSizeInInches(), 2);
            Assert.False(Device.IsTablet());
            Assert.Equal(17.78f, ScreenInfo.width, 2);
            Assert.Equal(-8.89f, ScreenInfo.minX, 2);
            // GetLerpedValueDependingOnRatio gives the second value on this wide screen and the
            // first on the 4:3 screen set below.
            Assert.Equal(2f, ScreenInfo.GetLerpedValueDependingOnRatio(1f, 2f), 2);
            // At 2048 by 1536, the diagonal is 2560 pixels, about 9.7 inches at 264 dpi, which
            // counts as a tablet. IsTablet and the ratio lerp read the new size without another
            // Calculate.
            Screen.width = 2048; Screen.height = 1536; Screen.dpi = 264f;
            Assert.True(Device.IsTablet());
            Assert.Equal(1f, ScreenInfo.GetLerpedValueDependingOnRatio(1f, 2f), 2);
        }
    }
}
