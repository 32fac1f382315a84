/*
 * Registers one builder per scene and one prefab builder per asset path, so the road and its
 * minigames are assembled entirely from code. Register must run first. It maps scene keys to the
 * Build methods, and block, background and NPC prefab paths to their builders. BuildRoad then
 * wires the camera, touch input, NPC manager, parallax layers and a MapGenerator2 whose tables
 * name those blocks by the same strings, then the road canvas. Each block gets a ground strip from
 * Block before its own builder runs, and House attaches scene loading to minigame and city blocks.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CR;
using CR.Constants;
using CR.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The Roadworks road "Roadworks_Game" (camera, touches, NPC manager, the map generator that
    /// loads its blocks, backgrounds and the road canvas), the blocks and NPC trucks it loads, and
    /// the minigame scenes its houses open: pizza, destroyer and carwash. The road is flat ground
    /// on layer 8 at GroundY; the trucks roll on it by their wheel motors (kinematic bodies, as the
    /// stand-in has no ground contact).
    /// </summary>
    public static class RoadScenes
    {
        /// <summary>
        /// Scene key under which Register stores BuildRoad.
        /// </summary>
        public const string Road = "Roadworks_Game";
        /// <summary>
        /// Prefix of every asset path registered here; callers append a folder, a name and
        /// ".prefab", giving for example
        /// "Roadworks/Addressable_Resources/Prefabs/LD/Road/Road1.prefab".
        /// </summary>
        public const string BlocksPath = "Roadworks/Addressable_Resources/Prefabs/";
        /// <summary>
        /// BlockWidth sizes each block's ground collider, so the ground spans -20 to 20 around the
        /// block origin. GroundY is the ground's local height, and since the collider is 1 high its
        /// top is at -4.5. TruckY below is -5 + 1.8 = -3.2.
        /// </summary>
        public const float BlockWidth = 40f, GroundY = -5f;

        /// <summary>Height of a truck's root standing on the road (wheels touching the ground).</summary>
        public const float TruckY = GroundY + 1.8f;

        /// <summary>
        /// Indexed by the carID of the generated maps (0 to 3), and used to build map names such as
        /// "Grue 3".
        /// </summary>
        static readonly string[] Cars = { "Foreuse", "Bulldozer", "Pelleteuse", "Grue" };
        /// <summary>
        /// Each name yields an NPC prefab path, a PNJ_Roadworks entry and its sound keys; the index
        /// also decides which NPC has a cache.
        /// </summary>
        static readonly string[] PNJs = { "Lisa", "Tom" };

        /// <summary>
        /// Must run before these scenes or prefabs are requested, because every block, background
        /// and NPC name that BuildRoad and MapGenerator2's tables refer to is registered here.
        /// </summary>
        public static void Register()
        {
            // Scene keys come from Scenes, while the houses load Scenes.ScenesNames values; the
            // Fireworks key is the one built as the destroyer minigame.
            Engine.RegisterScene(Road, BuildRoad);
            Engine.RegisterScene(Scenes.Pizza, BuildPizza);
            Engine.RegisterScene(Scenes.Fireworks, BuildDestroyer);
            Engine.RegisterScene(Scenes.Carwash, BuildCarwash);

            // Start, Road1 to Road4 and End get a null builder except End, so they hold only
            // ground; their names match startBlocksPath, roadBlocksPath and endBlocksPath in
            // BuildRoad.
            Block("LD/Road/", "Start", null);
            for (int i = 1; i <= 4; i++)
                Block("LD/Road/", "Road" + i, null);
            Block("LD/Road/", "End", EndBlock);
            // Zone and Props are the names in each map's eventBlocksPath, under the same
            // "LD/Events/" folder the maps give as addressableSpecificPath.
            Block("LD/Events/", "Zone", ZoneBlock);
            Block("LD/Events/", "Props", PropsBlock);
            // The bool is House's locked flag: Pizza alone is open, matching the false that Pizza
            // gets in genericMinigamePossibilities.
            Block("LD/Minigames/", "Pizza", b => House(b, Scenes.ScenesNames.Pizza, false));
            Block("LD/Minigames/", "Lavomatic", b => House(b, Scenes.ScenesNames.Carwash, true));
            Block("LD/Minigames/", "Destroyer", b => House(b, Scenes.ScenesNames.Fireworks, true));
            Block("LD/Minigames/", "Paintshop", b => House(b, Scenes.ScenesNames.Paintshop, true));
            // The order sets which house each city block opens: City1 opens Pizza unlocked, while
            // City2 (Carwash), City3 (Fireworks) and City4 (Paintshop) are locked.
            Scenes.ScenesNames[] houses = { Scenes.ScenesNames.Pizza, Scenes.ScenesNames.Carwash, Scenes.ScenesNames.Fireworks, Scenes.ScenesNames.Paintshop };
            for (int i = 0; i < houses.Length; i++)
            {
                // The value is copied into a loop-body local so each lambda captures its own
                // house. Capturing i instead would read 4 if the builder ran after the loop, and
                // index past the array.
                Scenes.ScenesNames house = houses[i];
                Block("LD/City/", "City" + (i + 1), b => House(b, house, house != Scenes.ScenesNames.Pizza));
            }

            // Substring(3) drops the "BG/" prefix for the prefab name, so "BG/CityFar" becomes
            // "CityFar". Each prefab gets a 30 by 10 pixel sprite at 1 pixel per unit, which is 30
            // by 10 world units.
            foreach (string name in new[] { "BG/Far", "BG/CityFar", "BG/Near", "BG/Cloud" })
                Assets.Register(BlocksPath + name + ".prefab", Engine.Prefab(name.Substring(3),
                    go => go.AddComponent<SpriteRenderer>().sprite = Art(name, 30, 10, 1f)));
            for (int i = 0; i < PNJs.Length; i++)
            {
                // Registers "…/PNJ/Lisa.prefab" and "…/PNJ/Tom.prefab", both built by PNJ.
                Assets.Register(BlocksPath + "PNJ/" + PNJs[i] + ".prefab", Engine.Prefab(PNJs[i], PNJ));
            }
        }

        /// <summary>
        /// Creation order matters here. FollowCameraCR must exist before the tool button binds to
        /// it. The far and near layers must exist before MapGenerator2 receives them.
        /// </summary>
        static void BuildRoad()
        {
            // The camera object is kept, unlike in Camera(), because its transform parents the
            // liquid camera objects.
            GameObject camera = SceneCamera(10f).gameObject;
            // Each tuple pairs a component field name with its value. The LiquidCam child is
            // created inside this call, so this call must come before the Find calls below.
            Add<FollowCameraCR>(camera, ("CameraRaycastGroundLayer", (LayerMask)Layers.GroundForWheelsMask), ("followTime", 0.3f),
                ("fixedScreenOffset", new Vector3(0.5f, 0.3f, 0f)), ("zoomTime", 1f), ("zoomAmplitude", 3.5f),
                ("liquidCam", Object("LiquidCam", camera.transform)));
            // Find returns null if no LiquidCam child exists, so this line and the next depend on
            // the Add call above.
            Object("LiquidMesh", camera.transform.Find("LiquidCam")).AddComponent<MeshRenderer>();
            // Deactivated only after its mesh child is added, so the liquid camera starts switched
            // off.
            camera.transform.Find("LiquidCam").gameObject.SetActive(false);
            Object("CamMinPos").transform.position = new Vector3(-8f, 0f, 0f);
            // The bitwise OR merges both masks, so touches reach interactable objects as well as
            // car bodies.
            Add<TouchManagerCR>(Object("TouchManagerCR"), ("interactableObjectsLayer", (LayerMask)(Layers.InteractableObjectMask | Layers.CarBodyMask)));

            // One entry per NPC, in the same order as PNJs.
            var pnjs = new PNJ_Roadworks[PNJs.Length];
            for (int i = 0; i < PNJs.Length; i++)
            {
                // Scene data: the class has no parameterless constructor.
                var pnj = (PNJ_Roadworks)RuntimeHelpers.GetUninitializedObject(typeof(PNJ_Roadworks));
                // No constructor or field initialiser ran, so every field not assigned below keeps
                // its type's default (null, 0 or false).
                pnj.carName = PNJs[i];
                pnj.carSize = 1.3f;
                // True only for index 1, so Tom has a cache and Lisa does not.
                pnj.hasCache = i == 1;
                // Keys follow "SFX/PNJ/<name>_<moment>", for example "SFX/PNJ/Lisa_enter".
                pnj.onEnterScreenSound = "SFX/PNJ/" + PNJs[i] + "_enter";
                pnj.onEventActionSound = "SFX/PNJ/" + PNJs[i] + "_action";
                pnj.onFinishEventSound = "SFX/PNJ/" + PNJs[i] + "_finish";
                pnj.onEndingEnterSound = "SFX/PNJ/" + PNJs[i] + "_ending_enter";
                pnj.onEndingFinishSound = "SFX/PNJ/" + PNJs[i] + "_ending_finish";
                pnjs[i] = pnj;
            }
            Add<PNJManagerRoadworks>(Object("PNJManager"), ("pnjs", pnjs),
                ("onEndingJumpSound", "SFX/PNJ/ending_jump"), ("onEndingTouchGroundSound", "SFX/PNJ/ending_ground"));

            // Kept so MapGenerator2 can receive it as farBackgroundGenerator; "BG/Far" is the path
            // of a background prefab registered in Register.
            var far = Add<ParalaxLayer>(Object("FarBackground"), ("parallaxObjectsPath", new[] { "BG/Far" }), ("numberOfSpawns", 4),
                ("parallaxMovement", new Vector2(0.5f, 0f)));
            far.transform.position = new Vector3(-20f, 2f, 20f);
            // Unlike far, the near layer sets loop, a 60-unit reposition distance and
            // timeToUpdatePositions 1. It is also handed to MapGenerator2.
            var near = Add<ParalaxLayer>(Object("NearBackground"), ("parallaxObjectsPath", new[] { "BG/Near" }), ("numberOfSpawns", 6),
                ("parallaxMovement", new Vector2(0.2f, 0f)), ("loop", true), ("repositionIfDistanceFromCarIsBigerThan", 60f), ("timeToUpdatePositions", 1f));
            near.transform.position = new Vector3(-20f, -2f, 10f);
            // Clouds sit deepest at z 30 (far is at 20, near at 10) and, unlike the other two
            // layers, are not passed to the map generator.
            Add<ParalaxLayer>(Object("Clouds"), ("parallaxObjectsPath", new[] { "BG/Cloud" }), ("numberOfSpawns", 5), ("isCloud", true),
                ("moveWhenCarIsStopped", true), ("parallaxMovement", new Vector2(0.8f, 0f))).transform.position = new Vector3(-20f, 5f, 30f);

            GameObject mapObject = Object("MapGenerator");
            var maps = new List<MapType>();
            // Four cars times four maps gives 16 entries, with carID and mapID each running 0 to
            // 3. All share the same five-block sequence and the same event block names.
            for (int car = 0; car < 4; car++)
                for (int map = 0; map < 4; map++)
                    maps.Add(new MapType
                    {
                        name = Cars[car] + " " + map, carID = car, mapID = map, addressableSpecificPath = "LD/Events/",
                        mapBlocks = new[] { MapType.MapBlock.Road, MapType.MapBlock.Event, MapType.MapBlock.Minigame, MapType.MapBlock.Event, MapType.MapBlock.Paintshop },
                        eventBlocksPath = new List<string> { "Zone", "Props" }, minigamePositions = new int[0], eventBlocksPositions = new int[0],
                    });
            // Its carID and mapID of -1 lie outside the 0 to 3 range of the car maps. Its event
            // blocks are City1 to City4, registered under "LD/City/".
            var city = new MapType
            {
                name = "City", carID = -1, mapID = -1, addressableSpecificPath = "LD/City/", mapBlocks = new MapType.MapBlock[0],
                eventBlocksPath = new List<string> { "City1", "City2", "City3", "City4" }, minigamePositions = new int[0], eventBlocksPositions = new int[0],
            };
            // Every block name given here is one registered by Block in Register. The three
            // minigame entries reuse the "LD/Minigames/" names with the same locked flags House
            // receives. The start point is set at TruckY, the root height at which PNJ's wheels
            // meet the ground.
            Add<MapGenerator2>(mapObject,
                ("carStartPosition", At("CarStartPosition", mapObject.transform, new Vector3(-12f, TruckY, 0f))),
                ("startBlocksPath", new[] { "Start" }), ("roadBlocksPath", new List<string> { "Road1", "Road2", "Road3", "Road4" }),
                ("endBlocksPath", new[] { "End" }), ("genericEventsPositions", new int[0]),
                ("genericMinigamePossibilities", new[] { new MinigamePossibilities(2, "Lavomatic", true), new MinigamePossibilities(2, "Pizza", false), new MinigamePossibilities(2, "Destroyer", true) }),
                ("maps", maps.ToArray()), ("cityWithGamesMap", city),
                ("farBackgroundGenerator", far), ("nearBacgkroundGenerator", near),
                ("specialCityBackgroundsFront", new[] { "BG/CityFar" }), ("nearCityColor", new Color(0.6f, 0.7f, 1f)));

            // Holds the help arrow, the tool button and the two garage buttons.
            Canvas canvas = Canvas("RoadCanvas");
            GameObject arrow = Object("HelpArrow", canvas.transform);
            arrow.AddComponent<RectTransform>();
            arrow.AddComponent<Image>();
            arrow.AddComponent<HelpMovementCanvas>();
            Button tool = Button("ToolButton", canvas.transform);
            // Binds the ToolMode method of the FollowCameraCR added above; GetComponent would
            // return null if that Add had not run first.
            tool.onClick.AddListener(camera.GetComponent<FollowCameraCR>().ToolMode);
            // false yields "GarageButton" and true yields "CityGarageButton", each with
            // isCityButton set to match.
            foreach (bool isCity in new[] { false, true })
                Button(isCity ? "CityGarageButton" : "GarageButton", canvas.transform).gameObject.AddComponent<GarageUIButton>().isCityButton = isCity;
        }

        /// <summary>
        /// A road block: its ground (the block's width, on the wheels' layer) and what the builder adds.
        /// </summary>
        static void Block(string path, string name, System.Action<Transform> build)
        {
            // The ground child is made before the block's builder runs, so builders can rely on
            // it. It sits at the block's local GroundY with a 40 by 1 collider, so its top is at
            // -4.5.
            Assets.Register(BlocksPath + path + name + ".prefab", Engine.Prefab(name, go =>
            {
                GameObject ground = Object("Ground", go.transform);
                ground.layer = Layers.GroundForWheels;
                ground.transform.localPosition = new Vector3(0f, GroundY, 0f);
                ground.AddComponent<ZippyTerrain2D>();
                ground.AddComponent<BoxCollider2D>().size = new Vector2(BlockWidth, 1f);
                // Null for Start and the road blocks, which then hold only their ground.
                build?.Invoke(go.transform);
            }));
        }

        /// <summary>
        /// The end: an NPC truck generated when the player's truck comes in, the finish line and
        /// the places of the ending.
        /// </summary>
        static void EndBlock(Transform block)
        {
            // Ending sits 10 units left of the block centre, and its 2 by 20 trigger spans every
            // height the truck can be at.
            GameObject end = Object("Ending", block);
            end.transform.localPosition = new Vector3(-10f, 0f, 0f);
            Box(end, 2f, 20f).isTrigger = true;
            GameObject generator = Object("PNJGenerator", end.transform);
            // Placed at x -8 inside Ending, which is -18 from the block centre, at truck root
            // height.
            generator.transform.localPosition = new Vector3(-8f, TruckY, 0f);
            Box(generator, 2f, 10f);
            generator.AddComponent<GeneratePNJ>();
            // All targets are children of Ending. The NPC spot is at TruckY + 2.5 = -0.7, the jump
            // spot at TruckY + 5 = 1.8, the final car spot at TruckY, and the screen point at (8,
            // 0).
            Add<EndGameAnimationController>(end,
                ("pnjPos", At("PNJPos", end.transform, new Vector3(10f, TruckY + 2.5f, 0f))),
                ("carJumpPos", At("CarJumpPos", end.transform, new Vector3(10f, TruckY + 5f, 0f))),
                ("screenPosTransform", At("ScreenPos", end.transform, new Vector3(8f, 0f, 0f))),
                ("carFinalPos", At("CarFinalPos", end.transform, new Vector3(8f, TruckY, 0f))),
                ("particlesParent", Object("Particles", end.transform)), ("screenZoom", 12f), ("waitingTime", 1f));
        }

        /// <summary>
        /// The road event: a zone that slows the truck and frames the camera, the event area the
        /// tool works in, and the NPC truck that comes along behind.
        /// </summary>
        static void ZoneBlock(Transform block)
        {
            GameObject zone = Object("EventZone", block);
            zone.transform.localPosition = new Vector3(0f, 0f, 0f);
            Box(zone, 10f, 20f);
            // The reference is kept for PNJFollowPlayer's triggersToKill below.
            var trigger = Add<CarlTriggerBehaviour>(zone, ("triggerFirebaseEvent", true), ("eventName", "road_bridge"),
                ("changeCamValues", true), ("ortographicSize", 12f), ("changeCarValues", true), ("slowCar", true), ("slowedSpeed", 0.5f),
                ("accelerationTime", 2f), ("playSound", true), ("soundName", "SFX/Road/bridge"), ("hideGoForwardArrow", true), ("zoneWithPNJ", true));

            GameObject area = Object("EventArea", block);
            area.transform.localPosition = new Vector3(0f, 0f, 0f);
            // A 6-wide trigger centred inside the zone's 10-wide box, so the tool area lies within
            // the slowed stretch.
            Box(area, 6f, 20f).isTrigger = true;
            Add<RoadworksEvent>(area, ("screenZoom", 9f), ("screenPosTransform", At("EventView", area.transform, new Vector3(0f, -1f, 0f))));

            GameObject generator = Object("PNJGenerator", block);
            // Sixteen units behind the block centre at truck height, so the NPC appears behind the
            // event zone.
            generator.transform.localPosition = new Vector3(-16f, TruckY, 0f);
            Box(generator, 2f, 10f);
            Add<GeneratePNJ>(generator, ("withCache", true), ("diggingCar", true), ("setDynamicMeshSounds", true), ("eatGroundSounds", new[] { "SFX/PNJ/eat_ground" }),
                ("PNJWithRemorqueTransform", At("RemorquePos", generator.transform, new Vector3(-2f, TruckY, 0f))));
            GameObject follow = Object("PNJFollow", block);
            follow.transform.localPosition = new Vector3(0f, 0f, 0f);
            Box(follow, 20f, 20f);
            // Needs the GeneratePNJ added just above. Its 20-wide box runs from -10 to 10 around
            // the block centre.
            Add<PNJFollowPlayer>(follow, ("generator", generator.GetComponent<GeneratePNJ>()), ("followDist", 8f),
                ("triggersToKill", new[] { trigger }));
        }

        /// <summary>
        /// Props on the road: one to tap, a spring, an animated building, a spawner that fades while
        /// covered, balloons, concrete, a cone the truck knocks and mud.
        /// </summary>
        static void PropsBlock(Transform block)
        {
            // Prop x positions run from -16 to 19, inside the block ground's -20 to 20.
            GameObject tap = Object("TapProp", block);
            tap.layer = Layers.InteractableObject;
            tap.transform.localPosition = new Vector3(-16f, GroundY + 3f, 0f);
            Box(tap, 2f, 2f);
            Object("moveTransform", tap.transform).transform.localPosition = new Vector3(0f, 3f, 0f);
            // The Spine child and its SkeletonAnimation are created inline; moveTransform, 3 units
            // above the prop, is made first as its own child.
            Add<Animationtouch>(tap, ("skeleton", Object("Spine", tap.transform).AddComponent<SkeletonAnimation>()), ("idleAnimationName", "idle"),
                ("touchAnimationName", "touch"), ("idleAnimFrequencyMin", 3f), ("idleAnimFrequencyMax", 4f),
                ("idleAnimationSound", "SFX/Props/idle"), ("touchAnimationSound", "SFX/Props/touch"), ("moveAtTouch", true));

            GameObject spring = Object("Spring", block);
            spring.transform.localPosition = new Vector3(-8f, GroundY + 1f, 0f);
            // A trigger box of 2 by 2 whose bottom meets the ground top at GroundY.
            Box(spring, 2f, 2f).isTrigger = true;
            Object("Spine", spring.transform).AddComponent<SkeletonAnimation>();
            Add<MakeCarJump>(spring, ("animationSounds", new[] { "SFX/Props/spring" }));

            GameObject building = Object("Building", block);
            building.transform.localPosition = new Vector3(0f, GroundY + 3f, 0f);
            // The building gets a solid 3 by 6 box, while its Spine child gets a same-sized
            // trigger box.
            Box(building, 3f, 6f);
            var buildingSpine = Object("Spine", building.transform);
            Box(buildingSpine, 3f, 6f).isTrigger = true;
            Add<TriggerSpineAnimationCR>(building, ("spineAnimation", buildingSpine.AddComponent<SkeletonAnimation>()),
                ("animationName", "open"), ("idleAnimationName", "idle"));

            GameObject balloons = Object("Balloons", block);
            balloons.transform.localPosition = new Vector3(6f, GroundY + 3f, 0f);
            Box(balloons, 2f, 6f).isTrigger = true;
            // Three empty balloon sprites parented to the trigger.
            for (int i = 0; i < 3; i++)
                Object("Balloon" + i, balloons.transform).AddComponent<SpriteRenderer>();
            Add<BalloonsTrigger>(balloons, ("timeToMove", 0.3f), ("tweenSpeed", 2f), ("targetXSumMinMaxPos", new Vector2(2f, 6f)), ("targetYMinMaxPos", new Vector2(15f, 20f)));

            GameObject spawner = Object("Spawner", block);
            spawner.transform.localPosition = new Vector3(2f, GroundY + 1.5f, 0f);
            // A 2 by 2 pixel sprite at 1 pixel per unit, so it covers 2 by 2 units.
            spawner.AddComponent<SpriteRenderer>().sprite = Art("Spawner", 2, 2, 1f);
            spawner.AddComponent<InteractableObjectSpawner>();
            Add<MakeNotInteractableIfTouchingSomething>(spawner, ("layers", (LayerMask)Layers.CarBodyMask));

            GameObject beton = Object("beton", block);
            beton.transform.localPosition = new Vector3(12f, GroundY + 1f, 0f);
            // Only a trigger box is added here, with no behaviour component.
            Box(beton, 3f, 2f).isTrigger = true;

            GameObject cone = Object("Cone", block);
            cone.transform.localPosition = new Vector3(16f, GroundY + 1.5f, 0f);
            Box(cone, 1f, 2f);
            // A dynamic body with gravity off, so the cone stays put until something pushes it.
            cone.AddComponent<Rigidbody2D>().gravityScale = 0f;
            Add<PlaySoundOnContactWithCar>(cone, ("soundNames", new[] { "SFX/Props/cone" }));

            GameObject mud = Object("Mud", block);
            // The 2-wide mud spans x 18 to 20 and ends at the block's right edge.
            mud.transform.localPosition = new Vector3(19f, GroundY + 0.5f, 0f);
            Box(mud, 2f, 1f).isTrigger = true;
            mud.AddComponent<MudKill>();
        }

        /// <summary>
        /// A minigame house on its block: touching it enters the minigame; a locked one asks for
        /// the full version until subscribed.
        /// </summary>
        static void House(Transform block, Scenes.ScenesNames scene, bool locked)
        {
            // The name uses the enum value's text, for example "PizzaHouse".
            GameObject house = Object(scene + "House", block);
            house.layer = Layers.InteractableObject;
            // The centre is 3 above GroundY, so the 4 by 4 box spans y -4 to 0, just above the
            // ground top at -4.5.
            house.transform.localPosition = new Vector3(0f, GroundY + 3f, 0f);
            Box(house, 4f, 4f);
            var entrance = house.AddComponent<LoadSceneOnClickCR>();
            entrance.sceneName = scene;
            // An unlocked house stops here with only its scene loader.
            if (!locked)
                return;
            GameObject spine = Object("Spine", house.transform);
            spine.AddComponent<MeshRenderer>();
            // A grey lockedColor; the lock sprite and the trigger circle are new children created
            // inline.
            Add<LockMinigameHouse>(house, ("spineTransform", spine.transform), ("lockedColor", new Color32(90, 90, 90, 255)),
                ("lockSprite", Object("Lock", house.transform).AddComponent<SpriteRenderer>()),
                ("triggerAnimation", Object("Trigger", house.transform).AddComponent<CircleCollider2D>()));
        }

        /// <summary>
        /// An NPC truck (layer 18): body and wheels on motor joints (no gravity: the stand-in has no
        /// ground contact), its cache, the digging parts, its sounds on screen.
        /// </summary>
        static void PNJ(GameObject go)
        {
            go.layer = Layers.PNJ;
            var body = go.AddComponent<Rigidbody2D>();
            // Gravity is off and the body is kinematic, so neither gravity nor collisions move it;
            // only script-driven movement does.
            body.gravityScale = 0f;
            body.isKinematic = true;
            var joints = new WheelJoint2D[2];
            var wheels = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject wheel = Object("Wheel" + i, go.transform);
                wheel.layer = Layers.PNJ;
                // Wheels sit at x -1 and 1, 0.8 below the root. With the root at TruckY (-3.2),
                // wheel centres are at -4.0. A default 0.5-radius circle then reaches -4.5, the
                // top of the block ground.
                wheel.transform.localPosition = new Vector3(i == 0 ? -1f : 1f, -0.8f, 0f);
                wheel.AddComponent<Rigidbody2D>().isKinematic = true;
                wheel.AddComponent<CircleCollider2D>();
                // Both joints live on the root, each connected to one wheel's body.
                joints[i] = go.AddComponent<WheelJoint2D>();
                joints[i].connectedBody = wheel.GetComponent<Rigidbody2D>();
                wheels[i] = wheel.transform;
            }
            GameObject bodyPart = Object("Body", go.transform);
            bodyPart.layer = Layers.PNJ;
            Box(bodyPart, 3f, 1.5f);
            bodyPart.AddComponent<PNJSoundController>();
            bodyPart.AddComponent<CarBodyCollision>();
            // Both cache sprites start disabled.
            Object("Cache", bodyPart.transform).AddComponent<SpriteRenderer>().enabled = false;
            Object("Cache terre", bodyPart.transform).AddComponent<SpriteRenderer>().enabled = false;
            Object("Ground", bodyPart.transform).AddComponent<DynamicGroundMesh>();
            // Empty named children with no components.
            foreach (string part in new[] { "Pince", "Rope", "Poulie" })
                Object(part, go.transform);
            GameObject spine = Object("Spine", go.transform);
            spine.AddComponent<SkeletonAnimation>();
            // carID -2 lies outside the 0 to 3 map car ids. wheelsMotors holds two default
            // JointMotor2D values with speed and torque of 0.
            Add<WheelJointCarMovement>(go, ("carID", -2), ("carRigidbody2D", body), ("wheels", wheels), ("wheelJoints", joints),
                ("wheelsMotors", new JointMotor2D[2]), ("spineTransform", spine.transform), ("brakeSounds", new[] { "SFX/Car/brake" }));
        }

        static void BuildPizza()
        {
            Camera();
            GameObject root = Object("Pizza");
            Add<PizzaController>(root, ("pizzaBiteSounds", new[] { "SFX/Pizza/bite1", "SFX/Pizza/bite2" }));
            GameObject pizza = Object("PizzaBites", root.transform);
            // Four bite transforms, all handed to PizzaBitesMasker.
            var bites = new Transform[4];
            for (int i = 0; i < bites.Length; i++)
                bites[i] = Object("Bite" + i, pizza.transform).transform;
            Add<PizzaBitesMasker>(pizza, ("biteMarks", bites));
            BackToRoad();
        }

        static void BuildDestroyer()
        {
            Camera();
            GameObject root = Object("Destroyer");
            // This minigame uses 3D physics (BoxCollider, Rigidbody), unlike the road's 2D
            // components.
            Add<DestroyerSceneController>(root, ("platformTouchedGroundSounds", new[] { "SFX/Destroyer/platform_ground" }));
            GameObject ground = Object("ground collider", root.transform);
            ground.layer = Layers.GroundForWheels;
            ground.transform.position = new Vector3(0f, -5f, 0f);
            // Centred at y -5 with height 1, so the top of this ground is at -4.5.
            ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 10f);
            for (int i = 0; i < 2; i++)
            {
                GameObject platform = Object("Platform" + i, root.transform);
                // Platform0 sits at (-5, 5) and Platform1 at (5, -2). Each has a default
                // Rigidbody, so gravity acts on both.
                platform.transform.position = new Vector3(-5f + 10f * i, i == 0 ? 5f : -2f, 0f);
                platform.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
                platform.AddComponent<Rigidbody>();
                platform.AddComponent<PlatformSound>();
            }
            BackToRoad();
        }

        static void BuildCarwash()
        {
            Camera();
            // This is the only minigame here that creates its own TouchManagerCR.
            Object("TouchManagerCR").AddComponent<TouchManagerCR>();
            GameObject root = Object("Lavomatic");
            var roll = Object("RollCleaner", root.transform).AddComponent<RollCleaner>();
            for (int i = 0; i < 3; i++)
                Object("Bubble" + i, roll.transform).AddComponent<ShowerBubbleSpawned>().transform.position = new Vector3(-2f + 2f * i, -2f, 0f);
            GameObject zone = Object("ShowerZone", root.transform);
            zone.transform.position = new Vector3(0f, -2f, 0f);
            // A 30 by 8 trigger centred at y -2, spanning -15 to 15 and -6 to 2.
            Box(zone, 30f, 8f).isTrigger = true;
            Add<LavamaticSceneController>(root, ("showerSound", "SFX/Carwash/shower"), ("rollCleaner", roll), ("showerZone", zone.GetComponent<Collider2D>()));

            GameObject shower = Object("Shower", root.transform);
            shower.layer = Layers.InteractableObject;
            Box(shower, 30f, 12f);
            Transform basePoint = At("ShowerBase", shower.transform, new Vector3(0f, 4f, 0f));
            // Base and head are kinematic, so ShowerController can move them without physics
            // pushing them.
            basePoint.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            Transform head = At("ShowerHead", shower.transform, new Vector3(0f, 1f, 0f));
            head.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            var headSprite = Object("HeadSprite", head).AddComponent<SpriteRenderer>();
            // A 10 by 10 pixel sprite at 100 pixels per unit gives 0.1 units. SpawnedDrop is added
            // after Engine.Prefab returns and before GetComponent reads it on the next line.
            GameObject drop = Engine.Prefab("Drop", go => go.AddComponent<SpriteRenderer>().sprite = Art("Drop", 10, 10, 100f));
            drop.AddComponent<SpawnedDrop>();
            var rain = Add<RainMaker>(Object("Rain", head), ("dropPrefab", drop.GetComponent<SpawnedDrop>()));
            Add<ShowerController>(shower, ("startPoint", basePoint), ("showerMover", head), ("headSprite", headSprite),
                ("minXBasePos", At("MinX", shower.transform, new Vector3(-8f, 4f, 0f))), ("maxXBasePos", At("MaxX", shower.transform, new Vector3(8f, 4f, 0f))),
                ("lastChain", At("LastChain", head, Vector3.zero)), ("rainMaker", rain), ("showerMoveSpeed", 6f), ("autoCleanMaxParticles", 3));
            BackToRoad();
        }

        static void Camera()
        {
            // SceneCamera is called with the same 10f the road passes, but the camera it returns
            // is discarded.
            SceneCamera(10f);
        }

        /// <summary>The minigame's back button: back to the road where the truck left it.</summary>
        static void BackToRoad()
        {
            // Each minigame gets its own canvas and button, which load ScenesNames.Road with
            // endMinigame set.
            Add<LoadSceneOnClickCanvasCR>(Button("BackButton", Canvas("MinigameCanvas").transform).gameObject,
                ("sceneName", Scenes.ScenesNames.Road), ("endMinigame", true), ("firebaseScreenToLoadName", "road"));
        }

        /// <summary>
        /// Returns the collider so callers can set isTrigger in the same expression.
        /// </summary>
        static BoxCollider2D Box(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        static Transform At(string name, Transform parent, Vector3 localPosition)
        {
            // Creates the named child, then sets its position relative to that parent.
            Transform t = Object(name, parent).transform;
            t.localPosition = localPosition;
            return t;
        }

        static Sprite Art(string name, int width, int height, float pixelsPerUnit)
        {
            // The sprite covers the whole new texture with a centred pivot. Its world size is
            // pixels divided by pixelsPerUnit, for example 30 / 1 = 30 units.
            Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
            sprite.name = name;
            return sprite;
        }
    }
}
