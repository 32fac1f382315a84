using System;
using FENROREX;
using SVGImporter;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The ABC letter-tracing app: its menu "JALRITO_FENROREX_Selection_Menu" (the app's manager and
    /// the letters/numbers tabs), the tracing scene "FENROREX_Game", and the addressable prefabs the
    /// game instantiates: one plain environment under each environment name, the letter "A" and the
    /// number "1".
    /// </summary>
    public static class ABCScenes
    {
        /// <summary>
        /// Addresses are one of these prefixes followed by a name and ".prefab", so each prefix
        /// keeps its trailing slash; the letter "A" sits at LettersPath + "A.prefab".
        /// </summary>
        public const string EnvironmentsPath = "ABC/Addressable_Resources/Prefabs/Environments/";
        public const string LettersPath = "ABC/Addressable_Resources/Prefabs/Letters/";
        public const string NumbersPath = "ABC/Addressable_Resources/Prefabs/Numbers/";

        public static void Register()
        {
            Engine.RegisterScene(FENROREX.Constants.SceneNames.SelectionMenu, BuildMenu);
            Engine.RegisterScene(FENROREX.Constants.SceneNames.Game, BuildGame);

            // Built once: the same environment object is passed for every name below.
            GameObject environment = Environment();
            // Each address uses the enum member's name, so a member added to Environments gets an
            // address of its own with no other change here.
            foreach (Environments name in Enum.GetValues(typeof(Environments)))
                Assets.Register(EnvironmentsPath + name + ".prefab", environment);

            // "A": up the left leg, on down the right leg without lifting, then the bar (a new touch).
            Assets.Register(LettersPath + "A.prefab", Shape("A",
                (new Vector3(-1.2f, -2f), new Vector3(0f, 2f), false),
                (new Vector3(0f, 2f), new Vector3(1.2f, -2f), false),
                (new Vector3(-0.6f, -0.6f), new Vector3(0.6f, -0.6f), true)));
            // "1" is one stroke, drawn from top to bottom.
            Assets.Register(NumbersPath + "1.prefab", Shape("1",
                (new Vector3(0f, 2f), new Vector3(0f, -2f), false)));
        }

        static void BuildMenu()
        {
            GameObject manager = Object("GameManagerAppABC");
            manager.AddComponent<GameManagerAppABC>();
            manager.AddComponent<DontDestroyOnLoad>();

            Canvas canvas = Canvas("ABCMenuCanvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            Transform root = canvas.transform;
            GameObject letters = Rect("Letters", root).gameObject;
            GameObject numbers = Rect("Numbers", root).gameObject;
            Button("MainMenuButton", root).gameObject.AddComponent<LoadSceneOnClickBasic>().loadEvraLioWorldGameSelector = true;
            // Each pair names a field of the component; a field renamed there has to be renamed
            // here too.
            Add<ABCCanvasSelector>(canvas.gameObject,
                ("lettersButton", Button("LettersButton", root, "ABC")),
                ("numbersButton", Button("NumbersButton", root, "123")),
                ("lettersMenuParent", letters),
                ("numbersMenuParent", numbers),
                ("lettersScroller", Scroller(letters.transform, "LettersScroller", true, "A")),
                ("numbersScroller", Scroller(numbers.transform, "NumbersScroller", false, "1")));
        }

        // A looping scroll list of symbol buttons, each opening the tracing game with its symbol.
        static UIScrollLooper Scroller(Transform parent, string name, bool isLetter, params string[] codes)
        {
            RectTransform view = Rect(name, parent);
            view.sizeDelta = new Vector2(1920f, 400f);
            RectTransform content = Rect("Content", view);
            // Cells sit 350 units apart (300 wide plus 50 spacing); two symbols span 300 + 50 +
            // 300 = 650 units.
            BasicGridLayout grid = Add<BasicGridLayout>(content.gameObject, ("cellSize", new Vector2(300f, 300f)), ("spacing", new Vector2(50f, 0f)));
            view.gameObject.AddComponent<ScrollRect>().content = content;
            foreach (string code in codes)
            {
                Button button = Button(code, content);
                // The label is left without text.
                Object("Label", button.transform).AddComponent<TextMeshProUGUI>();
                // isLetter tells the two lists apart; the code is the symbol the game opens with,
                // here "A" or "1" as registered above.
                Add<ABCSelectSymbolAndLoadGame>(button.gameObject, ("isLetter", isLetter), ("letterOrNumberCode", code));
            }
            return Add<UIScrollLooper>(view.gameObject, ("gridLayout", grid));
        }

        static void BuildGame()
        {
            SceneCamera(5f);

            Object("ABCGameController").AddComponent<ABCGameController>();
        }

        /// <summary>
        /// A plain environment: its settings, a walking character, a Spine prop and a sprite prop away
        /// from the letter, ground, and one of each decor animator.
        /// </summary>
        static GameObject Environment()
        {
            return Engine.Prefab("Environment", go =>
            {
                Transform t = go.transform;
                var character = Object("Character", t);
                var skeleton = character.AddComponent<SkeletonAnimation>();
                Add<ABCCharacter>(character, ("skeletonAnimation", skeleton), ("animationName", "walk"));

                Add<ABCEnvironmentSettings>(go,
                    ("backgroundColor", new Color(0.5f, 0.8f, 1f)),
                    ("letterColor", new Color(1f, 0.5f, 0f)),
                    ("primaryMaterial", new Material(Shader.Find("Sprites/Default"))),
                    ("objectsToInstantiate", new[] { Engine.Prefab("Stamp", p => p.AddComponent<SpriteRenderer>()) }),
                    ("fingerParticles", Engine.Prefab("FingerParticles", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>()),
                    ("lineRendererGradient", new Gradient()),
                    ("feedbacksGradient", new Gradient()),
                    ("secondaryLineRendererGradient", new Gradient()),
                    ("endingParticles", Object("EndingParticles", t).AddComponent<ParticleSystem>()));

                // The dog at x -6 and the tree at x 6 flank the letter, whose strokes stay within
                // x -1.2 to 1.2.
                GameObject dog = Object("Dog", t);
                dog.transform.position = new Vector3(-6f, -3f, 0f);
                GameObject tree = Object("Tree", t);
                tree.transform.position = new Vector3(6f, -3f, 0f);
                GameObject ground = Object("Ground", t);
                var props = Add<ABCEnvironmentPropsSettings>(go, ("zippyTerrain", ground.AddComponent<ZippyTerrain2D>()));
                props.spineAnimations = new[] { new ABCEnvironmentPropsSettings.SpineEnvironmentElement
                {
                    skeleton = dog.AddComponent<SkeletonAnimation>(), idleLoopAnimation = "idle", touchAnimation = "bark", endingAnimation = "happy", afterEndingLoopAnimation = ""
                } };
                props.spriteAnimations = new[] { new ABCEnvironmentPropsSettings.SpriteEnvironmentElement
                {
                    spriteRend = tree.AddComponent<SpriteRenderer>(),
                    touchAnimation = ABCEnvironmentPropsSettings.SpriteEnvironmentElement.AnimationType.jump,
                    endingAnimation = ABCEnvironmentPropsSettings.SpriteEnvironmentElement.AnimationType.rotate360
                } };

                // The children count from x -6 here, so the two stars fall at x -6 and -5.
                Decor<ABCStarsController>(t, "Stars", 2, new Vector3(-6f, 4f, 0f), ("moveAtStart", true), ("scaleAtStart", true), ("rotate", true), ("scale", true), ("moveLocalY", true));
                Decor<ABCCloudsController>(t, "Clouds", 2, new Vector3(4f, 4f, 0f));
                Decor<ABCRotateChildren>(t, "Wheels", 2, new Vector3(-4f, -4f, 0f), ("speed", 90f), ("moveLocalY", true));
                Decor<ABCRoadLineController>(t, "RoadLine", 1, new Vector3(0f, -4.5f, 0f));
                Decor<ABCInstantiatePizzaIngredient>(t, "Ingredient", 1, new Vector3(6f, 2f, 0f));
            });
        }

        // A decor animator over `count` sprite children, 1 unit apart.
        static T Decor<T>(Transform parent, string name, int count, Vector3 position, params (string field, object value)[] fields) where T : Component
        {
            GameObject go = Object(name, parent);
            go.transform.position = position;
            for (int i = 0; i < count; i++)
            {
                GameObject child = Object(name + "_" + i, go.transform);
                // Child i sits i units right of its parent: with a count of 2, at 0 and 1.
                child.transform.localPosition = new Vector3(i, 0f, 0f);
                child.AddComponent<SpriteRenderer>();
            }
            // The fields are set only after the children exist.
            return Add<T>(go, fields);
        }

        /// <summary>
        /// A letter or number: its SVG outline and one connector per stroke (start and end points, a
        /// spline, a guide with its dots and circles, and a collider band 1 unit wide along the
        /// stroke).
        /// </summary>
        static GameObject Shape(string code, params (Vector3 from, Vector3 to, bool needsReset)[] strokes)
        {
            return Engine.Prefab(code, go =>
            {
                var letter = Object("Letter", go.transform).AddComponent<SVGRenderer>();
                // Connectors keep the order of the strokes; connector i lives under "Path_i".
                var connectors = new ABCConnector[strokes.Length];
                for (int i = 0; i < strokes.Length; i++)
                    connectors[i] = Stroke(go.transform, i, strokes[i].from, strokes[i].to, strokes[i].needsReset);
                Add<ABCShape>(go, ("code", code), ("letterReference", letter), ("connectors", connectors));
            });
        }

        static ABCConnector Stroke(Transform shape, int index, Vector3 from, Vector3 to, bool needsReset)
        {
            Transform path = Object("Path_" + index, shape).transform;
            Transform start = Object("Start", path).transform;
            // Start and end are placed in world space.
            start.position = from;
            Transform end = Object("End", path).transform;
            end.position = to;

            GameObject spline = Object("Spline", path);
            Add<SplineController>(spline, ("SplineRoot", Object("SplineRoot", spline.transform)));

            GameObject feedback = Object("Feedback", path);
            Transform guide = Object("Guide", feedback.transform).transform;
            Transform followers = Object("Followers", guide).transform;
            for (int i = 0; i < 3; i++) Object("Dot_" + i, followers).AddComponent<SpriteRenderer>();
            Add<ABCShapeFeedbackController>(feedback,
                ("feedbackParent", guide),
                ("followersParent", followers),
                ("startCircle", Object("StartCircle", guide).AddComponent<SpriteRenderer>()),
                ("endCircle", Object("EndCircle", guide).AddComponent<SpriteRenderer>()),
                ("gradientColor", new Gradient()));

            GameObject band = Object("Collider", path);
            // The band lies on the stroke's midpoint, turned to its direction, and is 1 unit
            // longer than the stroke, so it reaches half a unit past each end. For the left leg of
            // "A", from (-1.2, -2) to (0, 2): length about 4.18, angle about 73.3 degrees, size
            // about 5.18 by 1. For the bar: 2.2 by 1 at 0 degrees.
            Vector3 along = to - from;
            band.transform.position = (from + to) / 2f;
            band.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(along.y, along.x) * Mathf.Rad2Deg);
            band.AddComponent<BoxCollider2D>().size = new Vector2(along.magnitude + 1f, 1f);

            // The points are listed start first, the order connectingPointsInOrder names.
            return new ABCConnector { pathParent = path, connectingPointsInOrder = new[] { start, end }, needsReset = needsReset };
        }
    }
}
