using Spine.Unity;
using SVGImporter;
using TELSANIX;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The drawing app: its menu "JALRITO_CC_Drawing_Selection_Menu" (with the app's manager) and its
    /// painting screen "CC_Drawing_Game".
    /// </summary>
    public static class DrawingScenes
    {
        public static void Register()
        {
            // Both names come from TELSANIX.Constants; the menu's full name is
            // "JALRITO_CC_Drawing_Selection_Menu".
            Engine.RegisterScene(TELSANIX.Constants.SceneNames.SelectionMenu, BuildMenu);
            Engine.RegisterScene(TELSANIX.Constants.SceneNames.Game, BuildPainting);

            // The drawings' art, loaded by address as plain objects: blank SVG assets.
            foreach (string address in new[] { "Drawings/cat.svg", "Drawings/fish.svg", "Drawings/car.svg" })
                Assets.Register(address, ScriptableObject.CreateInstance<SVGAsset>());
        }

        static void BuildMenu()
        {
            GameObject manager = Object("GameManagerAppDrawing");
            manager.AddComponent<DontDestroyOnLoad>();
            manager.AddComponent<GameManagerAppDrawing>();

            Transform canvas = Canvas("MenuCanvas").transform;
            // This CanvasGroup is what the controller receives as categorySelectorCanvas.
            var categoryCanvas = Rect("CategorySelectorCanvas", canvas).gameObject.AddComponent<CanvasGroup>();
            UIScrollLooper categoryScroller = Scroller("CategoryScroller", categoryCanvas.transform);
            // The drawing of the week is built by the same tile code as the drawing prefab. It
            // sits inside the category list's content, so it scrolls with the categories.
            DrawingSelectPaintingAndLoadGameScene weekly = DrawingTile(Rect("DrawingOfTheWeek", categoryScroller.scrollRect.content).gameObject);
            weekly.isDrawingOfTheWeek = true;
            // Both backgrounds sit at the scene root, outside the canvas, as sprite and SVG
            // renderers.
            GameObject categoryBackground = Object("CategoryBackground");
            Object("Sky", categoryBackground.transform).AddComponent<SpriteRenderer>();

            RectTransform drawingCanvas = Rect("DrawingSelectorCanvas", canvas);
            UIScrollLooper drawingScroller = Scroller("DrawingScroller", drawingCanvas);
            GameObject drawingBackground = Object("DrawingBackground");
            Object("Table", drawingBackground.transform).AddComponent<SpriteRenderer>();
            Object("Frame", drawingBackground.transform).AddComponent<SVGRenderer>();

            Button mainMenu = Button("MainMenuButton", canvas);
            mainMenu.gameObject.AddComponent<LoadSceneOnClickBasic>().loadEvraLioWorldGameSelector = true;

            Add<DrawingGameSelectorController>(Object("DrawingGameSelectorController"),
                ("categorySelectorCanvas", categoryCanvas),
                ("categoryBackground", categoryBackground),
                ("categorySelectorScroller", categoryScroller),
                ("categorySelectorElementPrefab", CategoryTilePrefab()),
                ("drawingOfTheWeekUIElement", weekly),
                ("drawingSelectorCanvas", drawingCanvas),
                ("drawingBackground", drawingBackground),
                ("drawingSelectorScroller", drawingScroller),
                ("drawingSelectorElementPrefab", DrawingTilePrefab()),
                ("mainMenuButton", mainMenu),
                ("goBackButton", Button("GoBackButton", canvas)));
        }

        static UIScrollLooper Scroller(string name, Transform parent)
        {
            GameObject go = Rect(name, parent).gameObject;
            var scrollRect = go.AddComponent<ScrollRect>();
            scrollRect.content = Rect("Content", go.transform);
            // Cells are 400 by 400, larger than the ABC menu's 300.
            scrollRect.content.gameObject.AddComponent<BasicGridLayout>().cellSize = new Vector2(400f, 400f);
            // The grid handed over is the one just added to the content.
            return Add<UIScrollLooper>(go, ("scrollRect", scrollRect), ("gridLayout", scrollRect.content.GetComponent<BasicGridLayout>()));
        }

        static CategoryDrawingSelector CategoryTilePrefab()
        {
            GameObject prefab = Engine.Prefab("CategoryTile", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Image>();
                Add<CategoryDrawingSelector>(go,
                    ("button", go.AddComponent<Button>()),
                    ("imageRenderer", Rect("Image", go.transform).gameObject.AddComponent<SVGImage>()),
                    ("paperImage", Rect("Paper", go.transform).gameObject.AddComponent<SVGImage>()),
                    ("newDrawingSpecialGameObjects", new[] { Object("NewBadge", go.transform) }));
            });
            // The component returned belongs to the prefab, not to an instance of it.
            return prefab.GetComponent<CategoryDrawingSelector>();
        }

        static DrawingSelectPaintingAndLoadGameScene DrawingTilePrefab()
        {
            GameObject prefab = Engine.Prefab("DrawingTile", go => DrawingTile(go));
            return prefab.GetComponent<DrawingSelectPaintingAndLoadGameScene>();
        }

        // A tile is a button showing the drawing on its paper, with the masked saved picture.
        static DrawingSelectPaintingAndLoadGameScene DrawingTile(GameObject go)
        {
            // The drawing of the week already has a RectTransform from Rect. A GameObject holds
            // only one transform, so one is added only when missing.
            if (go.GetComponent<RectTransform>() == null) go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            return Wire(Add<DrawingSelectPaintingAndLoadGameScene>(go, ("button", go.AddComponent<Button>())));
        }

        static void BuildPainting()
        {
            GameObject cameraObject = SceneCamera(5f).gameObject;
            // Where the camera ends up at the ending, 4 units below the origin.
            Transform camEndingPos = Object("CamEndingPos").transform;
            camEndingPos.position = new Vector3(0f, -4f, -10f);

            GameObject outline = Object("Outline");
            var outlineRenderer = outline.AddComponent<SVGRenderer>();
            // The outline is scaled to 80 percent of the screen on both axes.
            Add<ScaleObjectInScreenSpace>(outline, ("xProportion", 80f), ("yProportion", 80f));
            var zone = Object("DrawingZone").AddComponent<BoxCollider2D>();
            // The drawing zone is 16 by 9 units, a 16:9 shape.
            zone.size = new Vector2(16f, 9f);

            Transform mainCanvas = Canvas("MainCanvas").transform;
            RectTransform tools = Rect("Tools", mainCanvas);
            RectTransform frontOfTools = Rect("FrontOfTools", tools);
            Transform colors = Rect("Colors", mainCanvas);
            // The colour buttons become children of Colors in this order, and colorsParent holds
            // them in that order.
            foreach (Color color in new[] { Color.red, new Color(1f, 0.5f, 0f), Color.yellow, Color.green, Color.blue })
                Button("Color", colors).GetComponent<Image>().color = color;
            RectTransform colorHighlight = Rect("SelectedColor", mainCanvas);
            colorHighlight.gameObject.AddComponent<Image>();

            // These three menus are also bottomMenus 1 to 3, after the colour menu at 0.
            RectTransform patternMenu = Rect("PatternMenu", mainCanvas), stampMenu = Rect("StampMenu", mainCanvas), eraserMenu = Rect("EraserMenu", mainCanvas);
            // The first choice of each kind is the one handed to the controller as selected.
            DrawingsPatternSelector pattern = Selector("Dots", patternMenu, DrawingBrushSelector.BrushType.Pattern);
            Selector("Stripes", patternMenu, DrawingBrushSelector.BrushType.Pattern);
            DrawingsPatternSelector stamp = Selector("Star", stampMenu, DrawingBrushSelector.BrushType.Tampon);
            Selector("Heart", stampMenu, DrawingBrushSelector.BrushType.Tampon);
            DrawingsPatternSelector eraser = Selector("Small", eraserMenu, DrawingBrushSelector.BrushType.Eraser);
            // 0.3 is also the width of the eraser brush's own line template.
            eraser.eraserWidth = 0.3f;
            Selector("Big", eraserMenu, DrawingBrushSelector.BrushType.Eraser).eraserWidth = 0.8f;

            var screenshot = Object("ScreenshotController").AddComponent<ScreenshotController>();
            screenshot.test = Rect("Test", mainCanvas).gameObject.AddComponent<RawImage>();
            Canvas flash = Canvas("FlashCanvas");
            Canvas toolsOverlay = Canvas("ToolsOverlay");
            var goBack = Button("GoBackButton", mainCanvas).gameObject.AddComponent<LoadSceneOnClickBasic>();
            // The name leaves out the JALRITO_ prefix that the menu's full name carries;
            // addJALRITOPrefix is set with it.
            goBack.sceneName = "CC_Drawing_Selection_Menu";
            goBack.addJALRITOPrefix = true;

            var controller = Add<DrawingController>(Object("DrawingController"),
                ("outlineSVGRenderer", outlineRenderer),
                ("savedDrawingSprite", Object("SavedDrawing").AddComponent<SpriteRenderer>()),
                ("drawingZoneCollider2D", zone),
                ("drawingsParent", Object("Drawings").transform),
                ("screenshotController", screenshot),
                ("mainCanvas", mainCanvas.gameObject.AddComponent<CanvasGroup>()),
                ("resetButton", Button("ResetButton", mainCanvas)),
                ("undoButton", Button("UndoButton", mainCanvas)),
                ("endingButton", Button("EndingButton", mainCanvas)),
                ("frontOfToolsRectTransform", frontOfTools),
                ("bottomMenus", new[] { Rect("ColorMenu", mainCanvas), patternMenu, stampMenu, eraserMenu }),
                ("selectedEraser", eraser),
                ("selectedTampon", stamp),
                ("selectedPattern", pattern),
                ("colorsParent", colors),
                ("selectedColorFeedback", colorHighlight),
                ("flashCanvas", flash.gameObject.AddComponent<CanvasGroup>()),
                ("canvasToHideOnEnding", new[] { toolsOverlay.gameObject.AddComponent<CanvasGroup>() }),
                ("rabbitAnimation", Object("Rabbit").AddComponent<SkeletonAnimation>()),
                ("rabbitJumpAnimationString", "jump"),
                ("rabbitPaintAnimationString", "paint"),
                ("turtleAnimation", Object("Turtle").AddComponent<SkeletonAnimation>()),
                ("turtleEndingAnimationString", "ending"),
                ("turtleEndingLoopAnimationString", "loop"),
                ("turtleEndingFinalAnimationString", "final"),
                ("camEndingPos", camEndingPos));

            // Read after the controller exists, since the menus are taken from it. Brush i uses
            // menus[i], so the brushes keep the order colour, pattern, stamp, eraser.
            RectTransform[] menus = controller.bottomMenus;
            controller.brushes = new[]
            {
                Brush("pencil", DrawingBrushSelector.BrushType.Color, tools, menus[0], LineTemplate("PencilLine", 0.2f)),
                Brush("pattern", DrawingBrushSelector.BrushType.Pattern, tools, menus[1], pattern.lineRenderer),
                Brush("stamp", DrawingBrushSelector.BrushType.Tampon, tools, menus[2], null, stamp.spriteRendToInstantiate),
                Brush("eraser", DrawingBrushSelector.BrushType.Eraser, tools, menus[3], LineTemplate("EraserLine", 0.3f)),
            };
        }

        static DrawingBrushSelector Brush(string name, DrawingBrushSelector.BrushType type, Transform tools, RectTransform bottomMenu, LineRenderer line, SpriteRenderer stamp = null)
        {
            RectTransform uiParent = Rect(name, tools);
            Image feedback = Rect("Selected", uiParent).gameObject.AddComponent<Image>();
            // A plain object, not a component. Only the stamp brush has an object to instantiate,
            // so it is the only one rotated and coloured per instance. Without a line the width
            // falls back to 0.2: pencil 0.2, pattern 0.5 from its selector's template, stamp 0.2,
            // eraser 0.3.
            return new DrawingBrushSelector
            {
                brushName = name,
                brushType = type,
                minDistanceToDrawPoint = 0.15f,
                uiParent = uiParent,
                bottomMenu = bottomMenu,
                button = Button("Button", uiParent),
                selectedFeedbackImage = feedback,
                lineRenderer = line,
                objectToInstantiate = stamp,
                rotateForInstance = stamp != null,
                useColorForInstance = stamp != null,
                lineWidth = line != null ? line.startWidth : 0.2f,
                imageToSetForSelectedBrushFeedback = Rect("Icon", uiParent).gameObject.AddComponent<Image>(),
                defaultColorImages = new[] { Rect("Tip", uiParent).gameObject.AddComponent<Image>() },
            };
        }

        // A pattern, stamp or eraser choice: a button with its highlight, and the stroke template it hands to the brush.
        static DrawingsPatternSelector Selector(string name, Transform menu, DrawingBrushSelector.BrushType type)
        {
            Button button = Button(name, menu);
            // As first sibling the highlight is drawn before the button's other children, and so
            // under them.
            Rect("Highlight", button.transform).SetAsFirstSibling();
            var selector = Add<DrawingsPatternSelector>(button.gameObject, ("type", type));
            // Every choice gets both a 0.5-wide line and a stamp prefab, whatever its type.
            selector.lineRenderer = LineTemplate(name + "Line", 0.5f);
            selector.spriteRendToInstantiate = Engine.Prefab(name + "Stamp", go => go.AddComponent<SpriteRenderer>().sprite = BlankSprite()).GetComponent<SpriteRenderer>();
            return selector;
        }

        static LineRenderer LineTemplate(string name, float width)
        {
            return Engine.Prefab(name, go =>
            {
                var line = go.AddComponent<LineRenderer>();
                // Each template gets a material of its own.
                line.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
                line.startWidth = line.endWidth = width;
                // Four cap vertices round off the line's ends.
                line.numCapVertices = 4;
            }).GetComponent<LineRenderer>();
        }

        /// <summary>
        /// 64 by 64 pixels at 100 pixels per unit gives a 0.64-unit square with its pivot centred.
        /// </summary>
        static Sprite BlankSprite() => Sprite.Create(new Texture2D(64, 64), new UnityEngine.Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f), 100f);
    }
}
