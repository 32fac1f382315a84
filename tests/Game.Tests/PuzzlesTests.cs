/*
 * Drives the puzzles app end to end through the simulated engine. Each test opens the menu scene,
 * taps UI components and then checks menu visibility, saved state and spawned game objects. The
 * helpers build on each other: OpenPuzzles loads the scene, Category and Puzzle find tiles by data
 * id inside the scrollers' content, and Button finds one visible scene-wide component by a
 * predicate. StartPuzzle chains these taps from category to a running game. Menu and App read the
 * live singletons on every access, and tests compare them with references captured earlier to see
 * whether the manager survived a scene change.
 */
using System.IO;
using System.Linq;
using CCPUZZLES;
using CCPUZZLES.Managers;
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
    public class PuzzlesTests : GameTest
    {
        /// <summary>
        /// Expression-bodied, so each access reads the current singleton and never keeps a
        /// reference from an earlier scene.
        /// </summary>
        static PuzzleSelectionMenuController Menu => PuzzleSelectionMenuController.Instance;
        static GameManagerAppPuzzles App => GameManagerAppPuzzles.Instance;
        /// <summary>
        /// File.ReadAllText throws if puzzles.json has not been written, so callers read it only
        /// after the menu has opened.
        /// </summary>
        static string SavedIds => File.ReadAllText(Constants.LocalUrls.PersistentDataPath + "puzzles.json");

        // Opens the app as the hub's loader does (preload the scene, then fade to it) and waits for the menu to settle.
        void OpenPuzzles()
        {
            StartGame();
            // FadeAndLoadScene runs only inside the preload completion callback, so the scene load
            // cannot begin before the dependencies finish.
            AddressablesManager.PreloadDependencies(PuzzlesScenes.Menu, op => ScenesManager.Instance.FadeAndLoadScene(PuzzlesScenes.Menu, true, false, true, true));
            // RunUntil returns false when the 10f limit passes, so a menu that never settles fails
            // the test instead of hanging it.
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == PuzzlesScenes.Menu && !ScenesManager.Instance.IsLoadingScene, 10f));
            // Lets the menu finish settling before tests check tile scales, which are expected to
            // equal one, and tile colours.
            Engine.Run(1.5f);
        }

        static void Tap(Component target)
        {
            // Fails the test if the click does not reach the target, then runs for one unit so the
            // handler's menu switches have finished before the next assertion.
            Assert.True(UIClick.Click(target.gameObject));
            Engine.Run(1f);
        }

        /// <summary>
        /// Includes inactive children, so tiles in a hidden scroller are still found. Single throws
        /// if no tile or several tiles share the id.
        /// </summary>
        static PuzzlesCategorySelectorUI Category(string id) => Menu.categorySelectorScroller.scrollRect.content.GetComponentsInChildren<PuzzlesCategorySelectorUI>(true).Single(c => c.categoryData.id == id);
        static PuzzleSelectionImageSelector Puzzle(string id) => Menu.puzzleSelectorScroller.scrollRect.content.GetComponentsInChildren<PuzzleSelectionImageSelector>(true).Single(p => p.puzzleData.id == id);
        /// <summary>
        /// FindObjectsOfType skips inactive objects, so the wanted button must be visible and must
        /// be the only match.
        /// </summary>
        static T Button<T>(System.Func<T, bool> which) where T : Component => Object.FindObjectsOfType<T>().Single(which);

        /// <summary>
        /// Uses activeInHierarchy, so a menu whose parent is disabled counts as hidden even when
        /// its own active flag is set.
        /// </summary>
        static bool Shown(Component menu) => menu.gameObject.activeInHierarchy;

        /// <summary>
        /// The paywall counts as asked when the full-version prompt object is active in the
        /// hierarchy.
        /// </summary>
        static bool PaywallAsked() => UIManager.GetFullVersionTools.gameObject.activeInHierarchy;

        // From the category menu: the animals category, the free puzzle, then a difficulty and a mode; waits for the puzzle.
        static PuzzleGameController StartPuzzle(GameMode mode, GameDifficulty difficulty)
        {
            Tap(Category("animals"));
            // The paywall test shows dog locked in this category, so cat is the puzzle that
            // reaches the game without a purchase.
            Tap(Puzzle("cat"));
            // Difficulty is tapped before mode; once the mode tap has run, the game is expected to
            // start loading.
            Tap(Button<PuzzlesSelectGameDifficultyButton>(b => b.difficulty == difficulty));
            Tap(Button<PuzzlesSelectGameModeButton>(b => b.gameMode == mode));
            Assert.Equal(mode, App.CurrentGameMode);
            // Waits for the controller and its instantiated puzzle.
            // MissingPuzzlePrefabStartsNoGame shows the controller can exist with a null
            // puzzleInstance.
            Assert.True(Engine.RunUntil(() => PuzzleGameController.Instance != null && PuzzleGameController.Instance.puzzleInstance != null, 10f));
            Engine.Run(1f);
            return PuzzleGameController.Instance;
        }

        /// <summary>
        /// Gives the pixel point that Pointer expects; the depth returned by WorldToScreenPoint is
        /// dropped by the Vector2 conversion.
        /// </summary>
        static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        static void WaitForTheMenuAgain()
        {
            // Gives the end-of-game effects time to run, then waits for the menu scene to load and
            // settle again before its state is read.
            Engine.Run(2f);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == PuzzlesScenes.Menu && !ScenesManager.Instance.IsLoadingScene, 10f));
            Engine.Run(2f);
        }

        [Fact]
        public void AppLoadsItsDataOnceAndShowsTheMenu()
        {
            // Counts callback calls, so a second initialization would show up as 2 instead of 1.
            int initialized = 0;
            GameManagerAppPuzzles.OnGameInitializedCallback = () => initialized++;
            OpenPuzzles();

            Assert.True(GameManagerAppPuzzles.GameInitalized);
            Assert.Equal(1, initialized);
            // Assert.Same checks reference identity, so the app must hold the addressable
            // singleton itself.
            Assert.Same(ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance, GameManagerAppPuzzles.PuzzlesData);
            Assert.Equal("Puzzles", Constants.Apps.CurrentApp);
            Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
            Assert.Equal(GameDifficulty.Medium, App.CurrentDifficulty);
            Assert.False(ScenesManager.Instance.IsFading);
            // Reads the private fader by field name; an alpha of 0 means the fade-in has finished
            // and nothing covers the menu.
            Assert.Equal(0f, ((CanvasGroup)Engine.Get(ScenesManager.Instance, "faderCanvasGroup")).alpha);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MissingDataLeavesTheMenuEmpty()
        {
            StartGame();
            string data = Assets.DataFolder;
            // Pointing the data folder at the player folder leaves the data addressable
            // unresolvable. The finally block restores the folder even if loading throws, so later
            // tests load real data.
            Assets.DataFolder = PlayerFolder;
            try
            {
                AddressablesManager.PreloadDependencies(PuzzlesScenes.Menu, op => ScenesManager.Instance.FadeAndLoadScene(PuzzlesScenes.Menu, true, false, true, true));
                Engine.Run(4f);
            }
            finally { Assets.DataFolder = data; }

            Assert.True(Logged("Could not retrieve DrawingsData addressable!"));
            // Initialization still completes with null data, and no category tiles are built.
            Assert.True(GameManagerAppPuzzles.GameInitalized);
            Assert.Null(GameManagerAppPuzzles.PuzzlesData);
            Assert.Empty(Object.FindObjectsOfType<PuzzlesCategorySelectorUI>());
        }

        [Fact]
        public void MenuShowsTheCategoriesAndTheWeeklyPuzzleAndSavesTheIds()
        {
            OpenPuzzles();

            Transform tiles = Menu.categorySelectorScroller.scrollRect.content;
            // Expects exactly three children in this order: one named "boat", then two cloned
            // category tiles.
            Assert.Equal(new[] { "boat", "CategoryTile(Clone)", "CategoryTile(Clone)" }, Enumerable.Range(0, tiles.childCount).Select(i => tiles.GetChild(i).name));
            Assert.True(Menu.puzzleOfTheWeekSelector.puzzleData.isFree);
            Assert.Equal(Vector3.one, tiles.GetChild(2).localScale);
            // On a first run the animals badge is on and the vehicles badge is off, while the
            // locked vehicles box is tinted 0.5 grey.
            Assert.True(Category("animals").newDrawingSpecialGameObjects[0].activeSelf);
            Assert.False(Category("vehicles").newDrawingSpecialGameObjects[0].activeSelf);
            Assert.NotNull(Category("animals").categoryImage.sprite);
            Assert.Equal(Color.white, Category("animals").boxImage.color);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Category("vehicles").boxImage.color);
            Assert.True(Shown(Menu.categorySelectorMenu) && !Shown(Menu.puzzleSelectorMenu) && !Shown(Menu.gameModeSelectorMenu));
            Assert.True(Shown(Menu.goToMainMenuButton) && !Shown(Menu.goToCategorySelectionMenu) && !Shown(Menu.goToPuzzleSelectionMenu));
            // Ids are written per category in data order (vehicles: truck then boat); the next
            // test shows that the following launch compares against this file.
            Assert.Equal("{\"categories\":[{\"categoryId\":\"animals\",\"puzzleIds\":[\"cat\",\"dog\"]},{\"categoryId\":\"vehicles\",\"puzzleIds\":[\"truck\",\"boat\"]}]}", SavedIds);
        }

        [Fact]
        public void SavedIdsDecideWhichCategoriesAreNew()
        {
            // Animals matches the data exactly, while vehicles lists the same ids in the other
            // order. Only vehicles is expected to be marked new, so the comparison depends on
            // order.
            File.WriteAllText(Constants.LocalUrls.PersistentDataPath + "puzzles.json",
                "{\"categories\":[{\"categoryId\":\"animals\",\"puzzleIds\":[\"cat\",\"dog\"]},{\"categoryId\":\"vehicles\",\"puzzleIds\":[\"boat\",\"truck\"]}]}");
            OpenPuzzles();

            Assert.False(Category("animals").categoryData.isNew);
            Assert.False(Category("animals").newDrawingSpecialGameObjects[0].activeSelf);
            Assert.True(Category("vehicles").newDrawingSpecialGameObjects[0].activeSelf);
            // After the comparison the file is rewritten in data order.
            Assert.Contains("\"puzzleIds\":[\"truck\",\"boat\"]", SavedIds);
        }

        [Fact]
        public void WeeklyPuzzleFallsBackToARandomEntryThenToTheLastFreeCategory()
        {
            var data = ScriptableObject.CreateInstance<PuzzlesDataScriptableObject>();
            var old = new PuzzleOfTheWeekContainer { data = new PuzzleElementData("old", ""), startingDate = "01-01-2018", endingDate = "07-01-2018" };
            data.puzzlesOfTheWeek = new[] { old };
            // The only entry's range has already ended, yet it is still returned, because with
            // nothing in range the method falls back to an entry from the list.
            Assert.Same(old.data, data.GetPuzzleOfTheWeek(null));
            // A range written with two-digit years is also parsed and is expected to contain the
            // current day.
            Assert.True(new PuzzleOfTheWeekContainer { startingDate = "01-01-20", endingDate = "31-12-49" }.IsInRange());

            var free = new PuzzleElementData("free", "");
            data.puzzlesOfTheWeek = new PuzzleOfTheWeekContainer[0];
            data.categories = new[]
            {
                new CategoryPuzzlesData { isFree = true, puzzles = new[] { new PuzzleElementData("first", "") } },
                new CategoryPuzzlesData { isFree = true, puzzles = new[] { free } },
                new CategoryPuzzlesData { isFree = false, puzzles = new[] { new PuzzleElementData("locked", "") } },
            };
            // With an empty weekly list, "first" sits in an earlier free category and "locked" in
            // a non-free one, so only "free" matches a pick from the last free category.
            Assert.Same(free, data.GetPuzzleOfTheWeek(null));
        }

        [Fact]
        public void FreeCategoryOpensItsPuzzlesAndReopensWithoutReloading()
        {
            OpenPuzzles();

            Tap(Category("animals"));

            Assert.Equal("animals", App.CurrentCategoryID);
            Assert.False(Category("animals").categoryData.isNew);
            Assert.False(Category("animals").newDrawingSpecialGameObjects[0].activeSelf);
            // Opening a category hides the category menu and swaps the back-to-hub button for a
            // back-to-categories button.
            Assert.True(!Shown(Menu.categorySelectorMenu) && Shown(Menu.puzzleSelectorMenu));
            Assert.True(!Shown(Menu.goToMainMenuButton) && Shown(Menu.goToCategorySelectionMenu));
            PuzzleSelectionImageSelector cat = Puzzle("cat"), dog = Puzzle("dog");
            Assert.Equal(Vector3.one, dog.transform.localScale);
            Assert.Equal("cat", cat.image.texture.name);
            // Free cat is framed in Unity's yellow; locked dog stays 0.5 grey.
            Assert.Equal(new Color(1f, 0.92f, 0.016f, 1f), cat.frameImage.color);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), dog.frameImage.color);

            Tap(Menu.goToCategorySelectionMenu);
            Tap(Category("animals"));
            // Going back and reopening the same category must reuse the same tile component, so
            // the puzzle list is not rebuilt.
            Assert.Same(cat, Puzzle("cat"));
            Assert.True(Shown(Menu.puzzleSelectorMenu));
        }

        [Fact]
        public void LockedCategoryAndPuzzleAskForThePaywallAndOpenNothing()
        {
            OpenPuzzles();
            Engine.Log.Clear();

            Tap(Category("vehicles"));
            Assert.True(PaywallAsked());
            // A locked category leaves the category id unset and keeps the category menu showing.
            Assert.True(string.IsNullOrEmpty(App.CurrentCategoryID));
            Assert.True(Shown(Menu.categorySelectorMenu) && !Shown(Menu.puzzleSelectorMenu));

            Tap(Category("animals"));
            Engine.Log.Clear();
            Tap(Puzzle("dog"));
            Assert.True(PaywallAsked());
            // A locked puzzle sets no texture, and the mode menu stays hidden.
            Assert.Null(App.SelectedPuzzleTexture);
            Assert.True(Shown(Menu.puzzleSelectorMenu) && !Shown(Menu.gameModeSelectorMenu));
        }

        [Fact]
        public void FreePuzzleOpensTheGameModesWithItsPicture()
        {
            OpenPuzzles();
            Tap(Category("animals"));

            Tap(Puzzle("cat"));
            // The extra half unit lets the mode buttons finish scaling before their scale is
            // checked.
            Engine.Run(0.5f);

            Assert.Same(Puzzle("cat").puzzleTexture, App.SelectedPuzzleTexture);
            Assert.True(Shown(Menu.gameModeSelectorMenu) && !Shown(Menu.puzzleSelectorMenu));
            Assert.True(Shown(Menu.goToPuzzleSelectionMenu) && !Shown(Menu.goToCategorySelectionMenu));
            Assert.All(Object.FindObjectsOfType<PuzzlesSelectGameModeButton>(), b =>
            {
                Assert.Same(App.SelectedPuzzleTexture, b.puzzleImage.texture);
                // Compared to three decimal places, so a tweened scale that ends a hair off 1
                // still passes.
                Assert.Equal(1f, b.transform.localScale.x, 3);
            });
        }

        [Fact]
        public void GameModesShowTheStoredDifficultyWhenTheMenuFirstOpens()
        {
            OpenPuzzles();
            Tap(Category("animals"));

            Tap(Puzzle("cat"));

            // The Medium button's own colour is the reference, so the mode frames are checked
            // against whatever Medium uses; Medium is the stored difficulty found at startup.
            Color medium = Button<PuzzlesSelectGameDifficultyButton>(b => b.difficulty == GameDifficulty.Medium).difficultyColor;
            Assert.All(Object.FindObjectsOfType<PuzzlesSelectGameModeButton>(), b =>
            {
                Assert.Equal(medium, b.frameImage.color);
                Assert.True(b.medium.activeSelf && !b.hard.activeSelf && !b.easy.activeSelf);
            });
        }

        [Fact]
        public void DifficultyButtonMarksItselfAndTheModeButtons()
        {
            OpenPuzzles();
            Tap(Category("animals"));
            Tap(Puzzle("cat"));

            Tap(Button<PuzzlesSelectGameDifficultyButton>(b => b.difficulty == GameDifficulty.Hard));

            Assert.Equal(GameDifficulty.Hard, App.CurrentDifficulty);
            Assert.All(Object.FindObjectsOfType<PuzzlesSelectGameDifficultyButton>(), b =>
            {
                bool hard = b.difficulty == GameDifficulty.Hard;
                // Only the selected button is enlarged to 1.2 and shows its background; the others
                // stay at 1.
                Assert.Equal(hard ? 1.2f : 1f, b.transform.localScale.x, 3);
                Assert.Equal(hard, b.selectedBackground.gameObject.activeSelf);
            });
            Assert.All(Object.FindObjectsOfType<PuzzlesSelectGameModeButton>(), b =>
            {
                // With Hard chosen, every mode frame turns pure red and only the hard marker is
                // active.
                Assert.Equal(Color.red, b.frameImage.color);
                Assert.True(b.hard.activeSelf && !b.medium.activeSelf && !b.easy.activeSelf);
            });
        }

        [Fact]
        public void TopButtonsMoveBetweenTheMenusAndBackToTheHub()
        {
            OpenPuzzles();

            Tap(Menu.puzzleOfTheWeekSelector);
            // The weekly tile goes straight to the modes with no current category, using the
            // "boat" texture.
            Assert.Null(Menu.CurrentCategory);
            Assert.Equal("boat", App.SelectedPuzzleTexture.name);
            Assert.True(Shown(Menu.gameModeSelectorMenu));

            // With no category chosen, the back button from the modes returns to the category
            // list.
            Tap(Menu.goToPuzzleSelectionMenu);
            Assert.True(Shown(Menu.categorySelectorMenu) && !Shown(Menu.puzzleSelectorMenu) && !Shown(Menu.gameModeSelectorMenu));
            Assert.True(Shown(Menu.goToMainMenuButton) && !Shown(Menu.goToPuzzleSelectionMenu));

            Tap(Menu.goToMainMenuButton);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "JALRITO_Game_Selection" && !ScenesManager.Instance.IsLoadingScene, 10f));
            // Uses Unity's overloaded ==, which treats a destroyed object as null, so this checks
            // that the manager did not survive the move to the hub.
            Assert.True(App == null);
        }

        [Theory]
        [InlineData(GameMode.Jigsaw, GameDifficulty.Medium)]
        [InlineData(GameMode.Shapes, GameDifficulty.Easy)]
        [InlineData(GameMode.Shattered, GameDifficulty.Hard)]
        public void DeckPuzzleIsPlayedToTheEndAndBackToTheCategory(GameMode mode, GameDifficulty difficulty)
        {
            OpenPuzzles();
            // Captured before play so the end of the test can confirm the same manager survives
            // the game and the return trip.
            GameManagerAppPuzzles app = App;
            PuzzleGameController game = StartPuzzle(mode, difficulty);

            // The prefab is chosen by mode and difficulty; Jigsaw with Medium gives
            // "Jigsaw_Medium(Clone)".
            Assert.Equal(mode + "_" + difficulty + "(Clone)", game.puzzleInstance.name);
            Assert.Same(app.SelectedPuzzleTexture, game.textureMaterials[0].mainTexture);
            Assert.Equal(LayerMask.NameToLayer("TransparentFX"), game.containerCollider.gameObject.layer);
            JigsawPiece[] pieces = game.puzzleInstance.GetComponentsInChildren<JigsawPiece>(true);
            Assert.Equal(pieces.Length, game.numberOfPieces);
            // x = -4 + 4 × sibling index, so indices 0, 1 and 2 give -4, 0 and 4 at y -3.8. These
            // deck pieces are at half scale and the rest wait inactive.
            Assert.All(pieces.Take(3), p => Assert.Equal(new Vector3(-4f + 4f * p.transform.GetSiblingIndex(), -3.8f, -10f), p.transform.position));
            Assert.All(pieces.Take(3), p => Assert.Equal(0.5f, p.transform.localScale.x));
            Assert.All(pieces.Skip(3), p => Assert.False(p.gameObject.activeSelf));

            // Taken out of the deck it grows to full size; dropped away from its place it goes back, small.
            JigsawPiece first = pieces[0];
            Pointer.Down(Screen(first.transform.position));
            // Two steps let the press register on the piece before the pointer moves.
            Engine.Step(2);
            Pointer.Move(Screen(new Vector3(6f, 1f, 0f)));
            Engine.Run(0.5f);
            // A held piece sits at z -12, in front of the deck's z of -10.
            Assert.True(Vector3.Distance(new Vector3(6f, 1f, -12f), first.transform.position) < 0.01f);
            Assert.Equal(1f, first.transform.localScale.x, 3);
            Pointer.Up();
            Engine.Run(0.5f);
            // Released away from its slot, the piece returns exactly to its stored deckPosition.
            Assert.Equal(first.deckPosition, first.transform.position);
            Assert.Equal(0.5f, first.transform.localScale.x);

            for (int i = 0; i < pieces.Length; i++)
            {
                // First throws if no touchable piece is left below y -3, so the deck must offer a
                // new piece after each placement.
                JigsawPiece piece = pieces.First(p => p.allowTouch && p.transform.position.y < -3f);
                // The target is the piece's start local position converted through its parent into
                // world space, which is its solved slot.
                Pointer.Drag(Screen(piece.transform.position), Screen(piece.transform.parent.TransformPoint(piece.piece.startLocalPosition)));
                Engine.Run(0.6f);
                Assert.False(piece.allowTouch);
                Assert.Equal(i + 1, game.placedPieces);
            }
            // Compared as Vector2, so only x and y must match after snapping and depth is ignored.
            Assert.All(pieces, p => Assert.Equal((Vector2)p.piece.startLocalPosition, (Vector2)p.transform.localPosition));
            // Reads the private outliner renderers; alpha 0 means every outline is hidden once the
            // puzzle is solved.
            Assert.All(pieces, p => Assert.Equal(0f, ((SVGImporter.SVGRenderer[])Engine.Get(p, "m_outliners"))[0].color.a));
            Assert.True(game.starParticles.isPlaying);

            WaitForTheMenuAgain();
            Assert.Empty(Engine.Errors);
            Assert.Same(app, App);
            // After a finished game, the menu reopens on the puzzle list of the category that was
            // played.
            Assert.True(Shown(Menu.puzzleSelectorMenu) && !Shown(Menu.categorySelectorMenu));
            Assert.Equal("animals", Menu.CurrentCategory.id);
        }

        [Fact]
        public void SwapPuzzleIsPlayedToTheEndByDroppingPiecesOnEachOther()
        {
            OpenPuzzles();
            PuzzleGameController game = StartPuzzle(GameMode.Swap, GameDifficulty.Medium);

            SwapPiece[] pieces = game.puzzleInstance.GetComponentsInChildren<SwapPiece>();
            Assert.Equal(6, game.numberOfPieces);
            // No piece may start within 0.1 of its solved slot, so every piece has to be moved at
            // least once.
            Assert.DoesNotContain(pieces, p => Vector2.Distance(p.transform.localPosition, p.piece.startLocalPosition) < 0.1f);
            Assert.All(pieces, p => Assert.Equal(0.95f, p.transform.localScale.x, 3));
            // All pieces sit at z -2, and unsolved ones are scaled to 0.95.
            Assert.All(pieces, p => Assert.Equal(-2f, p.transform.position.z));
            // Swap mode hides the jigsaw container and shows its own background.
            Assert.True(!game.containerBackground.activeSelf && !game.containerParent.gameObject.activeSelf && game.swapBackground.activeSelf);

            // Dropped where no other piece lies, it goes back.
            Vector3 start = pieces[0].transform.position;
            Pointer.Drag(Screen(start), Screen(new Vector3(7f, -4f, 0f)));
            Engine.Run(0.5f);
            Assert.True(Vector3.Distance(start, pieces[0].transform.position) < 0.01f);
            Assert.Equal(0, game.placedPieces);

            // Bounded by the piece count, and the loop stops as soon as every piece counts as
            // placed.
            for (int i = 0; i < pieces.Length && game.placedPieces < game.numberOfPieces; i++)
            {
                SwapPiece piece = pieces.First(p => !p.inGoodPosition);
                // Single finds the one piece now lying in the chosen piece's solved slot; dropping
                // onto it is expected to swap them.
                SwapPiece occupant = pieces.Single(p => Vector2.Distance(p.transform.localPosition, piece.piece.startLocalPosition) < 0.1f);
                Pointer.Drag(Screen(piece.transform.position), Screen(occupant.transform.position));
                Engine.Run(0.5f);
                Assert.True(piece.inGoodPosition);
                // A piece in its correct place grows from 0.95 to full scale.
                Assert.Equal(1f, piece.transform.localScale.x, 3);
            }
            Assert.Equal(game.numberOfPieces, game.placedPieces);
            // Once the puzzle is finished, no piece allows dragging.
            Assert.All(pieces, p => Assert.False(p.AllowDrag()));

            WaitForTheMenuAgain();
            Assert.Empty(Engine.Errors);
            Assert.True(Shown(Menu.puzzleSelectorMenu));
        }

        [Fact]
        public void MissingPuzzlePrefabStartsNoGame()
        {
            OpenPuzzles();
            // Registering the medium jigsaw prefab path as null makes its load fail. Difficulty is
            // left at the default Medium, so this is the prefab that gets requested.
            Assets.Register("Puzzles/Addressable_Resources/Jigsaw_Medium.prefab", null);
            Tap(Category("animals"));
            Tap(Puzzle("cat"));
            Tap(Button<PuzzlesSelectGameModeButton>(b => b.gameMode == GameMode.Jigsaw));
            Engine.Run(2f);

            Assert.True(Logged("game could not be initialized because addressable was not found!"));
            // The controller exists but holds no puzzle, and no pieces were spawned.
            Assert.Null(PuzzleGameController.Instance.puzzleInstance);
            Assert.Empty(Object.FindObjectsOfType<JigsawPiece>());
        }

        [Fact]
        public void SubscribingRebuildsTheMenuWithoutTheLocks()
        {
            OpenPuzzles();
            Tap(Category("animals"));
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Puzzle("dog").frameImage.color);

            // Approving the next purchase lets the monthly subscription succeed. The open menu is
            // expected to refresh in place, without a reload.
            StandInStore.ApproveNextPurchase();
            IAPEvraLioWorld.Instance.BuySubscribeMonthly();
            Engine.Run(2f);

            Assert.True(IAPEvraLioWorld.IsSubscribed);
            // Vehicles loses its grey tint and dog's frame turns yellow, while the puzzle list
            // stays open.
            Assert.Equal(Color.white, Category("vehicles").boxImage.color);
            Assert.Equal(new Color(1f, 0.92f, 0.016f, 1f), Puzzle("dog").frameImage.color);
            Assert.True(Shown(Menu.puzzleSelectorMenu));
            Tap(Menu.goToCategorySelectionMenu);
            Tap(Category("vehicles"));
            // Vehicles now opens instead of showing the paywall.
            Assert.Equal("vehicles", App.CurrentCategoryID);
        }

        [Fact]
        public void LabelShowsItsObjectsNameWithoutUnderscoresOrClone()
        {
            // With no target set, the component uses its own object's name, so "Red_Truck(Clone)"
            // becomes "Red Truck".
            var own = new GameObject("Red_Truck(Clone)").AddComponent<SetTextMeshEqualToGameObjectName>();
            var other = new GameObject("Label").AddComponent<SetTextMeshEqualToGameObjectName>();
            other.gameObjectToSetNameOf = new GameObject("Big_Blue_Boat");
            // One step runs the new components so their text is set.
            Engine.Step();

            Assert.Equal("Red Truck", own.GetComponent<TextMesh>().text);
            Assert.Equal("Big Blue Boat", other.GetComponent<TextMesh>().text);
        }

        [Fact]
        public void DebugTextCollectsTheMenuLoadTrail()
        {
            Text trail = null;
            // Replaces the menu scene's builder so it adds a Text and puts it into the
            // controller's private debugText field before the scene loads. This way the trail is
            // recorded from the start.
            Engine.RegisterScene(PuzzlesScenes.Menu, () =>
            {
                PuzzlesScenes.BuildMenu();
                trail = Build.Text("DebugText", GameObject.Find("PuzzlesMenuCanvas").transform);
                Engine.Set(GameObject.Find("PuzzlesMenuCanvas").GetComponent<PuzzleSelectionMenuController>(), "debugText", trail);
            });
            OpenPuzzles();

            // Separators are matched exactly, so changing the spacing of a logged message breaks
            // this test.
            Assert.StartsWith("Instance scriptable doesnt exists.starting to load   --> Loaded. Success: True   --> game initialized   --> ", trail.text);
            Assert.Contains("started getting puzzle of the week   -->   found puzzle of the week in range!   -->   ", trail.text);
            Assert.Contains("  --> Called INITIALIZE()  -->  finished to initialize!", trail.text);
        }
    }
}
