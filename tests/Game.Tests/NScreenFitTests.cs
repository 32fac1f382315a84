/*
 * Checks components that fit objects, cameras, UI rects, colliders and canvases to the screen,
 * opening a scene per case so each component runs its wake-up logic against the current Screen
 * size and dpi. UseScreen picks a phone (16:9, 5.5 in), a tablet (4:3, 9.7 in), a 1.6 screen or a
 * 2.17 screen; the components switch between a "big" 16:9 value, a "small" 4:3 value, a separate
 * value for the widest ratio, or a lerp between them. Most expected numbers come from the camera
 * view: an orthographic size of 5 gives a view 10 high, and 17.778 or 13.333 wide on 16:9 or 4:3.
 * Many components disable themselves after one application, and several tests check that; others
 * need an Engine.Step for a later frame.
 */
using System;
using System.Linq;
using CR;
using ELLEDEX;
using ELLEDEX.Functions;
using Host;
using SVGImporter;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class NScreenFitTests : NSceneTest
    {
        [Fact]
        public void PlacerPutsTheObjectAtItsScreenPointAndFollowsChanges()
        {
            PlaceObjectInScreenSpace placer = null, once = null;
            OpenScene(() =>
            {
                // Camera at (2, 1), size 5: x 25 % is 2 − 8.889 + 4.444 = −2.444 and y 75 % is 1 −
                // 5 + 7.5 = 3.5; useCustomZ puts z at 3.
                MainCamera(5f, 2f, 1f);
                placer = Build.Add<PlaceObjectInScreenSpace>(new GameObject("Star"), ("xPosition", 25f), ("yPosition", 75f), ("useCustomZ", true), ("zPos", 3f));
                // x 100 % and y 0 % are the view's right and bottom edges, 2 + 8.889 and 1 − 5;
                // without a custom z the object sits at z 0.
                once = Build.Add<PlaceObjectInScreenSpace>(new GameObject("Corner"), ("xPosition", 100f), ("yPosition", 0f), ("disableAfterFirstUpdate", true));
            });

            // The view is 17.78 x 10 around (2, 1).
            Near(new Vector3(-2.444f, 3.5f, 3f), placer.transform.position);
            Near(new Vector3(10.889f, -4f, 0f), once.transform.position);
            Assert.False(once.enabled);

            // 50 % is the camera's own x; the placer is still enabled, so the next frame picks up
            // the change.
            placer.xPosition = 50f;
            Engine.Step();
            Assert.Equal(2f, placer.transform.position.x, 3);
        }

        [Fact]
        public void PlacerOnATabletTakesTheSmallRatioPointOnlyWhenAskedTo()
        {
            PlaceObjectInScreenSpace plain = null, custom = null;
            UseScreen("tablet");
            OpenScene(() =>
            {
                MainCamera();
                plain = Build.Add<PlaceObjectInScreenSpace>(new GameObject("Plain"), ("xPosition", 25f));
                // On 4:3 the small-ratio percentage replaces xPosition only on the object with
                // useCustomSmallRatio set; the plain one keeps 25 %.
                custom = Build.Add<PlaceObjectInScreenSpace>(new GameObject("Custom"), ("xPosition", 25f), ("useCustomSmallRatio", true), ("xPositionSmallRatio", 10f));
            });

            // The view is 13.33 wide: 25 % is -3.33, 10 % is -5.33.
            Assert.Equal(-3.333f, plain.transform.position.x, 3);
            Assert.Equal(-5.333f, custom.transform.position.x, 3);
        }

        [Fact]
        public void ScalerSizesASpriteToAShareOfTheViewWidthThenStops()
        {
            ScaleObjectInScreenSpace scaler = null;
            SpriteRenderer sprite = null;
            OpenScene(() =>
            {
                MainCamera();
                sprite = new GameObject("Outline").AddComponent<SpriteRenderer>();
                sprite.sprite = Art();
                // 50 % of the 17.778 wide view is 8.889 units; the 0.64 unit sprite needs a scale
                // of about 13.89, and y takes the same value.
                scaler = Build.Add<ScaleObjectInScreenSpace>(sprite.gameObject, ("scaleX", true), ("xProportion", 50f));
            });

            Assert.Equal(17.778f / 2f, sprite.bounds.size.x, 3);
            Assert.Equal(sprite.transform.localScale.x, sprite.transform.localScale.y);
            Assert.False(scaler.enabled);
        }

        [Fact]
        public void ScalerOnATabletSpansTheSmallRatioShareOfTheHeightAndStretchesTheFollowingAxis()
        {
            ScaleObjectInScreenSpace scaler = null;
            UseScreen("tablet");
            OpenScene(() =>
            {
                MainCamera();
                var svg = new GameObject("Shape").AddComponent<SVGRenderer>();
                svg.vectorGraphics = ScriptableObject.CreateInstance<SVGAsset>();
                // On the tablet the small-ratio share, 40 %, wins over yProportion 20 %, so y is
                // 4; x takes y times the multiplier of 2; z stays 1.
                scaler = Build.Add<ScaleObjectInScreenSpace>(svg.gameObject, ("scaleY", true), ("yProportion", 20f), ("smallRatioYProportion", 40f),
                    ("useSpecialScaleMultiplier", true), ("specialScaleMultiplier", 2f));
            });

            // A 1x1 shape over 40 % of a 10 high view; x follows y and takes the multiplier.
            Near(new Vector3(8f, 4f, 1f), scaler.transform.localScale);
        }

        [Fact]
        public void ScalerWithoutBoundsKeepsScaleOneAndTriesAgainWhenEnabled()
        {
            ScaleObjectInScreenSpace scaler = null;
            OpenScene(() =>
            {
                MainCamera();
                // With no renderer there are no bounds to measure, so the scale of 3 is reset to
                // one and UpdateScale reports failure, leaving the component enabled.
                scaler = Build.Add<ScaleObjectInScreenSpace>(new GameObject("Empty"), ("scaleX", true));
                scaler.transform.localScale = new Vector3(3f, 3f, 3f);
            });
            Assert.Equal(Vector3.one, scaler.transform.localScale);
            Assert.False(scaler.UpdateScale());

            scaler.gameObject.AddComponent<SpriteRenderer>().sprite = Art();
            // Once a sprite is present, enabling the component again and running a frame lets it
            // size to half the view: 8.889 / 0.64.
            scaler.enabled = true;
            Engine.Step();

            Assert.Equal(17.778f / 2f / 0.64f, scaler.transform.localScale.x, 3);
        }

        /// <summary>
        /// Expected scales per screen: the ratio scaler takes 1.2 on 16:9 and wider and 0.8 on 4:3;
        /// the canvas scaler takes its 0.9 only on 4:3; the two corrector components take their
        /// multipliers only on the 2.17 screen; everything else ends at scale one.
        /// </summary>
        [Theory]
        [InlineData("phone", 1.2f, 1f, 1f, 1f)]
        [InlineData("tablet", 0.8f, 0.9f, 1f, 1f)]
        [InlineData("wide", 1.2f, 1f, 0.7f, 0.6f)]
        public void RatioScalersPickTheirScaleForTheScreen(string screen, float ratioScale, float canvasScale, float spriteScale, float uiScale)
        {
            Transform[] objects = null;
            UseScreen(screen);
            OpenScene(() =>
            {
                MainCamera();
                objects = new[]
                {
                    Build.Add<ScaleObjectDependingOnRatio>(new GameObject("Board"), ("scaleInSmallRatio", 0.8f), ("scaleInBigRatio", 1.2f)).transform,
                    Build.Add<ScaleCanvasIfIpadRatio>(new GameObject("DrawingCanvas"), ("scaleMultiplier", 0.9f)).transform,
                    Build.Add<SpriteCorrectorIphoneX>(new GameObject("Frame"), ("scaleMultiplier", 0.7f)).transform,
                    Build.Add<UICanvasScaleIphoneXCorrector>(new GameObject("Menu"), ("scaleMultiplier", 0.6f)).transform,
                };
                // The starting scale of 3 shows that each component writes the scale in every
                // case, not only when its multiplier applies.
                foreach (Transform t in objects) t.localScale = new Vector3(3f, 3f, 3f);
            });

            Assert.Equal(new[] { ratioScale, canvasScale, spriteScale, uiScale }.Select(s => Vector3.one * s), objects.Select(t => t.localScale));
            // The 4:3 canvas scaler disables itself whichever screen it runs on.
            Assert.False(objects[1].GetComponent<ScaleCanvasIfIpadRatio>().enabled);
        }

        /// <summary>
        /// The phone's 5.5 in diagonal selects smartphoneScale and the tablet's 9.7 in selects
        /// tabletScale, after which the component disables itself.
        /// </summary>
        [Theory]
        [InlineData("phone", 0.5f)]
        [InlineData("tablet", 2f)]
        public void DeviceScalerPicksThePhoneOrTabletScaleOnce(string screen, float scale)
        {
            ScaleTransformDependingOnDevicePhysicSize scaler = null;
            UseScreen(screen);
            OpenScene(() => scaler = Build.Add<ScaleTransformDependingOnDevicePhysicSize>(new GameObject("Button"), ("smartphoneScale", 0.5f), ("tabletScale", 2f)));

            Assert.Equal(Vector3.one * scale, scaler.transform.localScale);
            Assert.False(scaler.enabled);
        }

        /// <summary>
        /// With lerp on the 2.17 screen, 2436/1125 ≈ 2.165 lies about 1.87 spans of 4:3→16:9 past
        /// 4:3, so 7 + 1.87 × (5 − 7) ≈ 3.256: the interpolation runs past the 16:9 value rather
        /// than stopping at it.
        /// </summary>
        [Theory]
        [InlineData("phone", false, 5f)]
        [InlineData("tablet", false, 7f)]
        [InlineData("wide", true, 3.256f)]
        public void CameraTakesTheSizeOfTheScreenRatio(string screen, bool lerp, float size)
        {
            Camera camera = null;
            UseScreen(screen);
            OpenScene(() =>
            {
                camera = MainCamera();
                // Without lerp only the two fixed sizes are used: 5 on the 16:9 phone, 7 on the
                // 4:3 tablet.
                Build.Add<SetCameraSizeDependingOnScreenRatio>(camera.gameObject, ("ortographicSizeBigRatio", 5f), ("ortographicSizeSmallRatio", 7f), ("lerpBetweenRatios", lerp));
            });

            Assert.Equal(size, camera.orthographicSize, 3);
        }

        [Fact]
        public void TabletCameraFitsTheDeviceAndRunsTheRoadworksLayoutAgain()
        {
            Camera camera = null;
            PlaceObjectInScreenSpaceCR placer = null;
            SpriteRenderer road = null;
            OpenScene(() =>
            {
                camera = MainCamera();
                placer = Build.Add<PlaceObjectInScreenSpaceCR>(new GameObject("Cone"), ("xPosition", 100f), ("yPosition", 0f), ("disableAfterFirstUpdate", true));
                road = new GameObject("Road").AddComponent<SpriteRenderer>();
                road.sprite = Art();
                // The road's y scale uses smallRatioYProportion, so on 4:3 it should span 50 % of
                // the view height.
                var scaler = Build.Add<ScaleObjectInScreenSpace>(road.gameObject, ("scaleY", true), ("smallRatioYProportion", 50f));
                Build.Add<SetCameraSizeAndPositionDependingOnDevicePhysicalSize>(camera.gameObject, ("smartphoneSize", 6f), ("tabletSize", 8f),
                    ("tabletPosition", new Vector3(1f, 2f, -10f)), ("placers", new[] { placer }), ("scalers", new[] { scaler }));
            });
            // The screen settles on the tablet's after the first frame; the placer had disabled itself.
            UseScreen("tablet");
            // The camera component runs the placer and scaler again after resizing, so the cone
            // moves to the new right edge 1 + 32/3 (8 × 4/3) and bottom 2 − 8, the road spans 8 of
            // the 16 high view, and ScreenInfo's left edge becomes 1 − 32/3.
            Engine.Step(6);

            Assert.Equal(8f, camera.orthographicSize);
            Assert.Equal(new Vector3(1f, 2f, -10f), camera.transform.position);
            Assert.False(camera.GetComponent<SetCameraSizeAndPositionDependingOnDevicePhysicalSize>().enabled);
            Near(new Vector3(1f + 32f / 3f, -6f, 0f), placer.transform.position);
            Assert.Equal(8f, road.bounds.size.y, 3);
            Assert.Equal(1f - 32f / 3f, ScreenInfo.minX, 3);
        }

        /// <summary>
        /// Cases: 4:3 takes the small values, 1.6 lies between the two ratios, and 2.17 also
        /// triggers the values for the widest screens.
        /// </summary>
        [Theory]
        [InlineData("tablet")]
        [InlineData("mid")]
        [InlineData("wide")]
        public void RectsTakeTheValuesOfTheScreenRatio(string screen)
        {
            RectTransform panel = null, bar = null, top = null, below = null;
            UseScreen(screen);
            OpenScene(() =>
            {
                MainCamera();
                Transform canvas = Build.Canvas("Canvas").transform;
                panel = Build.Rect("Panel", canvas);
                Build.Add<SetCanvasPositionDependingOnAspectRatio>(panel.gameObject, ("bigRatioAnchoredPosition", new Vector2(10f, 10f)), ("smallRatioAnchoredPosition", new Vector2(-10f, -10f)),
                    ("updateCanvasSize", true), ("bigRatioSize", new Vector2(200f, 100f)), ("smallRatioSize", new Vector2(100f, 200f)));
                bar = Build.Rect("Bar", canvas);
                // No small-ratio position is given, so the bar lerps from zero to 100 in x and
                // from 300 to 400 in width; at 2.17 the widest-screen values replace both.
                Build.Add<SetRectTransformSizeDependingOnScreenRatio>(bar.gameObject, ("lerpBetweenValues", true), ("m_bigRatioPosition", new Vector2(100f, 0f)), ("m_bigRatioSize", new Vector2(400f, 100f)),
                    ("m_smallRatioSize", new Vector2(300f, 100f)), ("m_iphoneXRatioPosition", new Vector2(50f, 50f)), ("m_iphoneXRatioSize", new Vector2(500f, 500f)));
                below = Build.Rect("Below", canvas);
                // This object does not update itself when enabled; it is placed only through the
                // Top object's updateAfterThis list.
                var follower = Build.Add<ReplaceRectTransformForIphoneX>(below.gameObject, ("setWhenEnablingObject", false), ("anchoredPos", new Vector3(8f, 8f, 0f)), ("sizeDelta", new Vector2(60f, 60f)));
                top = Build.Rect("Top", canvas);
                Build.Add<ReplaceRectTransformForIphoneX>(top.gameObject, ("anchoredPos", new Vector3(7f, 7f, 0f)), ("updateAfterThis", new[] { follower }));
            });
            // The extra frame lets the rect components apply after the scene has woken.
            Engine.Step();

            bool small = screen == "tablet", wide = screen == "wide";
            Assert.Equal(small ? new Vector2(-10f, -10f) : new Vector2(10f, 10f), panel.anchoredPosition);
            Assert.Equal(small ? new Vector2(100f, 200f) : new Vector2(200f, 100f), panel.sizeDelta);
            // 1.6 lies 60 % of the way from 4:3 to 16:9.
            float share = small ? 0f : 0.6f;
            // At 1.6 the share of 0.6 gives x 60 and width 360; at 4:3 the small width of 300 and
            // position zero remain.
            Assert.Equal(wide ? 50f : 100f * share, bar.anchoredPosition.x, 2);
            Assert.Equal(wide ? 500f : 300f + 100f * share, bar.sizeDelta.x, 2);
            Assert.Equal(wide ? new Vector2(7f, 7f) : Vector2.zero, top.anchoredPosition);
            // Top sets only an anchored position, so its size stays at the rect's starting 100×100
            // on every screen.
            Assert.Equal(new Vector2(100f, 100f), top.sizeDelta);
            Assert.Equal(wide ? new Vector2(8f, 8f) : Vector2.zero, below.anchoredPosition);
            // Below gets its values only on 2.17, and only because Top passed the update on to it.
            Assert.Equal(wide ? new Vector2(60f, 60f) : new Vector2(100f, 100f), below.sizeDelta);
        }

        [Theory]
        [InlineData("phone")]
        [InlineData("tablet")]
        public void DeviceSizePicksTheCanvasAndTheTint(string screen)
        {
            CanvasScaler scaler = null;
            RectTransform phoneCanvas = null, tabletCanvas = null;
            Image image = null;
            UseScreen(screen);
            OpenScene(() =>
            {
                scaler = Build.Canvas("Canvas").gameObject.AddComponent<CanvasScaler>();
                phoneCanvas = Build.Rect("Phone", scaler.transform);
                tabletCanvas = Build.Rect("Tablet", scaler.transform);
                // Each device class picks both which canvas is active and the CanvasScaler's
                // width/height match: 0.2 for the phone, 0.8 for the tablet.
                Build.Add<SwitchCanvasesDependingOnDevicePhysicSize>(Build.Object("Switch", scaler.transform), ("smartphoneCanvas", phoneCanvas), ("tabletCanvas", tabletCanvas),
                    ("smartphoneScalerWidthHeight", 0.2f), ("tabletScalerWidthHeight", 0.8f));
                image = Build.Rect("Background", scaler.transform).gameObject.AddComponent<Image>();
                // The image tint follows the same split: red for the phone's small size, yellow
                // for the tablet.
                Build.Add<SetImageColorDependingOnDevicePhysicsSize>(image.gameObject, ("smallDeviceColor", Color.red), ("bigDeviceColor", Color.yellow));
            });

            bool tablet = screen == "tablet";
            Assert.Equal(tablet ? 0.8f : 0.2f, scaler.matchWidthOrHeight);
            Assert.Equal(tablet, tabletCanvas.gameObject.activeSelf);
            Assert.Equal(!tablet, phoneCanvas.gameObject.activeSelf);
            Assert.Equal(tablet ? Color.yellow : Color.red, image.color);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CollidersWallTheViewEdgesFromOutside(bool use2D)
        {
            PlaceCollidersOnScreenLimit walls = null;
            Component[] sides = null;
            OpenScene(() =>
            {
                MainCamera();
                // Right, Left, Top and Bottom colliders are all either 2D or 3D, so the same
                // assertions cover both collider kinds.
                sides = new[] { "Right", "Left", "Top", "Bottom" }.Select(n => use2D ? (Component)new GameObject(n).AddComponent<BoxCollider2D>() : new GameObject(n).AddComponent<BoxCollider>()).ToArray();
                SetSize(sides[0], new Vector3(1f, 12f, 1f));
                SetSize(sides[2], new Vector3(30f, 1f, 1f));
                // The 16:9 view with size 5 has half-extents 8.889 and 5; each collider sits on
                // one edge, and thickness 2 replaces its size across that edge.
                walls = Build.Add<PlaceCollidersOnScreenLimit>(new GameObject("Walls"), ("useCollider2D", use2D), ("thickness", 2f),
                    (use2D ? "twoDright" : "right", sides[0]), (use2D ? "twoDleft" : "left", sides[1]), (use2D ? "twoDtop" : "top", sides[2]), (use2D ? "twoDbottom" : "bottom", sides[3]));
            });

            Assert.Equal(new[] { new Vector3(8.889f, 0f, 0f), new Vector3(-8.889f, 0f, 0f), new Vector3(0f, 5f, 0f), new Vector3(0f, -5f, 0f) },
                sides.Select(s => Round(s.transform.position)));
            // Only the axis across the edge is resized: the right/left walls keep their height of
            // 12 and the top/bottom walls their width of 30.
            Assert.Equal(new[] { new Vector2(2f, 12f), new Vector2(2f, 12f), new Vector2(30f, 2f), new Vector2(30f, 2f) }, sides.Select(s => (Vector2)Size(s)));
            // An offset of half the thickness pointing outward puts each wall just outside the
            // view, whether it is set through offset (2D) or center (3D).
            Assert.Equal(new[] { new Vector2(1f, 0f), new Vector2(-1f, 0f), new Vector2(0f, 1f), new Vector2(0f, -1f) }, sides.Select(Offset));
            Assert.False(walls.enabled);
        }

        static void SetSize(Component c, Vector3 size)
        {
            // The two collider kinds keep their size and offset under different members, so these
            // helpers switch on the type.
            if (c is BoxCollider2D b) b.size = size; else ((BoxCollider)c).size = size;
        }
        static Vector3 Size(Component c) => c is BoxCollider2D b ? (Vector3)b.size : ((BoxCollider)c).size;
        static Vector2 Offset(Component c) => c is BoxCollider2D b ? b.offset : (Vector2)((BoxCollider)c).center;
        static Vector3 Round(Vector3 v) => new Vector3(MathF.Round(v.x, 3), MathF.Round(v.y, 3), MathF.Round(v.z, 3));

        [Fact]
        public void OnADesktopPlayerThePlatformSwitchKeepsTheObject()
        {
            // The test host is neither iOS nor Android, so neither device switch applies.
            GameObject destroyMode = null, activeMode = null;
            OpenScene(() =>
            {
                // Destroy mode is on for this object, yet it must survive and stay active on an
                // unmatched platform.
                destroyMode = Build.Add<SetActiveDependingOnDevice>(new GameObject("AndroidOnly"), ("destroyGameobject", true), ("activeOnIosDevice", false), ("activeOnAndroidDevice", false)).gameObject;
                activeMode = Build.Add<SetActiveDependingOnDevice>(new GameObject("IosOnly"), ("activeOnAndroidDevice", false), ("activeOnIosDevice", false)).gameObject;
            });
            Engine.Step();

            Assert.True(destroyMode != null && destroyMode.activeSelf);
            Assert.True(activeMode.activeSelf);
            // Unity's == reports a destroyed object as null, so this shows the component removed
            // itself while its object stayed active.
            Assert.True(activeMode.GetComponent<SetActiveDependingOnDevice>() == null);
        }

        [Fact]
        public void WakeAndStartClearTheirObjects()
        {
            GameObject gone = null, parent = null, hidden = null, child = null;
            OpenScene(() =>
            {
                gone = Build.Add<DestroyOnAwake>(new GameObject("EditorOnly")).gameObject;
                // The component destroys the children of its object, then itself, while the object
                // stays in the scene.
                parent = Build.Add<DestroyChildrenOnAwake>(new GameObject("Preview")).gameObject;
                child = Build.Object("Placeholder", parent.transform);
                Build.Object("Placeholder2", parent.transform);
                hidden = Build.Add<SetEnabledFalseOnStart>(new GameObject("Tutorial")).gameObject;
            });

            // Destruction on wake happens before the test reads the scene, so both placeholders
            // and the EditorOnly object are already gone.
            Assert.True(gone == null);
            Assert.True(child == null);
            Assert.True(parent != null && parent.GetComponent<DestroyChildrenOnAwake>() == null);
            Assert.Equal(0, parent.transform.childCount);
            // This object ends inactive rather than destroyed, after the component's Start ran.
            Assert.False(hidden.activeSelf);
        }

        [Fact]
        public void ScrollerResetCentresItsItemsInARow()
        {
            RectTransform content = null;
            UIScrollLooperCR looper = null;
            OpenScene(() =>
            {
                var scroll = Build.Rect("Scroll", Build.Canvas("Menu").transform).gameObject.AddComponent<ScrollRect>();
                scroll.content = content = Build.Rect("Content", scroll.transform);
                // A non-zero starting position shows that the reset moves the content back to the
                // origin.
                content.anchoredPosition = new Vector2(40f, 99f);
                for (int i = 0; i < 3; i++) Build.Rect("Vehicle" + i, content);
                var grid = Build.Add<BasicGridLayout>(content.gameObject, ("cellSize", new Vector2(100f, 50f)), ("spacing", new Vector2(10f, 0f)), ("centerLayout", true));
                looper = Build.Add<UIScrollLooperCR>(scroll.gameObject, ("scrollRect", scroll), ("gridLayout", grid), ("yPos", 30f));
            });

            // false is passed as the argument; the assertions below show the content reset and its
            // items laid out in a centred row.
            looper.ResetStartPositionValues(false);

            Assert.Equal(new Vector2(0f, 0f), content.anchoredPosition);
            // The content and each item are pinned to the left edge and vertical middle, so x
            // offsets count from the left.
            Assert.Equal(new Vector2(0f, 0.5f), content.pivot);
            // 15 + 50, then a step of 110; centring shifts all by half the span (110), half a cell and the padding.
            Assert.Equal(new[] { -110f, 0f, 110f }, Enumerable.Range(0, 3).Select(i => MathF.Round(((RectTransform)content.GetChild(i)).anchoredPosition.x, 3)));
            // The grid also applies its cell size to each item along with the mid-left anchor.
            var first = (RectTransform)content.GetChild(0);
            Assert.Equal(new Vector2(100f, 50f), first.sizeDelta);
            Assert.Equal(new Vector2(0f, 0.5f), first.anchorMin);
            // The reset writes a fixed message to the log, which the test checks for.
            Assert.True(Logged("this is new check if we need this!"));
        }

        [Fact]
        public void GridColumnOfPairsStepsDownRowByRowAndNeedsChildren()
        {
            BasicGridLayout grid = null, empty = null;
            OpenScene(() =>
            {
                Transform canvas = Build.Canvas("Menu").transform;
                // Vertical layout with cells 100×50 and spacing (10, 6): items fill pairs row by
                // row, first on the right, second on the left.
                grid = Build.Add<BasicGridLayout>(Build.Rect("Column", canvas).gameObject, ("vertical", true), ("cellSize", new Vector2(100f, 50f)), ("spacing", new Vector2(10f, 6f)));
                for (int i = 0; i < 4; i++) Build.Rect("Item" + i, grid.transform);
                empty = Build.Add<BasicGridLayout>(Build.Rect("Empty", canvas).gameObject);
            });

            grid.PlaceChildElements(true);

            // x is ±(half a cell + half the spacing) = ±55; each row drops by cell height plus
            // spacing, 50 + 6 = 56, from −40 to −96.
            Assert.Equal(new[] { new Vector2(55f, -40f), new Vector2(-55f, -40f), new Vector2(55f, -96f), new Vector2(-55f, -96f) },
                Enumerable.Range(0, 4).Select(i => ((RectTransform)grid.transform.GetChild(i)).anchoredPosition));
            // Laying out a grid that has no children raises an exception rather than doing
            // nothing.
            Assert.ThrowsAny<Exception>(() => empty.PlaceChildElements());
        }

        [Fact]
        public void OpeningAPopupSizesItsBackgroundToTheActivePanels()
        {
            // The full game is started so the UIManager and its popup panel exist, unlike the
            // scene-only tests above.
            StartGame();
            PopupPanel popup = UIManager.Instance.PopupPanel;
            RectTransform background = Build.Rect("Background", popup.positionCanvas);
            background.sizeDelta = new Vector2(600f, 100f);
            var group = Build.Rect("Panels", background).gameObject.AddComponent<VerticalLayoutGroup>();
            group.spacing = 5f;
            foreach (var (name, height) in new[] { ("Title", 80f), ("Text", 120f), ("Buttons", 60f) })
                Build.Rect(name, group.transform).sizeDelta = new Vector2(500f, height);
            // The sizer is attached to the popup before opening, so opening a panel triggers its
            // resize.
            popup.backgroundSizer = Build.Add<UISetHeightDependingOnActivePanels>(background.gameObject, ("verticalGroup", group));
            // Buttons is inactive, so its height of 60 must not count.
            group.transform.GetChild(2).gameObject.SetActive(false);

            UIManager.PopupTools.OpenNoInternetPanel();

            // Width stays 600; height is the active panels, 80 + 120, plus 2 × 5 spacing and a
            // further 10.
            Assert.Equal(new Vector2(600f, 80f + 120f + 2 * 5f + 10f), background.sizeDelta);
        }
    }
}
