/*
 * Drives the drawing app through its scenes: opening it from the hub, the category and drawing
 * menus, locked content and the full-version offer, the painting tools, undo and clear, the ending
 * that saves a screenshot, and the return to the menu. Helpers load the menu scene behind the
 * fader and wait until it is ready, find tiles by drawing id, and turn world coordinates into
 * pointer drags. Most tests are therefore a chain of OpenDrawingApp, OpenCategory and PaintTheCat,
 * followed by clicks and timed engine runs. Fixed waits, such as 1.5 seconds after opening a
 * category, give menu transitions time to end before asserts read their state.
 */
using System.IO;
using System.Linq;
using ELLEDEX;
using Host;
using JALRITO.Managers;
using SVGImporter;
using TELSANIX;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityPooler;
using Xunit;

namespace Game.Tests
{
    public class DrawingTests : GameTest
    {
        const string MenuScene = "JALRITO_CC_Drawing_Selection_Menu", PaintingScene = "CC_Drawing_Game";

        static DrawingGameSelectorController Menu => DrawingGameSelectorController.Instance;
        static DrawingController Painting => DrawingController.Instance;
        /// <summary>
        /// A scene counts as ready only when it is current and is neither loading nor fading; a
        /// name check alone would pass while the fader still covers the scene.
        /// </summary>
        static bool SceneReady(string name) => ScenesManager.Instance.CurrentSceneName == name && !ScenesManager.Instance.IsLoadingScene && !ScenesManager.Instance.IsFading;

        /// <summary>
        /// Opens the app as the hub's loader does: the app made current, then its first scene loaded
        /// behind the fader.
        /// </summary>
        void OpenDrawingApp()
        {
            StartGame();
            ELLEDEX.Constants.Apps.SetCurrentApp(ELLEDEX.Constants.Apps.CurrentAppName.Drawings);
            ScenesManager.Instance.FadeAndLoadScene(MenuScene, true, false, true, true);
            // Waiting for the category canvas to reach full alpha makes sure the menu's fade-in
            // has ended. The extra second runs before any test reads the menu.
            Assert.True(Engine.RunUntil(() => Menu != null && Menu.categorySelectorCanvas.alpha == 1f && SceneReady(MenuScene), 10f));
            Engine.Run(1f);
        }

        /// <summary>
        /// Asserting on Click's result stops the test at the tap itself when the click does not go
        /// through.
        /// </summary>
        static void Tap(string name) => Assert.True(UIClick.Click(GameObject.Find(name)));

        /// <summary>
        /// The weekly drawing also appears as its own tile, so it is filtered out. First throws
        /// when no other tile carries the id.
        /// </summary>
        static DrawingSelectPaintingAndLoadGameScene DrawingTile(string id) =>
            Object.FindObjectsOfType<DrawingSelectPaintingAndLoadGameScene>().First(tile => !tile.isDrawingOfTheWeek && tile.drawingElementData.id == id);

        void OpenCategory(string name)
        {
            Tap(name);
            Engine.Run(1.5f);
        }

        void OpenPainting()
        {
            OpenDrawingApp();
            OpenCategory("category_animals");
            PaintTheCat();
        }

        static void PaintTheCat()
        {
            UIClick.Click(DrawingTile("cat").gameObject);
            Assert.True(Engine.RunUntil(() => Painting != null && SceneReady(PaintingScene), 10f));
            // Five frames after the scene is ready give the painting controller time to set up
            // before tests read it.
            Engine.Step(5);
        }

