/*
 * Builds the game-selection scene and registers one carousel cell prefab per game under a shared
 * asset label. Register hands BuildScene to Engine and turns each row of Games into a prefab. Each
 * prefab's GameSelectionScrollViewCell data holds that game's app, bundle name, first scene and
 * free flag. BuildScene creates three canvases (hub, top bar and loading screen) and passes the
 * CanvasGroup of each to the game loader. The carousel receives the label instead of direct
 * references to the game prefabs.
 */
using ELLEDEX;
using JALRITO;
using JALRITO.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// "JALRITO_Game_Selection": the game carousel canvas, the game loader with its loading screen and
    /// toys, the top bar and the camera; the label "uiInterface" holds one prefab per game.
    /// </summary>
    public static class HubSceneBuilder
    {
        public const string Scene = "JALRITO_Game_Selection";
        /// <summary>
        /// Register files every game prefab under this label, and BuildScene hands the same string
        /// to the carousel as an AssetLabelReference.
        /// </summary>
        public const string GamesLabel = "uiInterface";

        // One row per game: its app, the first scene it opens, and whether it is free. The apps that
        // lock their own content (Underwater, Roadworks, Drawing, Puzzles) open free; ABC has no lock
        // of its own and is locked here.
        static readonly (string name, Constants.Apps.CurrentAppName app, string scene, bool free)[] Games =
        {
            ("Underwater", Constants.Apps.CurrentAppName.Underwater, "JALRITO_Underwater_Main_Menu", true),
            ("Roadworks", Constants.Apps.CurrentAppName.EvraLioWorld, "JALRITO_Roadworks_SecondMenu", true),
            ("Drawing", Constants.Apps.CurrentAppName.Drawings, "JALRITO_CC_Drawing_Selection_Menu", true),
            ("Puzzles", Constants.Apps.CurrentAppName.Puzzles, "JALRITO_CC_Puzzles_Selection_Menu", true),
            ("ABC", Constants.Apps.CurrentAppName.ABC, "JALRITO_FENROREX_Selection_Menu", false),
        };

        /// <summary>
        /// Each row of Games yields one prefab named after the game; C# gives each foreach
        /// iteration its own copy of game, so each lambda keeps its own row.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene(Scene, BuildScene);
            foreach (var game in Games)
                Assets.RegisterLabel(GamesLabel, Engine.Prefab(game.name, go =>
                {
                    GameSelectionScrollViewCell cell = Cell(go);
                    cell.data.AppName = game.app;
                    // The bundle name is the lowercased game name, so "Roadworks" becomes
                    // "roadworks"; ToLower uses the current culture.
                    cell.data.AppBundleName = game.name.ToLower();
                    cell.data.SceneToLoadAddress = game.scene;
                    cell.data.IsFreeGame = game.free;
                    // Every row is marked as a local game, whatever its free flag.
                    cell.data.IsLocalGame = true;
                }));
        }

        /// <summary>
        /// The loader is created last because it takes the CanvasGroups of the hub and top canvases
        /// and of the loading canvas.
        /// </summary>
        static void BuildScene()
        {
            var camera = SceneCamera(5f);

            Canvas hub = Canvas("GameSelectionCanvas");
            var hubGroup = hub.gameObject.AddComponent<CanvasGroup>();
            // The carousel gets the label reference, a parent for the game cells, the scroll-view
            // and bottom-menu prefabs, and three buttons made directly on the hub canvas.
            Add<GameSelectionUICanvasJALRITO>(hub.gameObject,
                ("uiInterfaceLabel", new AssetLabelReference { labelString = GamesLabel }),
                ("prefabsInterfaceParent", Rect("Games", hub.transform)),
                ("scrollViewPrefab", ScrollViewPrefab()),
                ("bottomMenuPrefab", BottomMenuPrefab()),
                ("playButton", Button("PlayButton", hub.transform)),
                ("leftArrow", Button("LeftArrow", hub.transform)),
                ("rightArrow", Button("RightArrow", hub.transform)));

            Canvas top = Canvas("TopCanvas");
            var topGroup = top.gameObject.AddComponent<CanvasGroup>();
            Add<TopCanvasController>(top.gameObject,
                ("parentsButton", Button("ParentsButton", top.transform)),
                ("likeButton", Button("LikeButton", top.transform)));

            Canvas loading = Canvas("LoadingCanvas");
            // The loader holds the three canvas groups, the inactive toys from LoadingToys, and
            // the slider, text and cancel button of the loading canvas.
            Add<GameLoaderJALRITO>(Object("GameLoader"),
                ("gameSelectionCanvas", hubGroup),
                ("topCanvas", topGroup),
                ("canvasOnLoading", loading.gameObject.AddComponent<CanvasGroup>()),
                ("minigameParent", LoadingToys()),
                ("slider", Object("Slider", loading.transform).AddComponent<Slider>()),
                ("loadingText", Text("LoadingText", loading.transform, "Loading")),
                ("cancelButton", Button("CancelButton", loading.transform)));
        }

        // The toys of the loading screen: a ball to fling and a Spine prop to tap.
        static GameObject LoadingToys()
        {
            // The toys root starts inactive, and the loader receives it as minigameParent.
            GameObject toys = Object("LoadingMinigame");
            toys.SetActive(false);
            GameObject ball = Object("Ball", toys.transform);
            ball.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D();
            // A gravity scale of zero keeps the ball from falling after it is dragged and
            // released.
            ball.AddComponent<Rigidbody2D>().gravityScale = 0f;
            ball.AddComponent<DraggableObject>();
            GameObject prop = Object("Prop", toys.transform);
            prop.transform.localPosition = new Vector3(3f, 0f, 0f);
            prop.AddComponent<CircleCollider2D>();
            // The prop plays "tap" when tapped and uses "idle" as its idle animation; its
            // SkeletonAnimation sits on the same object.
            Add<LaunchAnimationOnTap>(prop, ("skeleton", prop.AddComponent<SkeletonAnimation>()), ("animationToLaunch", "tap"), ("idleAnimation", "idle"));
            Add<LoadingMinigameControllerEvraLioWorld>(toys, ("background", Object("Background", toys.transform).AddComponent<SpriteRenderer>()));
            return toys;
        }

        /// <summary>
        /// Builds the scroll-view prefab and returns its GameSelectionScrollView: the template cell
        /// is a child built by Cell, the view loops, and movement is Unrestricted.
        /// </summary>
        static GameSelectionScrollView ScrollViewPrefab()
        {
            GameObject go = Engine.Prefab("ScrollView", view =>
            {
                view.AddComponent<RectTransform>();
                var controller = Add<ScrollPositionController>(view, ("movementType", ScrollRect.MovementType.Unrestricted));
                Add<GameSelectionScrollView>(view,
                    ("scrollPositionController", controller),
                    ("cellBase", Cell(Rect("Cell", view.transform).gameObject).gameObject),
                    ("loop", true));
            });
            return go.GetComponent<GameSelectionScrollView>();
        }

        // A planet cell: its animator, planet and title images, play button and Spine graphic.
        static GameSelectionScrollViewCell Cell(GameObject go)
        {
            // Cell serves both the registered game prefabs and the scroll view's template cell, so
            // both share this layout.
            go.AddComponent<RectTransform>();
            go.AddComponent<Animator>();
            Object("Skeleton", go.transform).AddComponent<SkeletonGraphic>();
            var cell = go.AddComponent<GameSelectionScrollViewCell>();
            cell.animator = go.GetComponent<Animator>();
            cell.titleImages = new[] { Object("Title", go.transform).AddComponent<Image>() };
            cell.playButtons = new[] { Button("Play", go.transform) };
            // Blank 4-pixel sprites and empty animator controllers named play, download, locked,
            // default and locked.
            cell.playButtonSprite = Blank("play");
            cell.downloadButtonSprite = Blank("download");
            cell.lockedButtonSprite = Blank("locked");
            cell.defaultAnimatorRuntimeController = new RuntimeAnimatorController { name = "default" };
            cell.lockedAnimatorRuntimeController = new RuntimeAnimatorController { name = "locked" };
            return Wire(cell);
        }

        /// <summary>
        /// The icon prefab is built first because the menu prefab's cellPrefab refers to its
        /// GameSelectionBottomMenuCell; the menu's scroll content also serves as iconsParent.
        /// </summary>
        static GameSelectionBottomMenu BottomMenuPrefab()
        {
            GameObject icon = Engine.Prefab("Icon", go =>
            {
                go.AddComponent<RectTransform>();
                Rect("Tween", go.transform);
                Wire(go.AddComponent<GameSelectionBottomMenuCell>());
            });
            GameObject menu = Engine.Prefab("BottomMenu", go =>
            {
                go.AddComponent<RectTransform>();
                var scroll = go.AddComponent<ScrollRect>();
                scroll.content = Rect("Icons", go.transform);
                Wire(Add<GameSelectionBottomMenu>(go,
                    ("cellPrefab", icon.GetComponent<GameSelectionBottomMenuCell>()),
                    ("scrollSnapper", go.AddComponent<HorizontalScrollSnap>()),
                    ("iconsParent", scroll.content)));
            });
            return menu.GetComponent<GameSelectionBottomMenu>();
        }

        /// <summary>
        /// The same blank square as GarageScenes.Art at 4 pixels, with a centred pivot.
        /// </summary>
        static Sprite Blank(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
