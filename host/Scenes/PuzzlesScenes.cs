/*
 * Builds the puzzles menu and game scenes and registers twelve puzzle prefabs, one for each game
 * mode and difficulty. Register keys each prefab by its Mode_Difficulty name under
 * Puzzles/Addressable_Resources, and ModeResources uses the same names as each mode's texture
 * paths. BuildMenu creates the app manager object and a canvas of category, puzzle and game-mode
 * menus, all handed to one PuzzleSelectionMenuController. BuildGame builds the bottom deck and its
 * three slots and passes them, with each mode's resources, to the PuzzleGameController.
 */
using CCPUZZLES;
using CCPUZZLES.Managers;
using SVGImporter;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The puzzles app: its menu "JALRITO_CC_Puzzles_Selection_Menu" (the app's manager, kept across
    /// loads, and the category, puzzle and game-mode menus) and its game "CC_Puzzles_Game", with the
    /// puzzle prefabs the game names (a grid of pieces per mode and difficulty).
    /// </summary>
    public static class PuzzlesScenes
    {
        public const string Menu = "JALRITO_CC_Puzzles_Selection_Menu";
        public const string Game = "CC_Puzzles_Game";
        /// <summary>
        /// Index d is cast to GameDifficulty in BuildMenu and picks the grid size in Register.
        /// </summary>
        public static readonly string[] Difficulties = { "Easy", "Medium", "Hard" };

        public static void Register()
        {
            Engine.RegisterScene(Menu, BuildMenu);
            Engine.RegisterScene(Game, BuildGame);
            // Easy 2x2, Medium 3x2, Hard 3x3 pieces, two world units apart.
            foreach (GameMode mode in new[] { GameMode.Jigsaw, GameMode.Shapes, GameMode.Shattered, GameMode.Swap })
                for (int d = 0; d < 3; d++)
                {
                    string name = mode + "_" + Difficulties[d];
                    // Columns are 2 for Easy and 3 otherwise, and rows are 3 for Hard and 2
                    // otherwise. Medium (d = 1) gives 3 columns by 2 rows, registered as
                    // Puzzles/Addressable_Resources/Swap_Medium.prefab for the Swap mode.
                    Assets.Register("Puzzles/Addressable_Resources/" + name + ".prefab", PuzzlePrefab(name, mode, d == 0 ? 2 : 3, d == 2 ? 3 : 2));
                }
        }

        public static void BuildMenu()
        {
            GameObject manager = Object("GameManagerAppPuzzles");
            manager.AddComponent<DontDestroyOnLoad>();
            manager.AddComponent<GameManagerAppPuzzles>();

            Canvas canvas = Canvas("PuzzlesMenuCanvas");
            var root = (RectTransform)canvas.transform;
            // The canvas root is sized to 1920 by 1080.
            root.sizeDelta = new Vector2(1920f, 1080f);

            RectTransform categoryMenu = Rect("CategorySelectorMenu", root);
            UIScrollLooper categoryScroller = Scroller("CategoryScroller", categoryMenu);
            // The puzzle-of-the-week tile is a child of the category scroller's content, so it
            // scrolls with the categories; it is also handed to the controller as
            // puzzleOfTheWeekSelector.
            var weekly = Tile(categoryScroller.scrollRect.content, "PuzzleOfTheWeek");
            weekly.isPuzzleOfTheWeek = true;

            RectTransform puzzleMenu = Rect("PuzzleSelectorMenu", root);
            UIScrollLooper puzzleScroller = Scroller("PuzzleScroller", puzzleMenu);

            RectTransform modeMenu = Rect("GameModeSelectorMenu", root);
            RectTransform modes = Rect("GameModeSelectors", modeMenu);
            var images = new RawImage[4];
            for (int i = 0; i < 4; i++)
            {
                // Each button is named after (GameMode)i and carries that mode, with i from 0 to
                // 3; images goes to the controller as gameModeSelectorImages, so index i there
                // belongs to mode i.
                GameObject button = Button(((GameMode)i).ToString(), modes).gameObject;
                images[i] = Rect("PuzzleImage", button.transform).gameObject.AddComponent<RawImage>();
                Add<PuzzlesSelectGameModeButton>(button,
                    ("gameMode", (GameMode)i),
                    ("puzzleImage", images[i]),
                    ("frameImage", Rect("Frame", button.transform).gameObject.AddComponent<SVGImage>()),
                    ("easy", Object("Easy", button.transform)),
                    ("medium", Object("Medium", button.transform)),
                    ("hard", Object("Hard", button.transform)));
            }
            RectTransform difficulties = Rect("Difficulties", modeMenu);
            var colors = new[] { Color.green, Color.yellow, Color.red };
            var difficultyButtons = new PuzzlesSelectGameDifficultyButton[3];
            for (int d = 0; d < 3; d++)
            {
                GameObject button = Button(Difficulties[d], difficulties).gameObject;
                // d is cast to GameDifficulty, so button order follows Difficulties, and the
                // colours green, yellow and red go with Easy, Medium and Hard.
                difficultyButtons[d] = Add<PuzzlesSelectGameDifficultyButton>(button,
                    ("difficulty", (GameDifficulty)d),
                    ("selectedBackground", Rect("Selected", button.transform)),
                    ("difficultyColor", colors[d]));
            }
            // This loop runs only after all three buttons exist, since each links the other two: d
            // = 0 gets 1 and 2, d = 1 gets 2 and 0, and d = 2 gets 0 and 1.
            for (int d = 0; d < 3; d++)
                difficultyButtons[d].otherButtons = new[] { difficultyButtons[(d + 1) % 3], difficultyButtons[(d + 2) % 3] };

            // Medium is the default difficulty. The category and puzzle backgrounds and details
            // are made on the canvas root, and those for game modes under the mode menu.
            Add<PuzzleSelectionMenuController>(canvas.gameObject,
                ("defaultDifficulty", GameDifficulty.Medium),
                ("goToMainMenuButton", Button("GoToMainMenu", root)),
                ("goToCategorySelectionMenu", Button("GoToCategories", root)),
                ("goToPuzzleSelectionMenu", Button("GoToPuzzles", root)),
                ("categorySelectorMenu", categoryMenu),
                ("categorySelectorBackground", Svg("CategoryBackground", root)),
                ("categorySelectorDetails", Svg("CategoryDetails", root).gameObject),
                ("categorySelectorPrefab", CategoryTilePrefab()),
                ("categorySelectorScroller", categoryScroller),
                ("puzzleOfTheWeekSelector", weekly),
                ("puzzleSelectorMenu", puzzleMenu),
                ("puzzleSelectorDetails", Svg("PuzzleDetails", root).gameObject),
                ("puzzleSelectorPrefab", Engine.Prefab("PuzzleTile", go => Tile(go)).GetComponent<PuzzleSelectionImageSelector>()),
                ("puzzleSelectorScroller", puzzleScroller),
                ("gameModeSelectorMenu", modeMenu),
                ("gameModeSelectorsParent", modes),
                ("gameModeSelectorBackground", Svg("GameModeBackground", modeMenu)),
                ("gameModeSelectorDetails", Svg("GameModeDetails", modeMenu).gameObject),
                ("gameModeSelectorImages", images));
        }

        static SVGRenderer Svg(string name, Transform parent) => Object(name, parent).AddComponent<SVGRenderer>();

        /// <summary>
        /// Builds a scroll view whose Content grid has 400 by 400 cells spaced 40 apart
        /// horizontally. The looper's ScrollRect is taken from the view and given Content, and the
        /// looper gets Content's grid layout.
        /// </summary>
        static UIScrollLooper Scroller(string name, Transform parent)
        {
            RectTransform view = Rect(name, parent);
            RectTransform content = Rect("Content", view);
            Add<BasicGridLayout>(content.gameObject, ("cellSize", new Vector2(400f, 400f)), ("spacing", new Vector2(40f, 0f)));
            var scroller = view.gameObject.AddComponent<UIScrollLooper>();
            scroller.scrollRect = view.GetComponent<ScrollRect>();
            scroller.scrollRect.content = content;
            scroller.gridLayout = content.GetComponent<BasicGridLayout>();
            return scroller;
        }

        /// <summary>
        /// Wraps a new UI child of parent as a tile.
        /// </summary>
        static PuzzleSelectionImageSelector Tile(Transform parent, string name) => Tile(Rect(name, parent).gameObject);

        static PuzzleSelectionImageSelector Tile(GameObject go)
        {
            // Objects made by Rect already carry a RectTransform; a prefab root from Engine.Prefab
            // gets one here when it has none.
            if (go.GetComponent<RectTransform>() == null) go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            // The tile's button is on the tile itself, and the picture and frame are child images.
            return Add<PuzzleSelectionImageSelector>(go,
                ("button", go.AddComponent<Button>()),
                ("image", Rect("Picture", go.transform).gameObject.AddComponent<RawImage>()),
                ("frameImage", Rect("Frame", go.transform).gameObject.AddComponent<Image>()));
        }

        // The category tile finds its picture and box by these child names and its button on itself.
        static PuzzlesCategorySelectorUI CategoryTilePrefab()
        {
            GameObject prefab = Engine.Prefab("CategoryTile", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Image>();
                go.AddComponent<Button>();
                Rect("Box_Image", go.transform).gameObject.AddComponent<Image>();
                Rect("Category_Sprite", go.transform).gameObject.AddComponent<Image>();
                Add<PuzzlesCategorySelectorUI>(go, ("newDrawingSpecialGameObjects", new[] { Object("New", go.transform) }));
            });
            return prefab.GetComponent<PuzzlesCategorySelectorUI>();
        }

        /// <summary>
        /// The deck is a box 18 wide and 2.4 high, centred at y -3.8; its three slots sit at x -4,
        /// 0 and 4 on the same line, inside the box.
        /// </summary>
        static void BuildGame()
        {
            var camera = SceneCamera(5f).gameObject;

            // The deck along the bottom of the screen: its background carries the container
            // collider, its slots are the children of the modes' container parent.
            GameObject deck = Object("Deck");
            deck.transform.position = new Vector3(0f, -3.8f, 0f);
            var deckCollider = deck.AddComponent<BoxCollider2D>();
            deckCollider.size = new Vector2(18f, 2.4f);
            // The slots hang from a separate object rather than under the deck, and all four modes
            // receive this same parent as containerParent.
            Transform slots = Object("DeckSlots").transform;
            for (int i = 0; i < 3; i++)
                Object("Slot" + i, slots).transform.position = new Vector3(-4f + 4f * i, -3.8f, 0f);

            // The controller gets one material using the Sprites/Default shader, the deck's
            // collider and object, a swap background, star particles and one resource set per
            // mode.
            Add<PuzzleGameController>(Object("PuzzleGameController"),
                ("textureMaterials", new[] { new Material(Shader.Find("Sprites/Default")) }),
                ("containerCollider", deckCollider),
                ("containerBackground", deck),
                ("swapBackground", Object("SwapBackground")),
                ("starParticles", Object("StarParticles").AddComponent<ParticleSystem>()),
                ("jigsawResources", ModeResources(GameMode.Jigsaw, slots)),
                ("shapesResources", ModeResources(GameMode.Shapes, slots)),
                ("shatteredResources", ModeResources(GameMode.Shattered, slots)),
                ("swapResources", ModeResources(GameMode.Swap, slots)));
        }

        /// <summary>
        /// The texture paths are the prefab names from Register, one per difficulty: Jigsaw yields
        /// Jigsaw_Easy, Jigsaw_Medium and Jigsaw_Hard.
        /// </summary>
        static GameModeResources ModeResources(GameMode mode, Transform container)
        {
            return new GameModeResources
            {
                containerParent = container,
                easyTexturePaths = new[] { mode + "_Easy" },
                mediumTexturePaths = new[] { mode + "_Medium" },
                hardTexturePaths = new[] { mode + "_Hard" },
            };
        }

        // Each direct child is one piece at its solved place in the upper part of the screen. Deck
        // pieces wait inactive until the game deals them; swap pieces are live, with a collider.
        static GameObject PuzzlePrefab(string name, GameMode mode, int columns, int rows)
        {
            return Engine.Prefab(name, go =>
            {
                for (int y = 0; y < rows; y++)
                    for (int x = 0; x < columns; x++)
                    {
                        // Pieces are numbered row by row, so with 3 columns the piece in row 1,
                        // column 2 is Piece_5.
                        GameObject piece = Object("Piece_" + (y * columns + x), go.transform);
                        // x = 2x - (columns - 1) centres each row on 0: 3 columns give -2, 0, 2
                        // and 2 columns give -1, 1. Rows start at y 2.5 and step down by 2, so a
                        // 3-row grid uses 2.5, 0.5 and -1.5, all above the deck at -3.8.
                        piece.transform.localPosition = new Vector3(2f * x - (columns - 1), 2.5f - 2f * y, 0f);
                        if (mode == GameMode.Swap)
                        {
                            // A 1.9 collider on pieces two units apart leaves a 0.1 gap between
                            // neighbours.
                            piece.AddComponent<BoxCollider2D>().size = new Vector2(1.9f, 1.9f);
                            piece.AddComponent<SwapPiece>();
                        }
                        else
                        {
                            // Each deck piece gets a single SVG outline child.
                            Add<JigsawPiece>(piece, ("m_outliners", new[] { Object("Outline", piece.transform).AddComponent<SVGRenderer>() }));
                            piece.SetActive(false);
                        }
                    }
            });
        }
    }
}