        /// <summary>
        /// Strokes are given in world units; the main camera converts them into the screen points
        /// the pointer moves through.
        /// </summary>
        static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));

        /// <summary>
        /// Each stroke ends one unit above where it starts and moves in 12 drag steps, so
        /// Stroke(-3, 3) goes from world (-3, 0) to (3, 1).
        /// </summary>
        static void Stroke(float fromX, float toX, float y = 0f) => Pointer.Drag(Screen(fromX, y), Screen(toX, y + 1f), 12);

        /// <summary>
        /// Each stroke, whether a line or a stamp group, becomes a child here, so the child count
        /// equals the number of strokes left on the canvas.
        /// </summary>
        static Transform Strokes => Painting.drawingsParent;

        /// <summary>
        /// The paywall counts as asked when the full-version panel's object is active.
        /// </summary>
        static bool PaywallAsked() => UIManager.GetFullVersionTools.gameObject.activeSelf;

        [Fact]
        public void StartingTheAppLoadsItsDataOnceAndMakesItCurrent()
        {
            int initialized = 0;
            // The callback is expected to fire exactly once and then be cleared to null.
            GameManagerAppDrawing.OnGameInitializedCallback = () => initialized++;

            OpenDrawingApp();

            Assert.Equal("Drawings", ELLEDEX.Constants.Apps.CurrentApp);
            Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
            Assert.True(GameManagerAppDrawing.GameInitalized);
            Assert.Equal(1, initialized);
            Assert.Null(GameManagerAppDrawing.OnGameInitializedCallback);
            // Categories keep data order, animals then vehicles, and opening the menu selects
            // neither a category nor a drawing.
            Assert.Equal(new[] { "animals", "vehicles" }, GameManagerAppDrawing.DrawingData.categories.Select(c => c.id));
            Assert.Null(GameManagerAppDrawing.Instance.CurrentCategory);
            Assert.Null(GameManagerAppDrawing.Instance.SelectedDrawing);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MenuShowsTheWeeklyDrawingThenTheCategoriesAndSavesTheirIds()
        {
            OpenDrawingApp();

            Transform content = Menu.categorySelectorScroller.scrollRect.content;
            // The weekly drawing tile, car, comes ahead of the two category tiles, and the third
            // child is expected at unit scale.
            Assert.Equal(new[] { "car", "category_animals", "category_vehicles" }, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name));
            Assert.Equal(Vector3.one, content.GetChild(2).localScale);
            var animals = GameObject.Find("category_animals").GetComponent<CategoryDrawingSelector>();
            var vehicles = GameObject.Find("category_vehicles").GetComponent<CategoryDrawingSelector>();
            Assert.NotNull(animals.imageRenderer.vectorGraphics);
            Assert.Equal(Color.white, animals.paperImage.color);
            // Animals is free and shows a white paper; vehicles is locked and uses its
            // not-available colour. With an empty player folder, the new badge is expected only on
            // vehicles.
            Assert.Equal(vehicles.notAvailableColor, vehicles.paperImage.color);
            Assert.False(animals.newDrawingSpecialGameObjects[0].activeSelf);
            Assert.True(vehicles.newDrawingSpecialGameObjects[0].activeSelf);
            Assert.True(Menu.mainMenuButton.gameObject.activeSelf);
            Assert.False(Menu.goBackButton.gameObject.activeSelf);
            // Opening the menu writes each category's drawing ids to drawings.json in the player
            // folder, in data order.
            Assert.Equal("{\"categories\":[{\"drawingIds\":[\"cat\",\"fish\"],\"categoryId\":\"animals\"},{\"drawingIds\":[\"car\"],\"categoryId\":\"vehicles\"}]}",
                File.ReadAllText(ELLEDEX.Constants.LocalUrls.PersistentDataPath + "drawings.json"));
        }

        [Fact]
        public void MainMenuButtonLeavesForTheHubAndTheAppStartsAfreshNextTime()
        {
            OpenDrawingApp();
            GameManagerAppDrawing manager = GameManagerAppDrawing.Instance;

            UIClick.Click(Menu.mainMenuButton.gameObject);
            Assert.True(Engine.RunUntil(() => SceneReady("JALRITO_Game_Selection"), 10f));
            // Unity's == reports a destroyed object as null, so this checks that the manager was
            // destroyed on the way to the hub.
            Assert.True(manager == null);

            ScenesManager.Instance.FadeAndLoadScene(MenuScene, true, false, true, true);
            Assert.True(Engine.RunUntil(() => Menu != null && Menu.categorySelectorCanvas.alpha == 1f && SceneReady(MenuScene), 10f));
            // Reopening the menu initializes the app again and rebuilds all three tiles.
            Assert.True(GameManagerAppDrawing.GameInitalized);
            Assert.Equal(3, Menu.categorySelectorScroller.scrollRect.content.childCount);
        }

        [Fact]
        public void ChangedFreeCategoryIsNewUntilOpenedThenShowsItsDrawings()
        {
            Directory.CreateDirectory(JALRITO.Constants.LocalUrls.PersistentDataPath);
            // The saved ids for animals list the same drawings in another order, fish then cat,
            // and the test expects that to mark animals as new. Vehicles matches its data and
            // shows no badge.
            File.WriteAllText(JALRITO.Constants.LocalUrls.PersistentDataPath + "drawings.json",
                "{\"categories\":[{\"drawingIds\":[\"fish\",\"cat\"],\"categoryId\":\"animals\"},{\"drawingIds\":[\"car\"],\"categoryId\":\"vehicles\"}]}");
            OpenDrawingApp();
            var animals = GameObject.Find("category_animals").GetComponent<CategoryDrawingSelector>();
            var vehicles = GameObject.Find("category_vehicles").GetComponent<CategoryDrawingSelector>();
            Assert.True(animals.newDrawingSpecialGameObjects[0].activeSelf);
            Assert.False(vehicles.newDrawingSpecialGameObjects[0].activeSelf);

            OpenCategory("category_animals");

            Assert.Equal("animals", GameManagerAppDrawing.Instance.CurrentCategory.id);
            Assert.False(animals.newDrawingSpecialGameObjects[0].activeSelf);
            // Opening the category clears its badge and rewrites the file in data order, cat then
            // fish.
            Assert.Contains("[\"cat\",\"fish\"]", File.ReadAllText(JALRITO.Constants.LocalUrls.PersistentDataPath + "drawings.json"));
            Assert.False(Menu.categorySelectorCanvas.gameObject.activeSelf);
            Assert.True(Menu.goBackButton.gameObject.activeSelf);
            Assert.False(Menu.mainMenuButton.gameObject.activeSelf);
            Transform content = Menu.drawingSelectorScroller.scrollRect.content;
            Assert.Equal(2, content.childCount);
            Assert.Equal(Vector3.one, content.GetChild(1).localScale);
            Assert.NotNull(DrawingTile("cat").image.vectorGraphics);
            // The tile shows the same SVG asset that the category data holds, loaded when the
            // category opened.
            Assert.Same(DrawingTile("cat").image.vectorGraphics, GameManagerAppDrawing.DrawingData.categories[0].drawings[0].svgAsset);
            Assert.Equal(Color.white, DrawingTile("cat").paperImage.color);
            Assert.Equal(DrawingTile("fish").notAvailableBackgroundColor, DrawingTile("fish").paperImage.color);
        }

        [Fact]
        public void LockedCategoryAsksForTheFullVersionAndStaysClosed()
        {
            OpenDrawingApp();

            // Tapping a locked category opens the full-version panel and leaves the menu on the
            // category list with no category chosen.
            Tap("category_vehicles");
            Engine.Run(1f);

            Assert.True(PaywallAsked());
            Assert.Null(GameManagerAppDrawing.Instance.CurrentCategory);
            Assert.True(Menu.categorySelectorCanvas.gameObject.activeSelf);
            Assert.False(Menu.drawingSelectorCanvas.gameObject.activeSelf);
        }

        [Fact]
        public void BackButtonReturnsToTheCategoriesAndReleasesTheCategoryArt()
        {
            OpenDrawingApp();
            OpenCategory("category_animals");
            DrawingElementData cat = GameManagerAppDrawing.DrawingData.categories[0].drawings[0];
            Assert.NotNull(cat.svgAsset);

            UIClick.Click(Menu.goBackButton.gameObject);
            Engine.Run(1.5f);

            // Going back releases the category's SVG assets by setting them to null, but keeps
            // CurrentCategory set.
            Assert.Null(cat.svgAsset);
            Assert.True(Menu.categorySelectorCanvas.gameObject.activeSelf);
            Assert.False(Menu.drawingSelectorCanvas.gameObject.activeSelf);
            Assert.Equal("animals", GameManagerAppDrawing.Instance.CurrentCategory.id);
            Assert.Equal(3, Menu.categorySelectorScroller.scrollRect.content.childCount);
        }

        [Fact]
        public void ACategoryOpenedAgainPaintsTheChosenOutline()
        {
            // Opening, leaving and reopening a category checks that released art is loaded again,
            // so the painting outline is not empty.
            OpenDrawingApp();
            OpenCategory("category_animals");
            UIClick.Click(Menu.goBackButton.gameObject);
            Engine.Run(1.5f);
            OpenCategory("category_animals");

            PaintTheCat();

            Assert.NotNull(Painting.outlineSVGRenderer.vectorGraphics);
        }

        [Fact]
        public void LockedDrawingAsksForTheFullVersionButTheWeeklyOneOpens()
        {
            OpenDrawingApp();
            OpenCategory("category_animals");

            // Fish is locked, so tapping it only asks for the full version and the menu scene
            // stays current. The weekly car still opens the painting scene, even though its
            // vehicles category is locked.
            UIClick.Click(DrawingTile("fish").gameObject);
            Engine.Run(1.5f);
            Assert.True(PaywallAsked());
            Assert.Null(GameManagerAppDrawing.Instance.SelectedDrawing);
            Assert.Equal(MenuScene, ScenesManager.Instance.CurrentSceneName);

            UIClick.Click(Menu.goBackButton.gameObject);
            Engine.Run(1.5f);
            Tap("car");
            Assert.True(Engine.RunUntil(() => SceneReady(PaintingScene), 10f));
            Assert.Equal("car", GameManagerAppDrawing.Instance.SelectedDrawing.id);
        }

        [Fact]
        public void SubscribingUnlocksTheLockedTiles()
        {
            OpenDrawingApp();
            var vehicles = GameObject.Find("category_vehicles").GetComponent<CategoryDrawingSelector>();
            Assert.NotEqual(Color.white, vehicles.paperImage.color);

            // ApproveNextPurchase makes the store accept the following purchase, so the monthly
            // subscription completes within the two-second run.
            StandInStore.ApproveNextPurchase();
            IAPEvraLioWorld.Instance.BuySubscribeMonthly();
            Engine.Run(2f);

            Assert.True(IAPEvraLioWorld.IsSubscribed);
            // The component is looked up again after the purchase, before its colour is read.
            vehicles = GameObject.Find("category_vehicles").GetComponent<CategoryDrawingSelector>();
            Assert.Equal(Color.white, vehicles.paperImage.color);
            OpenCategory("category_vehicles");
            Assert.Equal("vehicles", GameManagerAppDrawing.Instance.CurrentCategory.id);
        }

        [Fact]
        public void PaintingScreenShowsTheDrawingWithTheDefaultTools()
        {
            OpenPainting();

            DrawingElementData cat = GameManagerAppDrawing.Instance.SelectedDrawing;
            Assert.Equal("cat", cat.id);
            Assert.Same(cat.svgAsset, Painting.outlineSVGRenderer.vectorGraphics);
            var scaler = Painting.outlineSVGRenderer.GetComponent<ScaleObjectInScreenSpace>();
            // The outline scaler fits width only, so its scale is expected to move away from one.
            Assert.True(scaler.scaleX && !scaler.scaleY);
            Assert.NotEqual(Vector3.one, scaler.transform.localScale);
            Assert.False(Painting.savedDrawingSprite.gameObject.activeSelf);
            // The controller's first two children are expected to be the poolers, lines first and
            // then sprites.
            Assert.Equal("Lines_Pooler", Painting.transform.GetChild(0).name);
            Assert.Equal("Sprites_Pooler", Painting.transform.GetChild(1).name);
            Assert.Equal(5, Painting.colors.Length);
            // Yellow is colors[2], the third colour. The feedback marker sits under its button,
            // and the first brush starts selected.
            Assert.Equal(Color.yellow, Painting.selectedColor.color);
            Assert.Same(Painting.colors[2].button.transform, Painting.selectedColorFeedback.parent);
            Assert.Same(Painting.brushes[0], Painting.selectedBrush);
            Assert.True(Painting.brushes[0].selectedFeedbackImage.gameObject.activeSelf);
            Assert.False(Painting.flashCanvas.gameObject.activeSelf);
        }

        [Fact]
        public void StrokeLeavesALineOfTheChosenColourThatUndoRemoves()
        {
            OpenPainting();
            // colors[0] is red.
            UIClick.Click(Painting.colors[0].button.gameObject);

            Stroke(-3f, 3f);
            Stroke(-3f, 0f, -2f);

            Assert.Equal(2, Strokes.childCount);
            var line = Strokes.GetChild(0).GetComponent<LineRenderer>();
            // Each line is named after its sorting order and brush. Each new stroke draws one
            // order higher, 6 for the first and 7 for the second, so later strokes render over
            // earlier ones.
            Assert.Equal("drawing_6_pencil", line.name);
            Assert.Equal(6, line.sortingOrder);
            Assert.Equal(Color.red, line.startColor);
            Assert.Equal(0.2f, line.startWidth, 3);
            Assert.True(line.positionCount > 5);
            // The line starts at the drag's world x of -3 and ends near 3; the end is checked to
            // only one decimal place.
            Assert.Equal(-3f, line.GetPosition(0).x, 2);
            Assert.Equal(3f, line.GetPosition(line.positionCount - 1).x, 1);
            Assert.Equal(7, Strokes.GetChild(1).GetComponent<LineRenderer>().sortingOrder);

            // Undo removes the most recent stroke and leaves the first line in place.
            UIClick.Click(Painting.undoButton.gameObject);
            Assert.Equal(1, Strokes.childCount);
            Assert.Same(line.transform, Strokes.GetChild(0));
        }

        [Fact]
        public void UndoAndClearRemoveStampsAndLines()
        {
            OpenPainting();
            Stroke(-3f, 3f);
            // brushes[2] stamps: its stroke becomes one instantiation_stamp_ group whose sprite
            // children take the selected colour.
            UIClick.Click(Painting.brushes[2].button.gameObject);
            Stroke(-3f, 3f);
            Transform stamps = Strokes.GetChild(1);
            Assert.StartsWith("instantiation_stamp_", stamps.name);
            Assert.True(stamps.childCount > 5);
            Assert.Equal(Painting.selectedColor.color, stamps.GetChild(0).GetComponent<SpriteRenderer>().color);

            UIClick.Click(Painting.undoButton.gameObject);
            // One frame passes after undo before the strokes are counted; reset then removes every
            // remaining stroke at once.
            Engine.Step();
            Assert.Equal(1, Strokes.childCount);
            UIClick.Click(Painting.resetButton.gameObject);
            Assert.Equal(0, Strokes.childCount);
            Assert.False(Painting.savedDrawingSprite.gameObject.activeSelf);
        }

        [Fact]
        public void PickingAPatternAnEraserAndAColourSetsTheActiveBrush()
        {
            OpenPainting();
            DrawingBrushSelector pattern = Painting.brushes[1], eraser = Painting.brushes[3];

            UIClick.Click(pattern.button.gameObject);
            // Choosing Stripes gives the pattern brush that pattern's line renderer and feedback
            // sprite. The first child of Dots is expected inactive.
            Tap("Stripes");
            Engine.Step();
            Assert.Same(pattern, Painting.selectedBrush);
            Assert.True(pattern.bottomMenu.gameObject.activeSelf);
            Assert.False(eraser.bottomMenu.gameObject.activeSelf);
            Assert.False(Painting.brushes[0].selectedFeedbackImage.gameObject.activeSelf);
            var stripes = GameObject.Find("Stripes").GetComponent<DrawingsPatternSelector>();
            Assert.Same(stripes.lineRenderer, pattern.lineRenderer);
            Assert.Same(stripes.spriteForUI, pattern.imageToSetForSelectedBrushFeedback.sprite);
            Assert.Same(stripes, Painting.selectedPattern);
            Assert.False(GameObject.Find("Dots").transform.GetChild(0).gameObject.activeSelf);
            Stroke(-3f, 3f);
            // A stripes stroke starts white, not in the selected yellow.
            Assert.Equal(Color.white, Strokes.GetChild(0).GetComponent<LineRenderer>().startColor);

            UIClick.Click(eraser.button.gameObject);
            Tap("Big");
            // Big sets the eraser width to 0.8 at once, before any frame runs.
            Assert.Equal(0.8f, eraser.lineWidth);
            Engine.Step();

            UIClick.Click(Painting.colors[4].button.gameObject);
            Engine.Step();
            Assert.Equal(Color.blue, Painting.selectedColor.color);
            Assert.Same(Painting.colors[4].button.transform, Painting.selectedColorFeedback.parent);
            // Picking blue also repaints the first brush's default colour images.
            Assert.Equal(Color.blue, Painting.brushes[0].defaultColorImages[0].color);
        }

        [Fact]
        public void FinishingSavesThePictureAndPlaysTheEnding()
        {
            OpenPainting();
            Stroke(-3f, 3f);

            UIClick.Click(Painting.endingButton.gameObject);
            // Half a second into the ending, the picture is already saved as Screenshot/cat.png
            // under persistent data, named after the drawing id, at full screen width. The canvas
            // no longer takes input, so a new stroke adds nothing.
            Engine.Run(0.5f);

            string saved = Path.Combine(Application.persistentDataPath, "Screenshot", "cat.png");
            Assert.True(File.Exists(saved));
            var picture = new Texture2D(2, 2);
            Assert.True(picture.LoadImage(File.ReadAllBytes(saved)));
            Assert.Equal(UnityEngine.Screen.width, picture.width);
            Assert.False(Painting.mainCanvas.interactable);
            Assert.True(Painting.flashCanvas.gameObject.activeSelf);
            Assert.Equal("paint", Painting.rabbitAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Stroke(-3f, 3f, 2f);
            Assert.Equal(1, Strokes.childCount);

            // By 3.5 seconds the ending has moved the camera to camEndingPos with size 16 and
            // given input back, without leaving the scene.
            Engine.Run(3f);
            Assert.Equal(16f, Camera.main.orthographicSize, 2);
            Assert.Equal(Painting.camEndingPos.position, Camera.main.transform.position);
            Assert.True(Painting.mainCanvas.interactable);
            Assert.Equal(1f, Painting.mainCanvas.alpha);
            Assert.Equal(PaintingScene, ScenesManager.Instance.CurrentSceneName);
        }

        [Fact]
        public void GoBackAfterTheEndingReopensTheMenuOnTheChosenCategory()
        {
            OpenPainting();
            UIClick.Click(Painting.endingButton.gameObject);
            Engine.Run(3.5f);

            // GoBackButton is found by name. Going back is expected to reopen the menu on the
            // drawing list of the cat's category.
            Assert.True(UIClick.Click(GameObject.Find("GoBackButton")));
            Assert.True(Engine.RunUntil(() => Menu != null && SceneReady(MenuScene), 10f));
            Engine.Run(1.5f);
            Assert.True(Menu.drawingSelectorCanvas.gameObject.activeSelf);
            Assert.NotNull(DrawingTile("cat"));
        }

        [Fact]
        public void SavedPictureLoadsBackAndResizes()
        {
            OpenPainting();
            UIClick.Click(Painting.endingButton.gameObject);
            Engine.Run(0.5f);
            ScreenshotController screenshot = Painting.screenshotController;
            Texture2D loaded = null;

            // Loading runs asynchronously, so the callback's texture is checked after a short run;
            // it must be lastLoadedTexture at screen width.
            screenshot.LoadScreenshotFromLocal("cat.png", texture => loaded = texture);
            Engine.Run(0.2f);
            Assert.Same(screenshot.lastLoadedTexture, loaded);
            Assert.Equal(UnityEngine.Screen.width, loaded.width);

            // Setting testResize makes the next frame resize the loaded texture in place to 500
            // wide and show it on test.
            screenshot.testResize = true;
            Engine.Step();
            Assert.Same(loaded, screenshot.test.texture);
            Assert.Equal(500, loaded.width);
            // The file is written at once, and its height matches the last argument, 40.
            screenshot.ResizeTextureAndSaveToPersistentData("small.png", 50, 40);
            var small = new Texture2D(2, 2);
            small.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Screenshot", "small.png")));
            Assert.Equal(40, small.height);
        }

        [Fact]
        public void ReturningFromPaintingReopensTheCategoryWithTheSameManager()
        {
            OpenPainting();
            GameManagerAppDrawing manager = GameManagerAppDrawing.Instance;

            ScenesManager.Instance.FadeAndLoadScene(MenuScene, true, false, true, true);
            Assert.True(Engine.RunUntil(() => Menu != null && SceneReady(MenuScene), 10f));
            Engine.Run(1.5f);

            // Coming back to the menu keeps the same single manager and reopens the cat's category
            // with its two drawings.
            Assert.Same(manager, GameManagerAppDrawing.Instance);
            Assert.Single(Object.FindObjectsOfType<GameManagerAppDrawing>());
            Assert.True(Menu.drawingSelectorCanvas.gameObject.activeSelf);
            Assert.Equal(2, Menu.drawingSelectorScroller.scrollRect.content.childCount);
        }

        [Fact]
        public void MiniMenuButtonHandsItsTemplateToTheBrush()
        {
            OpenPainting();
            GameObject go = Build.Rect("MiniMenu", Painting.mainCanvas.transform).gameObject;
            var highlight = Build.Rect("Highlight", go.transform);
            Button close = Build.Button("Close", go.transform);
            var star = new ButtonAndBrush { button = Build.Button("Star", go.transform), sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero), objectToInstantiate = new GameObject("StarStamp").AddComponent<SpriteRenderer>() };
            star.button.GetComponent<RectTransform>().position = new Vector3(300f, 200f, 0f);
            var menu = go.AddComponent<BrushSelectorMiniMenuController>();
            // Engine.Set writes the menu's non-public fields by name before its first frame. The
            // star is the second selector, after a plain Dot one.
            Engine.Set(menu, "m_selectedFeedbackRectTrans", highlight);
            Engine.Set(menu, "closeButton", close);
            Engine.Set(menu, "m_selectors", new[] { new ButtonAndBrush { button = Build.Button("Dot", go.transform) }, star });
            Engine.Step();
            DrawingBrushSelector stamp = Painting.brushes[2];

            // Once Initialize ties the menu to the stamp brush, clicking the star copies its
            // prefab and sprite onto the brush and moves the highlight to the star button's
            // position.
            menu.Initialize(stamp);
            UIClick.Click(star.button.gameObject);
            Assert.Same(star.objectToInstantiate, stamp.objectToInstantiate);
            Assert.Same(star.sprite, stamp.imageToSetForSelectedBrushFeedback.sprite);
            Assert.Equal(new Vector3(300f, 200f, 0f), highlight.position);
            Assert.Same(star, menu.GetSelectedBrush());

            // Close hides both the menu object and its own button.
            UIClick.Click(close.gameObject);
            Assert.False(go.activeSelf);
            Assert.False(close.gameObject.activeSelf);
        }

        [Fact]
        public void TextureUnderTheBrushBecomesAPaintTarget()
        {
            StartGame();
            // The brush is placed at the screen centre in screen coordinates, in front of the
            // scene camera.
            Build.SceneCamera(5f);
            var board = new GameObject("Board");
            board.AddComponent<BoxCollider>();
            board.AddComponent<MeshRenderer>();
            var paint = board.AddComponent<DrawingTexture>();
            paint.clearColour = Color.green;
            paint.paintShader = new Material(Shader.Find("Paint"));
            paint.brushPosition = new GameObject("Brush").transform;
            paint.ResetDrawing();
            paint.brushPosition.position = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);

            Engine.Step(2);

            // After two frames, the board's material is expected to show a 1024-wide RenderTexture
            // as its paint target. SelectSize passes straight to the shader's _PaintBrushSize.
            var target = Assert.IsType<RenderTexture>(board.GetComponent<MeshRenderer>().material.mainTexture);
            Assert.Equal(1024, target.width);
            paint.SelectSize(3f);
            Assert.Equal(3f, paint.paintShader.GetFloat("_PaintBrushSize"));
        }
    }
}
