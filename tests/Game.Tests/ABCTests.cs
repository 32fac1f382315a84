/*
 * Runs the ABC tracing game end to end on the engine's frame loop: each test starts the game,
 * loads the selection menu, presses buttons with UIClick, then feeds touches through Pointer and
 * steps Engine frames so the scene's scripts react. Strokes are given as world points, turned into
 * screen points with Camera.main and walked in 0.1-unit moves, one per frame, so every frame sees
 * a small finger movement. The tests then read the game's objects, private fields through
 * Engine.Get, and the text in Engine.Log and Engine.Errors. OpenGame builds on OpenMenu, and Trace
 * needs a main camera, so it runs only after a game scene has loaded or Build.SceneCamera has made
 * one.
 */
using System.Linq;
using BezierCurves;
using ELLEDEX;
using FENROREX;
using Host;
using Spine.Unity;
using SVGImporter;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ABCTests : GameTest
    {
        /// <summary>
        /// Scene names used by SceneReady and the loads. Inside this class, Game means this string,
        /// not the Game.Tests namespace.
        /// </summary>
        const string Menu = FENROREX.Constants.SceneNames.SelectionMenu, Game = FENROREX.Constants.SceneNames.Game;

        // The host's letter "A": up the left leg, on down the right leg, then the bar with a new touch.
        static readonly Vector3 LeftFoot = new Vector3(-1.2f, -2f), Apex = new Vector3(0f, 2f), RightFoot = new Vector3(1.2f, -2f);
        /// <summary>
        /// The bar runs at y -0.6, across both legs. TraceA draws it as a second touch after
        /// lifting from the legs.
        /// </summary>
        static readonly Vector3 BarStart = new Vector3(-0.6f, -0.6f), BarEnd = new Vector3(0.6f, -0.6f);

        /// <summary>
        /// A scene counts as ready only when its name matches and the manager reports no loading
        /// and no fade, so tests wait for the whole transition and not just the name change.
        /// </summary>
        static bool SceneReady(string name) => ScenesManager.Instance.CurrentSceneName == name && !ScenesManager.Instance.IsLoadingScene && !ScenesManager.Instance.IsFading;

        /// <summary>
        /// Starts the game and opens the ABC menu as the hub's loader does once the app's content is
        /// ready (GameLoaderJALRITO.OnCatalogueLoaded).
        /// </summary>
        void OpenMenu()
        {
            StartGame();
            // Loads the menu with the same arguments the loader passes. The test does not depend
            // on what each flag means, only on the menu settling.
            ScenesManager.Instance.FadeAndLoadScene(Menu, true, false, true, true);
            // RunUntil returns false if the menu is not ready within 10 seconds, which fails the
            // test here instead of later on a missing object.
            Assert.True(Engine.RunUntil(() => SceneReady(Menu), 10f));
        }

        /// <summary>
        /// The code names the menu button to press, "A" by default. The result is the shape the
        /// game scene built for it.
        /// </summary>
        ABCShape OpenGame(string code = "A")
        {
            OpenMenu();
            // Click returns true only when a click handler ran. A missing button (Find gives
            // null), an inactive one, one under a CanvasGroup that lets raycasts through, or one
            // with no click handler all fail here.
            Assert.True(UIClick.Click(GameObject.Find(code)));
            Assert.True(Engine.RunUntil(() => SceneReady(Game) && Find<ABCShape>() != null, 10f));
            // Two more frames give the newly found shape and its scene their first updates before
            // the test reads or touches them.
            Engine.Step(2);
            return Find<ABCShape>();
        }

        static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>
        /// Puts a finger down on the first point and moves it through the others in 0.1-unit steps,
        /// one a frame; lifts it unless told not to.
        /// </summary>
        static void Trace(bool lift, params Vector3[] points)
        {
            // Down puts finger 0 at this point with its position, previous point and target all
            // the same.
            Pointer.Down(Screen(points[0]));
            // Two frames pass between the press and the first move, as Pointer.Drag also waits.
            Engine.Step(2);
            // Each segment starts where the last one ended and the finger is never lifted, so a
            // corner such as Apex is crossed within one touch.
            for (int p = 1; p < points.Length; p++) Move(points[p - 1], points[p]);
            // With lift false the finger stays down, so a test can check state mid-touch and call
            // Pointer.Up itself.
            if (lift) { Pointer.Up(); Engine.Step(2); }
        }

        static void Move(Vector3 from, Vector3 to)
        {
            // The step count is the length over 0.1, rounded, and at least 1. LeftFoot to Apex is
            // sqrt(1.2² + 4²) ≈ 4.18, so 42 steps; the bar is 1.2 long, so 12 steps. Equal points
            // give one step, not zero.
            int steps = Mathf.Max(1, Mathf.RoundToInt(Vector3.Distance(from, to) / 0.1f));
            // i starts at 1 so the start point is not sent twice. Move only sets the finger's
            // target, and the frame stepped after it is what moves the finger.
            for (int i = 1; i <= steps; i++) { Pointer.Move(Screen(Vector3.Lerp(from, to, i / (float)steps))); Engine.Step(); }
        }

        static void TraceA()
        {
            // The whole letter in two touches: both legs in one, then the bar, lifting after each.
            Trace(true, LeftFoot, Apex, RightFoot);
            Trace(true, BarStart, BarEnd);
        }

        /// <summary>
        /// Counts the children under the connector's spline root. The stroke tests use this number
        /// to see whether spline nodes were added or cleared.
        /// </summary>
        static int Nodes(ABCConnector c) => c.splineController.SplineRoot.transform.childCount;

        [Fact]
        public void MenuWakesTheAppManagerWithLetterA()
        {
            bool initializedCallback = false;
            GameManagerAppABC.OnGameInitializedCallback = () => initializedCallback = true;

            OpenMenu();

            Assert.True(GameManagerAppABC.GameInitalized);
            Assert.Equal(ELLEDEX.Constants.Apps.CurrentAppName.ABC.ToString(), ELLEDEX.Constants.Apps.CurrentApp);
            // The app is expected to keep the device awake while the menu is open.
            Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
            Assert.Equal("A", GameManagerAppABC.Instance.SelectedLetterOrNumber);
            Assert.True(GameManagerAppABC.Instance.IsLetter);
            Assert.False(initializedCallback);
        }

        [Fact]
        public void TabsSwitchBetweenLettersAndNumbersBuildingEachScrollerOnce()
        {
            OpenMenu();
            var selector = Find<ABCCanvasSelector>();
            // Six frames pass after each tab change before the tab's state is checked.
            Engine.Step(6);
            Assert.True(selector.lettersMenuParent.activeSelf);
            Assert.False(selector.numbersMenuParent.activeSelf);
            // The selected tab is drawn at 1.25 scale and the other at 1.
            Assert.Equal(1.25f, selector.lettersButton.transform.localScale.x, 3);
            Assert.True(selector.lettersScroller.scrollerPrepared);

            UIClick.Click(selector.numbersButton.gameObject);
            Engine.Step(6);
            Assert.False(selector.lettersMenuParent.activeSelf);
            Assert.True(selector.numbersMenuParent.activeSelf);
            Assert.Equal(1f, selector.lettersButton.transform.localScale.x, 3);
            Assert.Equal(1.25f, selector.numbersButton.transform.localScale.x, 3);
            // The selected tab becomes the last child of the selector, so it is drawn over the
            // other tab.
            Assert.Equal(selector.transform.childCount - 1, selector.numbersButton.transform.GetSiblingIndex());
            Assert.True(selector.numbersScroller.scrollerPrepared);

            UIClick.Click(selector.lettersButton.gameObject);
            Engine.Step(6);
            Assert.True(selector.lettersMenuParent.activeSelf);
            // Over the whole test the letters scroller is reset just once, even though the letters
            // tab is shown twice.
            Assert.Equal(1, Engine.Log.Count(l => l.Contains("RESETING SCROLLER:  LettersScroller")));
            // The last start-position message must name the letters scroller, since letters is the
            // tab just reopened.
            Assert.Equal("SETTING TO START POS: LettersScroller", Engine.Log.Last(l => l.StartsWith("SETTING TO START POS")));
        }

        [Fact]
        public void PickingANumberKeepsItAndOpensTheGameWithItsShape()
        {
            OpenMenu();
            var manager = GameManagerAppABC.Instance;
            // The numbers tab is opened first because GameObject.Find only returns active objects,
            // and "1" sits under the numbers menu.
            UIClick.Click(Find<ABCCanvasSelector>().numbersButton.gameObject);
            Engine.Step(6);
            Assert.Equal("1", GameObject.Find("1").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

            Assert.True(UIClick.Click(GameObject.Find("1")));
            Assert.True(Engine.RunUntil(() => SceneReady(Game) && Find<ABCShape>() != null, 10f));

            // The same manager instance is expected after the scene change, now holding the number
            // choice.
            Assert.Same(manager, GameManagerAppABC.Instance);
            Assert.True(GameManagerAppABC.GameInitalized);
            Assert.False(manager.IsLetter);
            Assert.Equal("1", manager.SelectedLetterOrNumber);
            Assert.Equal("1", Find<ABCShape>().code);
        }

        [Fact]
        public void RoundLoadsAnEnvironmentAndSetsTheLetterUpForTracing()
        {
            ABCShape shape = OpenGame();
            var controller = Find<ABCGameController>();
            // Engine.Get reads the private field by its name. A rename in the controller breaks
            // this line at run time, not at compile time.
            var environments = (Environments[])Engine.Get(controller, "randomEnvironments");
            var settings = Find<ABCEnvironmentSettings>();

            // Three environments are expected, and the first may not repeat in the other two.
            // Entries 1 and 2 are not compared with each other.
            Assert.Equal(3, environments.Length);
            Assert.NotEqual(environments[0], environments[1]);
            Assert.NotEqual(environments[0], environments[2]);
            Assert.Single(Object.FindObjectsOfType<ABCEnvironmentSettings>());
            Assert.Equal(Vector3.zero, settings.transform.position);
            Assert.Equal(settings.backgroundColor, Camera.main.backgroundColor);
            Assert.Equal(settings.letterColor, shape.letterReference.color);
            Assert.False(shape.GetComponentInChildren<Rigidbody>().useGravity);
            for (int i = 0; i < 3; i++)
            {
                ABCConnector c = shape.connectors[i];
                Assert.Equal("lineRend_" + i, c.lineRenderer.name);
                Assert.Same(c.pathParent, c.lineRenderer.transform.parent);
                // Each connector's line is drawn at sorting order 4, 8 or 12, one slot per stroke.
                Assert.Equal(4 * i + 4, c.lineRenderer.sortingOrder);
                Assert.Equal("Foreground", c.lineRenderer.sortingLayerName);
                Assert.Equal(0, c.lineRenderer.positionCount);
                // Only the first stroke starts with an active collider and a playing guide. The
                // others wait their turn.
                Assert.Equal(i == 0, c.collider.gameObject.activeSelf);
                Assert.Equal(i == 0, c.feedbackController.playingFeedback);
                Assert.Same(c.splineController.Interpolator, settings.character.interpolators[i]);
            }
            Assert.Equal("Effects", shape.connectors[0].feedbackController.startCircle.sortingLayerName);
        }

        [Fact]
        public void FailedEnvironmentLoadLogsAndStops()
        {
            // Every environment address is registered with no asset behind it, so every
            // environment load the game makes fails.
            foreach (Environments name in System.Enum.GetValues(typeof(Environments)))
                Assets.Register(Host.ABCScenes.EnvironmentsPath + name + ".prefab", null);

            OpenMenu();
            UIClick.Click(GameObject.Find("A"));
            Assert.True(Engine.RunUntil(() => SceneReady(Game), 10f));
            // Five frames after the scene is ready give the failed load time to be reported.
            Engine.Step(5);

            Assert.Contains("Something wrong happened while retrieving ABC Environment", Engine.Errors);
            Assert.Null(Find<ABCShape>());
        }

        [Fact]
        public void TracingEveryStrokeInOrderCompletesTheLetterAndTheCharacterWalksToItsEnd()
        {
            ABCShape shape = OpenGame();
            var settings = Find<ABCEnvironmentSettings>();
            ABCCharacter character = settings.character;

            Trace(false, LeftFoot, Apex, RightFoot);
            // The bar needs a new touch: the touch on the leg is ended and nothing more is drawn.
            Assert.Equal(2, shape.currentConnectorIndex);
            Assert.False(shape.settingPositions);
            // Lifting only now lets the checks above see the state while the finger is still down.
            Pointer.Up();
            Engine.Step(2);
            Assert.True(shape.connectors[0].lineFinished && shape.connectors[1].lineFinished);
            Assert.Equal(Apex, shape.connectors[0].GetLastLineRendererPos());
            Assert.True(shape.connectors[1].instantiationParent.childCount > 0);
            Assert.False(shape.shapeFinished);

            Trace(true, BarStart, BarEnd);
            Assert.True(shape.shapeFinished);
            Assert.Equal(BarEnd, shape.connectors[2].GetLastLineRendererPos());
            float total = shape.connectors.Sum(c => c.splineController.Duration);
            // The three connectors' spline durations add up to 10 seconds.
            Assert.Equal(10f, total, 3);

            // After 0.4 seconds the ending particles play and the character is visible and
            // walking. Half a second later it is at full scale.
            Engine.Run(0.4f);
            Assert.True(settings.endingParticles.isPlaying);
            Assert.True(character.gameObject.activeSelf);
            Assert.Equal("walk", character.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Engine.Run(0.5f);
            Assert.Equal(1f, character.transform.localScale.x, 2);
            // The walk is done when the character's index reaches 3, one past the last of the
            // three connectors. It must end on the bar's end point, shrunk almost to nothing.
            Assert.True(Engine.RunUntil(() => character.currentIndex == 3, 11f));
            Assert.True(Vector2.Distance(BarEnd, character.transform.position) < 0.01f);
            Assert.True(character.transform.localScale.x < 0.05f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ThreeFinishedRoundsReturnToTheMenu()
        {
            ABCShape shape = OpenGame();
            for (int round = 1; round <= 3; round++)
            {
                // Found again each round because each round loads a new environment. The old one
                // must be destroyed (Unity compares it equal to null) before the next round counts
                // as started.
                var settings = Find<ABCEnvironmentSettings>();
                TraceA();
                Assert.True(shape.shapeFinished);
                Engine.Run(1f);
                var prop = settings.GetComponent<ABCEnvironmentPropsSettings>();
                Assert.Equal("happy", prop.spineAnimations[0].skeleton.AnimationState.GetCurrent(0).Animation.Name);
                // The tree's ending is its own looped turn, not its touch jump.
                Assert.Equal(-3f, prop.spriteAnimations[0].spriteRend.transform.position.y, 3);
                Assert.NotEqual(0f, prop.spriteAnimations[0].spriteRend.transform.eulerAngles.z);
                if (round < 3)
                {
                    // Waits for a new shape, not just any shape, so the finished round's shape
                    // cannot pass the check.
                    Assert.True(Engine.RunUntil(() => settings == null && Find<ABCShape>() != null && Find<ABCShape>() != shape, 12f));
                    shape = Find<ABCShape>();
                    Engine.Step(2);
                    Assert.Equal("A", shape.code);
                }
            }
            // After the third round the game returns to the menu on its own, and the game
            // controller no longer exists.
            Assert.True(Engine.RunUntil(() => SceneReady(Menu), 15f));
            Assert.Null(Find<ABCGameController>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LiftingBeforeTheEndClearsTheStroke()
        {
            ABCShape shape = OpenGame();
            ABCConnector leg = shape.connectors[0];

            // A point 0.3 units up the leg. Move reaches it in round(0.3 / 0.1) = 3 moves, and the
            // line is expected to hold 3 points with LeftFoot first.
            Vector3 firstStep = LeftFoot + (Apex - LeftFoot).normalized * 0.3f;
            Trace(false, LeftFoot, firstStep);
            Assert.Equal(3, leg.lineRenderer.positionCount);
            Assert.Equal(LeftFoot, leg.lineRenderer.GetPosition(0));
            // Carrying on to 60% of the leg makes the stroke active, with more line points and at
            // least two spline nodes.
            Move(firstStep, Vector3.Lerp(LeftFoot, Apex, 0.6f));
            Assert.True(shape.settingPositions);
            Assert.True(leg.lineRenderer.positionCount > 4);
            Assert.True(Nodes(leg) >= 2);
            Assert.Equal("Effects", leg.feedbackController.endCircle.sortingLayerName);

            // Lifting before the leg's end must clear the line, its nodes and its stamps, and keep
            // the game on the first stroke.
            Pointer.Up();
            Engine.Step(2);
            Assert.Equal(0, leg.lineRenderer.positionCount);
            Assert.Equal(0, Nodes(leg));
            Assert.Equal(0, leg.instantiationParent.childCount);
            Assert.Equal(0, shape.currentConnectorIndex);
            Assert.Equal("Effects", leg.feedbackController.startCircle.sortingLayerName);
        }

        [Fact]
        public void TouchAwayFromTheStrokeDoesNotAdvanceIt()
        {
            ABCShape shape = OpenGame();
            ABCConnector leg = shape.connectors[0];

            // Down away from the start point: no stroke begins.
            Trace(true, new Vector3(-3f, 0f), Vector3.Lerp(LeftFoot, Apex, 0.5f), Apex);
            // A touch that starts away from LeftFoot must leave the first stroke untouched, even
            // though it passes over the leg.
            Assert.Equal(0, leg.lineRenderer.positionCount);
            Assert.False(leg.lineFinished);

            // From the start point but off the leg's band: the stroke is cleared and the touch ended.
            Trace(false, LeftFoot, new Vector3(-1.2f, -1f), new Vector3(-1.2f, 1f), Apex);
            // The path runs straight up at x -1.2, beside the leg rather than along it. The stroke
            // is expected to be cleared before Apex is reached, while the finger is still down.
            Assert.False(shape.settingPositions);
            Assert.Equal(0, leg.lineRenderer.positionCount);
            Assert.Equal(0, Nodes(leg));
            Pointer.Up();
            Engine.Step(2);
            Assert.Equal(0, shape.currentConnectorIndex);
            Assert.False(leg.lineFinished);
        }

        [Fact]
        public void GoingBackAlongTheStrokeClearsIt()
        {
            ABCShape shape = OpenGame();
            Vector3 midway = Vector3.Lerp(LeftFoot, Apex, 0.7f);

            // The finger goes 70% up the leg, then back to 10%, without lifting.
            Trace(false, LeftFoot, midway, Vector3.Lerp(LeftFoot, Apex, 0.1f));

            Assert.False(shape.settingPositions);
            Assert.Equal(0, shape.connectors[0].lineRenderer.positionCount);
            // Going back is expected to be logged with this exact text as well as clearing the
            // line.
            Assert.Contains("Going Forward = false", Engine.Log);
        }

        [Fact]
        public void TapAndEffectEnvironmentStampsObjectsInsteadOfALine()
        {
            // Every environment name holds the host's one environment prefab.
            var load = Addressables.LoadAsset<GameObject>(Host.ABCScenes.EnvironmentsPath + "Road.prefab");
            // One frame completes the load. The loaded prefab is then changed before the game
            // creates its environment, so the round is expected to use TapAndEffect.
            Engine.Step();
            load.Result.GetComponent<ABCEnvironmentSettings>().environmentShape = ShapeType.TapAndEffect;
            ABCShape shape = OpenGame();

            Trace(true, LeftFoot, Apex, RightFoot);

            ABCConnector leg = shape.connectors[0];
            // In this mode no line renderer is made. The leg is marked by at least four stamps,
            // each scaled between 0.5 and 1.
            Assert.Null(leg.lineRenderer);
            Assert.Equal(ShapeType.TapAndEffect, shape.shapeType);
            Assert.Equal(2, shape.currentConnectorIndex);
            Assert.True(leg.instantiationParent.childCount >= 4);
            foreach (Transform stamp in leg.instantiationParent)
                Assert.InRange(stamp.localScale.x, 0.5f, 1f);
        }

        [Fact]
        public void GuideDotsFlowFromTheStartCircleToTheEndCircle()
        {
            ABCShape shape = OpenGame();
            ABCShapeFeedbackController guide = shape.connectors[0].feedbackController;
            Transform dot = guide.followersParent.GetChild(0);
            Vector3 end = guide.endCircle.transform.position;
            // Only the first stroke's guide is shown. It runs from the start circle at LeftFoot to
            // the end circle at Apex.
            Assert.True(guide.feedbackParent.gameObject.activeSelf);
            Assert.False(shape.connectors[1].feedbackController.feedbackParent.gameObject.activeSelf);
            Assert.Equal(LeftFoot, guide.startCircle.transform.position);
            Assert.Equal(Apex, end);

            float before = Vector2.Distance(dot.position, end);
            Engine.Run(1f);
            // Within one second the first dot must get at least 0.9 units closer to the end
            // circle.
            Assert.True(Vector2.Distance(dot.position, end) < before - 0.9f);
            Assert.True(guide.startCircle.transform.localScale.x > 1f);
            Assert.Equal("NearBackground", guide.endCircle.sortingLayerName);
            Assert.Equal(0.66f, guide.endCircle.color.a, 3);
            Assert.Equal(1f, guide.startCircle.color.a, 3);
            Engine.Run(4f);
            // After four more seconds the dot is back within one leg's length of the start circle.
            Assert.True(Vector2.Distance(dot.position, guide.startCircle.transform.position) < Vector2.Distance(LeftFoot, Apex));
        }

        [Fact]
        public void TapNearAPropPlaysItsTouchAnimation()
        {
            OpenGame();
            var props = Find<ABCEnvironmentPropsSettings>();
            SkeletonAnimation dog = props.spineAnimations[0].skeleton;
            Transform tree = props.spriteAnimations[0].spriteRend.transform;
            Assert.Equal("idle", dog.AnimationState.GetCurrent(0).Animation.Name);
            // Entries left unassigned in the inspector are passed over.
            props.spineAnimations = props.spineAnimations.Append(new ABCEnvironmentPropsSettings.SpineEnvironmentElement()).ToArray();
            props.spriteAnimations = props.spriteAnimations.Append(new ABCEnvironmentPropsSettings.SpriteEnvironmentElement()).ToArray();

            // A tap at (-5, -2), by the dog, makes it bark and leaves the tree at its rest height
            // of -3. After 1.5 seconds the dog is idle again.
            Pointer.Tap(Screen(new Vector3(-5f, -2f)));
            Assert.Equal("bark", dog.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal(-3f, tree.position.y, 3);
            Engine.Run(1.5f);
            Assert.Equal("idle", dog.AnimationState.GetCurrent(0).Animation.Name);

            // A tap at (5, -2) lifts the tree above -3, and within 1.2 seconds it is back at -3.
            Pointer.Tap(Screen(new Vector3(5f, -2f)));
            Engine.Run(0.2f);
            Assert.True(tree.position.y > -3f);
            Engine.Run(1f);
            Assert.Equal(-3f, tree.position.y, 3);
            Assert.Equal("idle", dog.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DecorAnimatesIn()
        {
            OpenMenu();
            UIClick.Click(GameObject.Find("A"));
            // Waits only for the environment to exist, not for the scene to be ready, so the decor
            // is checked at the start of its entry.
            Assert.True(Engine.RunUntil(() => Find<ABCEnvironmentSettings>() != null, 10f));
            Engine.Step();
            Transform env = Find<ABCEnvironmentSettings>().transform;
            Transform star = env.Find("Stars/Stars_1"), cloud = env.Find("Clouds/Clouds_0"), wheel = env.Find("Wheels/Wheels_0");
            Transform road = env.Find("RoadLine/RoadLine_0"), ingredient = env.Find("Ingredient/Ingredient_0");
            // The star starts near the origin and is within 0.2 of (-5, 4) after one second. The
            // road line and clouds grow to scale 1, and the ingredient moves in and fades in.
            Assert.True(Vector2.Distance(Vector2.zero, star.position) < 1f);
            Assert.True(road.localScale.x < 0.1f);
            Assert.True(ingredient.localPosition.magnitude > 4f);
            Assert.True(ingredient.GetComponent<SpriteRenderer>().color.a < 0.5f);
            Assert.Equal(1, env.GetComponentInChildren<ZippyTerrain2D>().GroundsCreated);

            float wheelAngle = wheel.eulerAngles.z;
            Engine.Run(1f);
            Assert.True(Vector2.Distance(new Vector2(-5f, 4f), star.position) < 0.2f);
            Assert.Equal(1f, road.localScale.x, 2);
            Assert.Equal(1f, cloud.localScale.x, 2);
            Assert.True(ingredient.localPosition.magnitude <= 0.21f);
            Assert.Equal(1f, ingredient.GetComponent<SpriteRenderer>().color.a, 2);
            // The wheel is expected to turn between 80 and 100 degrees in one second.
            Assert.InRange(Mathf.DeltaAngle(wheelAngle, wheel.eulerAngles.z), 80f, 100f);
        }

        [Fact]
        public void ColourSubstitutionHandsItsPairsToTheRenderer()
        {
            var go = new GameObject("Bubble");
            var renderer = go.AddComponent<SVGRenderer>();
            var substitution = go.AddComponent<SVGColorSubstitution>();
            substitution.ColorsToChange = new[] { new SVGColorSubstitution.TwoColors { originalColor = Color.red, newColor = Color.blue } };
            // One frame lets the substitution pass its array on. Assert.Same checks that the
            // renderer holds that same array, not a copy.
            Engine.Step();
            Assert.Same(substitution.ColorsToChange, renderer.ColorSubstitution);

            substitution.ColorsToChange = new SVGColorSubstitution.TwoColors[0];
            // UpdateColors passes the new array on without waiting for a frame.
            substitution.UpdateColors();
            Assert.Same(substitution.ColorsToChange, renderer.ColorSubstitution);
        }

        [Fact]
        public void FlatColourModifierReplacesTheFillOfTheSelectedLayers()
        {
            var asset = ScriptableObject.CreateInstance<SVGAsset>();
            var shape = new SVGShape { fill = new SVGFill { color = Color.red } };
            // Engine.Set writes the asset's private layer array by name: one shape in layer 0, two
            // in layer 1.
            Engine.Set(asset, "_layers", new[] { new SVGLayer { shapes = new[] { shape } }, new SVGLayer { shapes = new[] { shape, shape } } });
            var go = new GameObject("Letter");
            var renderer = go.AddComponent<SVGRenderer>();
            renderer.vectorGraphics = asset;
            var modifier = go.AddComponent<SVGColorModifierNoMultiply>();
            modifier.color = new Color(0f, 0.5f, 1f);
            modifier.useSelection = true;
            // Only layer index 1 is selected, so layer 0 keeps its red fill.
            modifier.layerSelection.Add(1);
            Engine.Step();

            var layers = (SVGLayer[])Engine.Get(renderer, "preparedLayers");
            Assert.Equal(Color.red, layers[0].shapes[0].fill.color);
            Assert.All(layers[1].shapes, s => Assert.Equal(new Color(0f, 0.5f, 1f), s.fill.color));

            // With selection off, the next frame recolours every layer, layer 0 included.
            modifier.useSelection = false;
            Engine.Step();
            layers = (SVGLayer[])Engine.Get(renderer, "preparedLayers");
            Assert.Equal(new Color(0f, 0.5f, 1f), layers[0].shapes[0].fill.color);
        }

        [Fact]
        public void MarkerFollowsADragThatStartsAtTheCurveStartOnly()
        {
            StartGame();
            // No scene is loaded here, so a camera is made for Trace to convert points. The curve
            // runs from (-3, 0) to (3, 0).
            Build.SceneCamera(5f);
            var curve = new GameObject("Curve").AddComponent<BezierCurve3D>();
            curve.AddKeyPoint(new Vector3(-3f, 0f, 0f));
            curve.AddKeyPoint(new Vector3(3f, 0f, 0f));
            var follower = new GameObject("Marker").AddComponent<FollowBezierCurveBasic>();
            follower.bezier = curve;
            var test = new GameObject("Test").AddComponent<TestFingerFollowPath>();
            test.curve = curve;
            test.follower = follower;
            Engine.Step();

            // A drag that starts mid-curve must leave the marker at 0.001.
            Trace(true, new Vector3(0f, 0f), new Vector3(2f, 0f));
            Assert.Equal(0.001f, follower.position);

            // A drag from the curve's start to its middle takes the marker to about half way, near
            // (0, 0), and the dragging flag is clear after the lift.
            Trace(true, new Vector3(-3f, 0f), new Vector3(0f, 0f));
            Assert.InRange(follower.position, 0.45f, 0.55f);
            Assert.True(Vector2.Distance(new Vector2(0f, 0f), follower.transform.position) < 0.3f);
            Assert.False((bool)Engine.Get(test, "m_dragging"));

            // A new drag from the start that ends only a third of the way along must leave the
            // marker near half way.
            Trace(true, new Vector3(-3f, 0f), new Vector3(-2f, 0f));
            Assert.InRange(follower.position, 0.45f, 0.55f);
        }
    }
}
