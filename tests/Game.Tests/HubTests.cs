/*
 * Tests the game-selection hub: its carousel of planets, the bottom icon menu and arrows, and the
 * locked and free looks. It also tests GameLoaderJALRITO opening a game behind the loading screen,
 * cancelling, or falling back to the hub when a load fails. StartHub starts the game and runs 0.6
 * s so the carousel has settled. Planet looks up a carousel cell by its data index. Opened waits
 * for a scene to be active with no load running, without the fade check that GarageTest uses. Some
 * tests build objects by hand, such as a title scene, an old selection row or a Spine graphic.
 */
using System.IO;
using System.Linq;
using ELLEDEX;
using JALRITO;
using JALRITO.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HubTests : GameTest
    {
        static GameSelectionUICanvasJALRITO Hub => GameSelectionUICanvasJALRITO.Instance;

        void StartHub()
        {
            StartGame();
            Engine.Run(0.6f);
        }

        /// <summary>
        /// Searches every cell under the scroll view's cell parent. First throws if no cell has
        /// that index.
        /// </summary>
        static GameSelectionScrollViewCell Planet(int index) => Hub.ScrollView.GetCellsParent()
            .GetComponentsInChildren<GameSelectionScrollViewCell>().First(cell => cell.DataIndex == index);

        static bool Opened(string scene) => Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene && !ScenesManager.Instance.IsLoadingScene, 10f);

        [Fact]
        public void CarouselHoldsOneCellPerGameAndSettlesOnTheSecond()
        {
            StartHub();

            // The prefab sources come in this order and stay inactive, with ABC at index 4. The
            // carousel starts on index 1, Roadworks, and the hub is the current app.
            var sources = Hub.GetPrefabCells();
            Assert.Equal(new[] { "Underwater", "Roadworks", "Drawing", "Puzzles", "ABC" }, sources.Select(c => c.transform.name.Replace("(Clone)", "")));
            Assert.All(sources, c => Assert.False(c.gameObject.activeSelf));
            Assert.Equal(4, sources[4].data.Index);
            // There is one bottom icon per game.
            Assert.Equal(5, Hub.BottomMenu.iconButtons.Count);
            Assert.Equal(1, GameSelectionScrollView.CellIndex);
            Assert.True(Planet(1).isSelected);
            Assert.Equal(Constants.Apps.EvraLioWorld, Constants.Apps.CurrentApp);
        }

        [Fact]
        public void LockedGameLooksLockedAndFreeGameOpen()
        {
            StartHub();
            GameSelectionScrollViewCell abc = Planet(4), underwater = Planet(0);

            // The locked ABC planet has green channel 255, with the locked animator and play
            // sprite. The free Underwater planet has green 0, the default animator and the play
            // sprite.
            Assert.Equal(255f, abc.planet.color.g);
            Assert.Equal("locked", abc.animator.runtimeAnimatorController.name);
            Assert.Equal("locked", abc.playButtonImage.sprite.name);
            Assert.Equal(0f, underwater.planet.color.g);
            Assert.Equal("default", underwater.animator.runtimeAnimatorController.name);
            Assert.Equal("play", underwater.playButtonImage.sprite.name);
        }

        [Fact]
        public void ArrowsAndATapOnAPlanetMoveTheSelection()
        {
            StartHub();
            // The arrow is fetched through Engine.Get by member name. One click moves the index
            // from 1 to 2.
            var arrows = (Button)Engine.Get(Hub, "rightArrow");

            UIClick.Click(arrows.gameObject);
            Engine.Run(0.5f);
            Assert.Equal(2, GameSelectionScrollView.CellIndex);
            // Tapping planet 3 jumps straight to it, deselects planet 2 and turns the bottom
            // snapper to page 3.
            UIClick.Click(Planet(3).button.gameObject);
            Engine.Run(0.5f);

            Assert.Equal(3, GameSelectionScrollView.CellIndex);
            Assert.True(Planet(3).isSelected);
            Assert.False(Planet(2).isSelected);
            Assert.Equal(3, Hub.BottomMenu.scrollSnapper.CurrentPage);
        }

        [Fact]
        public void BottomIconPicksItsGame()
        {
            StartHub();
            GameSelectionBottomMenuCell icon = Hub.BottomMenu.iconButtons[4];

            // Clicking icon 4 selects game 4. Its tween rect grows to scale 1 and rises to y 15,
            // while icon 1 rests at 0.8.
            UIClick.Click(icon.SelectButton.gameObject);
            Engine.Run(0.6f);

            Assert.Equal(4, GameSelectionScrollView.CellIndex);
            var tween = (RectTransform)Engine.Get(icon, "tweenRectTransform");
            Assert.Equal(1f, tween.localScale.x, 2);
            Assert.Equal(15f, tween.localPosition.y, 2);
            Assert.Equal(0.8f, ((RectTransform)Engine.Get(Hub.BottomMenu.iconButtons[1], "tweenRectTransform")).localScale.x, 2);
        }

        [Fact]
        public void FreeGameOpensItsFirstSceneBehindTheLoadingScreen()
        {
            StartHub();
            var loader = GameLoaderJALRITO.Instance;

            // Playing a free game stores its cell data and blocks the hub canvas. It then opens
            // the Underwater menu, switches the current app and unloads the hub scene.
            UIClick.Click(Planet(0).playButtons[0].gameObject);

            Assert.Same(Planet(0).data, GameManagerJALRITO.Instance.selectedCellData);
            Assert.False(loader.gameSelectionCanvas.interactable);
            Assert.True(Opened("JALRITO_Underwater_Main_Menu"));
            Assert.Equal(Constants.Apps.Underwater, Constants.Apps.CurrentApp);
            Assert.False(SceneManager.GetSceneByName(Host.HubSceneBuilder.Scene).isLoaded);
        }

        [Fact]
        public void HubPlayButtonOpensTheSelectedGame()
        {
            StartHub();
            // The left arrow moves the selection from 1 to 0, so the hub's play button opens
            // Underwater.
            UIClick.Click(((Button)Engine.Get(Hub, "leftArrow")).gameObject);
            Engine.Run(0.5f);

            UIClick.Click(((Button)Engine.Get(Hub, "playButton")).gameObject);

            Assert.True(Opened("JALRITO_Underwater_Main_Menu"));
        }

        [Fact]
        public void LockedGameOpensThePaywallInstead()
        {
            StartHub();

            // A locked game opens the full-version tools instead. The hub stays active and the
            // game does not become the selected one.
            UIClick.Click(Planet(4).playButtons[0].gameObject);
            Engine.Run(2f);

            Assert.True(UIManager.GetFullVersionTools.gameObject.activeSelf);
            Assert.Equal(Host.HubSceneBuilder.Scene, SceneManager.GetActiveScene().name);
            Assert.NotSame(Planet(4).data, GameManagerJALRITO.Instance.selectedCellData);
        }

        [Fact]
        public void BuyingTheSubscriptionUnlocksTheLockedGame()
        {
            StartHub();
            UIClick.Click(Planet(4).playButtons[0].gameObject);
            Engine.Run(2f);

            // The purchase goes through the BuyMonthly button and a correct Calculator answer. The
            // planet then turns to green 0, and its play button opens its scene.
            StandInStore.ApproveNextPurchase();
            UIClick.Click(GameObject.Find("BuyMonthly"));
            Engine.Run(1f);
            Calculator.Answer(right: true);
            Engine.Run(1f);

            Assert.True(IAPEvraLioWorld.IsSubscribed);
            Assert.Equal(0f, Planet(4).planet.color.g);
            UIClick.Click(Planet(4).playButtons[0].gameObject);
            Assert.True(Opened("JALRITO_FENROREX_Selection_Menu"));
        }

        [Fact]
        public void GameNotOnTheDeviceNeedsTheNetworkUnlessItsBundleIsCached()
        {
            StartHub();
            GameSelectionScrollViewCell drawing = Planet(2);
            // Marking the game as not local and reloading the colours shows the download sprite. A
            // tap then opens a popup and the hub stays.
            drawing.data.IsLocalGame = false;
            drawing.ReloadUIColors();
            Assert.Equal("download", drawing.playButtonImage.sprite.name);

            UIClick.Click(drawing.playButtons[0].gameObject);
            Engine.Run(1.5f);
            Assert.True(UIManager.Instance.PopupPanel.imagePlusTextPanel.panel.activeInHierarchy);
            Assert.Equal(Host.HubSceneBuilder.Scene, SceneManager.GetActiveScene().name);

            // A folder named drawing_bundle in the first cache path is enough for the game to
            // count as cached, which restores the play sprite.
            Directory.CreateDirectory(Path.Combine(GameLoaderJALRITO.Instance.cachePaths[0], "drawing_bundle"));
            drawing.ReloadUIColors();
            Assert.Equal("play", drawing.playButtonImage.sprite.name);
        }

        [Fact]
        public void CancelStopsTheLoadAndGivesTheHubBack()
        {
            StartHub();
            var loader = GameLoaderJALRITO.Instance;

            // Cancel is clicked right after play, before the load can finish. The loading canvas
            // and toys hide, the hub canvas becomes usable again, and the hub stays the current
            // app and scene.
            UIClick.Click(Planet(0).playButtons[0].gameObject);
            UIClick.Click(loader.cancelButton.gameObject);
            Engine.Run(2f);

            Assert.False(loader.canvasOnLoading.gameObject.activeSelf);
            Assert.False(loader.minigameParent.activeSelf);
            Assert.True(loader.gameSelectionCanvas.interactable);
            Assert.Equal(Constants.Apps.EvraLioWorld, Constants.Apps.CurrentApp);
            Assert.Equal(Host.HubSceneBuilder.Scene, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LoadingToysPopInAndAFlungBallSpins()
        {
            StartHub();
            GameObject toys = GameLoaderJALRITO.Instance.minigameParent;
            // The Prop toy rests at scale 1 while idle and at 1.4 once the waiting canvas opens
            // for Underwater.
            Transform prop = toys.transform.Find("Prop");
            Engine.Run(1.5f);
            Assert.Equal(1f, prop.localScale.x);
            GameManagerJALRITO.Instance.selectedCellData = Planet(0).data;
            GameLoaderJALRITO.Instance.OpenWaitingCanvas();
            Engine.Run(2.5f);
            Assert.True(toys.activeInHierarchy);
            Assert.Equal(1.4f, prop.localScale.x, 2);
            var camera = Camera.main;

            // A drag from world x 0 to x 2 flings the ball. It must move right and spin at between
            // 300 and 800.
            Pointer.Drag(camera.WorldToScreenPoint(Vector3.zero), camera.WorldToScreenPoint(new Vector3(2f, 0f, 0f)), 4);
            var ball = toys.transform.Find("Ball").GetComponent<Rigidbody2D>();
            Assert.True(ball.velocity.x > 0f);
            Assert.InRange(ball.angularVelocity, 300f, 800f);

            // Tapping the prop plays its tap animation. After 1.2 s it has grown to 1.5 and
            // accepts touches again.
            Pointer.Tap(camera.WorldToScreenPoint(prop.position));
            Assert.Equal("tap", prop.GetComponent<SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name);
            Engine.Run(1.2f);
            Assert.Equal(1.5f, prop.localScale.x, 2);
            Assert.True(prop.GetComponent<LaunchAnimationOnTap>().allowTouch);
        }

        // Waits out the app's own fade-in, which a scene change must not cross.
        static void TapMainMenuButton()
        {
            Assert.True(Engine.RunUntil(() => !ScenesManager.Instance.IsFading, 5f));
            Engine.Run(2f);
            UIClick.Click(GameObject.Find("MainMenuButton"));
            Assert.True(Opened(Host.HubSceneBuilder.Scene));
        }

        [Fact]
        public void UnderwaterAndABCMenusGoBackToTheHubAndOpenAgain()
        {
            StartHub();
            UIClick.Click(Planet(0).playButtons[0].gameObject);
            Assert.True(Opened("JALRITO_Underwater_Main_Menu"));
            TapMainMenuButton();
            // Back in the hub, the Underwater game manager instance is gone.
            Assert.True(DORVEVO.Manager.GameManagerUnderwater.Instance == null);

            // The ABC menu is loaded directly by name, then left the same way. The final tap
            // checks that Underwater opens a second time.
            ScenesManager.Instance.FadeAndLoadScene("JALRITO_FENROREX_Selection_Menu", true, false, true, true);
            Assert.True(Opened("JALRITO_FENROREX_Selection_Menu"));
            TapMainMenuButton();

            // 1 s lets the hub settle after the return before the play button is clicked.
            Engine.Run(1f);
            UIClick.Click(Planet(0).playButtons[0].gameObject);
            Assert.True(Opened("JALRITO_Underwater_Main_Menu"));
        }

        [Fact]
        public void ASceneThatFailsToLoadGivesTheHubBack()
        {
            StartHub();
            // The load is expected to fail. Once loading and fading stop, the hub must still be
            // the active scene.
            ScenesManager.Instance.FadeAndLoadScene(new UnityEngine.AddressableAssets.AssetReference(""));
            Assert.True(Engine.RunUntil(() => !ScenesManager.Instance.IsLoadingScene && !ScenesManager.Instance.IsFading, 10f));
            Assert.Equal(Host.HubSceneBuilder.Scene, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TitleScreenPlayButtonGoesToTheHub()
        {
            StartHub();
            // A Title scene is registered on the fly, holding a MainMenuCanvasJALRITO whose
            // playButton is the new Play button. Clicking it must lead back to the hub.
            Engine.RegisterScene("Title", () => Host.Build.Add<MainMenuCanvasJALRITO>(Host.Build.Canvas("Title").gameObject, ("playButton", Host.Build.Button("Play", null))));
            ScenesManager.Instance.FadeAndLoadScene("Title", false);
            Assert.True(Opened("Title"));

            UIClick.Click(GameObject.Find("Play"));

            Assert.True(Opened(Host.HubSceneBuilder.Scene));
        }

        [Fact]
        public void OldHubRowLaysOutItsGamesAndListensToTouches()
        {
            StartHub();
            var row = new GameObject("Row");
            // The object stays inactive while gamesParent and its three games are set up. Unity
            // runs Awake on components of an inactive object only once it is activated.
            row.SetActive(false);
            var canvas = row.AddComponent<GameSelectionCanvasJALRITO>();
            canvas.gamesParent = new GameObject("Games").transform;
            for (int i = 0; i < 3; i++) Host.Build.Object("Game" + i, canvas.gamesParent).AddComponent<EvraLioWorldGameElement>().gameId = "g" + i;
            row.SetActive(true);
            Engine.Step(3);

            // The three games are laid out 15 apart starting from 0. canvas != null uses Unity's
            // overloaded check, so it would also fail if the row had been destroyed.
            Assert.Equal(new[] { 0f, 15f, 30f }, canvas.gamesList.Select(g => g.game.transform.localPosition.x));
            Assert.True(canvas != null);
            Pointer.Tap(new Vector2(200f, 200f));
            Assert.True(Logged("touch began"));
        }

        [Fact]
        public void AlphaControllerFadesTheSpineGraphic()
        {
            StartHub();
            var go = new GameObject("Planet");
            var graphic = go.AddComponent<SkeletonGraphic>();
            var alpha = go.AddComponent<SkeletonGraphicAlphaController>();

            // SetAlpha writes the alpha into the SkeletonGraphic colour, and GetAlpha reads the
            // same value back.
            alpha.SetAlpha(0.25f);
            Engine.Step();

            Assert.Equal(0.25f, graphic.color.a, 3);
            Assert.Equal(0.25f, alpha.GetAlpha(), 3);
        }
    }
}
