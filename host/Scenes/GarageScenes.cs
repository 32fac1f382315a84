/*
 * Builds the two Roadworks menu scenes from code and registers the truck prefabs, all through the
 * shared Build helpers. Register hands BuildGarage and BuildPaintshop to Engine under their scene
 * names, and files one prefab per truck under an asset key that starts with DrivablesPath.
 * BuildGarage creates the play-state object and a backdrop with a driving truck. It then fills a
 * single SecondMenuCarSelector with the signposts, televisions, platform objects and canvas
 * buttons made by Panel, Television and Lightning. BuildPaintshop wires four paint buckets, the
 * change-vehicle sign and two canvas buttons to a PaintshopControllerCR, and Truck is the vehicle
 * rig shared by the prefabs and the garage backdrop.
 */
using CR;
using CR.Constants;
using CR.Managers;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Roadworks menus: the garage "JALRITO_Roadworks_SecondMenu" (vehicle signposts, map televisions,
    /// Carl on his platform, the driving backdrop; it holds the Roadworks play state, kept across
    /// loads), the paintshop "Roadworks_Paintshop" (paint buckets, change-vehicle sign) and the trucks
    /// both spawn.
    /// </summary>
    public static class GarageScenes
    {
        /// <summary>
        /// These names are the keys passed to Engine.RegisterScene in Register; the garage name
        /// also matches the Roadworks row of the hub's game table.
        /// </summary>
        public const string Garage = "JALRITO_Roadworks_SecondMenu";
        public const string Paintshop = "Roadworks_Paintshop";
        /// <summary>
        /// Prefix of each truck's asset key: Register appends the truck name and ".prefab", giving
        /// for example DrivablesPath + "Bulldozer.prefab".
        /// </summary>
        public const string DrivablesPath = "Roadworks/Addressable_Resources/Prefabs/Drivables/";

        /// <summary>
        /// The order fixes each vehicle's carID in the garage: Panel gets index i as carID, and
        /// Television builds its per-car event names and map sprites in the same order, so index 3,
        /// "Grue", is carID 3 in both.
        /// </summary>
        static readonly string[] Vehicles = { "Foreuse", "Bulldozer", "Pelleteuse", "Grue" };

        /// <summary>
        /// Hands the two scene builders to Engine and registers five truck prefabs: four with
        /// carIDs 0 to 3 and Carl_Minigames with carID -1.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene(Garage, BuildGarage);
            Engine.RegisterScene(Paintshop, BuildPaintshop);

            // These asset names are spelled independently of Vehicles; the position in this array,
            // not the name, sets the carID, so "Pelleteuse" is built with carID 2.
            string[] trucks = { "Forreuse", "Bulldozer", "Pelleteuse", "Grue" };
            for (int i = 0; i < trucks.Length; i++)
            {
                // The lambda needs its own copy: C# shares one i across every iteration of a for
                // loop, so a builder run after the loop would otherwise see i == 4 for each truck.
                int carID = i;
                Assets.Register(DrivablesPath + trucks[i] + ".prefab", Engine.Prefab(trucks[i], go => Truck(go, carID)));
            }
            // The minigame vehicle gets carID -1, the same as the backdrop truck in BuildGarage,
            // outside the 0 to 3 range that the signposts use.
            Assets.Register(DrivablesPath + "Carl_Minigames.prefab", Engine.Prefab("Carl_Minigames", go => Truck(go, -1)));
        }

        /// <summary>
        /// Steps run in dependency order: the selector's slots and Carl object must exist before
        /// Panel, which places each panel at selector.panelsPositions and parents its car object
        /// under selector.carl; the selector must also exist before the canvas buttons subscribe to
        /// its methods.
        /// </summary>
        static void BuildGarage()
        {
            Camera();
            // The Roadworks play state: the choices made here reach the road and the minigames.
            GameObject data = Object("DataRoadworks");
            data.AddComponent<DataRoadworks>();
            data.AddComponent<DontDestroyOnLoad>();
            // Touch input for this scene; BuildPaintshop adds its own TouchManagerCR in the same
            // way.
            Object("TouchManagerCR").AddComponent<TouchManagerCR>();

            // Driving backdrop below the signposts.
            GameObject block = Engine.Prefab("MenuBlock", go => Ground(go.transform, 50f));
            // The generator gets the block, mapSize 4 and destroyInputMovement true, and its
            // object is moved to (-20, -9), left of and below the signpost row at y -1.
            Add<MenuMapGenerator>(Object("MenuMap"), ("blockToSpawn", block), ("mapSize", 4), ("destroyInputMovement", true))
                .transform.position = new Vector3(-20f, -9f, 0f);
            // A standalone truck rather than a prefab instance: Truck is called directly on a
            // plain object with carID -1 and placed at (-15, -8), one unit above the map object at
            // y -9.
            GameObject menuTruck = Object("MenuCarl");
            Truck(menuTruck, -1);
            menuTruck.transform.position = new Vector3(-15f, -8f, 0f);

            GameObject root = Object("SecondMenu");
            // The selector runs the garage; the fields set below and the canvas listeners all
            // point at this one instance.
            var selector = Add<SecondMenuCarSelector>(root,
                ("onPanelsMovingSound", new[] { "SFX/Garage/panels_moving" }),
                ("particlesWhenPanelSelected", Engine.Prefab("PanelParticles", go => go.AddComponent<ParticleSystem>())));
            // Behind everything: taps anywhere reach the garage (the skip taps land here).
            Box(Object("Background", root.transform), 40f, 20f)
                .transform.position = new Vector3(0f, 0f, 10f);

            // Signposts: the free vehicle (the crane) stands in slot 0.
            selector.panelsPositions = new Transform[4];
            selector.postPositions = new Transform[4];
            // Slot i is at x = -6 + 4i, giving -6, -2, 2 and 6; panels stand at y -1 and posts two
            // units lower at y -3, and slot 0 is the leftmost.
            for (int i = 0; i < 4; i++)
            {
                selector.panelsPositions[i] = At("PanelSlot" + i, root.transform, new Vector3(-6f + 4f * i, -1f, 0f));
                selector.postPositions[i] = At("PostSlot" + i, root.transform, new Vector3(-6f + 4f * i, -3f, 0f));
            }

            // The platform is at y -4 with its non-interactable base half a unit lower at -4.5;
            // the Carl object stands one unit above the platform at y -3.
            GameObject platform = Object("Platform", root.transform);
            platform.transform.position = new Vector3(0f, -4f, 0f);
            selector.platformParent = platform;
            selector.platformNotInteractable = At("PlatformBase", root.transform, new Vector3(0f, -4.5f, 0f));
            selector.carl = Object("Carl", root.transform);
            selector.carl.transform.position = new Vector3(0f, -3f, 0f);
            // DefaultVehicle and ColorMasker are children of the Carl object, as are the
            // per-vehicle car objects that Panel creates, so moving Carl moves them all.
            selector.defaultVehicle = Object("DefaultVehicle", selector.carl.transform);
            selector.carlColorMasker = Object("ColorMasker", selector.carl.transform).transform;
            selector.centerPosition = At("CenterPosition", root.transform, new Vector3(0f, 1f, 0f));
            selector.carlTransformationParticles = Engine.Prefab("CarlParticles", go => go.AddComponent<ParticleSystem>());
            selector.lightningFollowCurve = Lightning(root.transform);

            // Slot for each vehicle in Vehicles order: Foreuse 1, Bulldozer 2, Pelleteuse 3, Grue
            // 0. Bulldozer (i = 1) gets slot 2, so its panel is at (2, -1) and its post at (2,
            // -3).
            int[] slots = { 1, 2, 3, 0 };
            PanelSelector[] panels = new PanelSelector[4];
            for (int i = 0; i < 4; i++)
                panels[i] = Panel(root.transform, selector, Vehicles[i], i, selector.panelsPositions[slots[i]].position, selector.postPositions[slots[i]].position);
            // The named fields take panels by Vehicles index, so these four lines must follow any
            // reordering of Vehicles.
            selector.p_foreuse = panels[0];
            selector.p_bulldozer = panels[1];
            selector.p_pelleteuse = panels[2];
            selector.p_grue = panels[3];

            // mapID runs 0, 1, 2 from left to right, at xPercent 20, 50 and 80; Television also
            // builds its event names and sprite names from mapID.
            selector.televisionLeft = Television(root.transform, "TV Left", 0, 20f);
            selector.televisionMiddle = Television(root.transform, "TV Middle", 1, 50f);
            selector.televisionRight = Television(root.transform, "TV Right", 2, 80f);

            // Lift-Carl sign in the top right corner.
            GameObject placer = Object("LiftCarlPlacer", root.transform);
            // The placer gets xPosition 92 and yPosition 88, through the same screen-space
            // component that Television feeds with its xPercent values; the button is its child
            // and moves with it.
            Add<PlaceObjectInScreenSpaceCR>(placer, ("xPosition", 92f), ("yPosition", 88f));
            GameObject lift = Object("LiftCarlButton", placer.transform);
            lift.AddComponent<SpriteRenderer>();
            lift.AddComponent<BoxCollider2D>();
            // The idle and pressed looks are two blank 4-pixel sprites made by Art.
            Add<SecondMenuButton>(lift, ("buttonActive", Art("LiftCarl")), ("buttonPressed", Art("LiftCarlPressed")));

            Canvas canvas = Canvas("GarageCanvas");
            Button mainMenu = Button("MainMenuButton", canvas.transform);
            // The main-menu button loads the title screen through LoadSceneOnClickCanvasCR rather
            // than through a listener on the selector.
            Add<LoadSceneOnClickCanvasCR>(mainMenu.gameObject, ("sceneName", Scenes.ScenesNames.TitleScreen),
                ("firebaseScreenToLoadName", "menu"), ("firebaseScreenToLoadType", ScreenTypeRoadworks.Menu));
            Button goBack = Button("GoBackButton", canvas.transform);
            goBack.onClick.AddListener(selector.GoBackToPanelChoice);
            Button city = Button("CityButton", canvas.transform);
            city.onClick.AddListener(selector.GoToMinigamesCity);
            Button plainCarl = Button("PlayCarlButton", canvas.transform);
            // The lambda hands the pressed button itself to LoadDefaultCarl.
            plainCarl.onClick.AddListener(() => selector.LoadDefaultCarl(plainCarl));
            // The selector receives the RectTransforms of three buttons; the play-Carl button is
            // not among them and is reached through its listener.
            selector.mainMenuButton = (RectTransform)mainMenu.transform;
            selector.goBackButton = (RectTransform)goBack.transform;
            selector.cityButton = (RectTransform)city.transform;
            ((RectTransform)goBack.transform).anchoredPosition = new Vector2(-100f, 0f);
            ((RectTransform)mainMenu.transform).anchoredPosition = new Vector2(20f, 0f);
        }

        /// <summary>
        /// Builds the paintshop in this order: camera and touch input, then the controller with its
        /// own Brush and CarPosition children, then the four buckets, the change-vehicle sign and
        /// the canvas.
        /// </summary>
        static void BuildPaintshop()
        {
            Camera();
            Object("TouchManagerCR").AddComponent<TouchManagerCR>();

            GameObject root = Object("Paintshop");
            var paintshop = Add<PaintshopControllerCR>(root, ("bucketSounds", new[] { "SFX/Paintshop/bucket" }));
            paintshop.brush = Object("Brush", root.transform).transform;
            paintshop.carPosition = Object("CarPosition", root.transform).transform;
            // The car position is placed by the screen-space values 35 and 30 instead of by a
            // world position set here.
            Add<PlaceObjectInScreenSpaceCR>(paintshop.carPosition.gameObject, ("xPosition", 35f), ("yPosition", 30f));
            paintshop.specialToolPos = At("SpecialToolPos", root.transform, new Vector3(2f, 1f, 0f));

            // i runs from 1 to 4: bucket x = -10 + 4i gives -6, -2, 2 and 6 at y 3.5, and the
            // disguiseID and event name use the same i, so Bucket3 has disguiseID 3. Each truck
            // carries five costumes and palettes, 0 to 4, so no bucket carries 0.
            for (int i = 1; i <= 4; i++)
            {
                GameObject bucket = Object("Bucket" + i, root.transform);
                bucket.transform.position = new Vector3(-10f + 4f * i, 3.5f, 0f);
                bucket.AddComponent<SpriteRenderer>();
                bucket.AddComponent<BoxCollider2D>();
                // The brush position is a child of the bucket, set 0.8 above it in world space:
                // Bucket1 at (-6, 3.5) gets (-6, 4.3).
                Add<CarPainter>(bucket, ("disguiseID", i), ("firebaseName", "paint" + i), ("selectedSound", "SFX/Paintshop/selected"),
                    ("brushPosition", At("BrushPosition", bucket.transform, bucket.transform.position + new Vector3(0f, 0.8f, 0f))));
            }

            GameObject change = Object("ChangeVehicle", root.transform);
            change.transform.position = new Vector3(7f, -3.5f, 0f);
            // A 100-pixel blank sprite, where Art's default is 4 pixels.
            change.AddComponent<SpriteRenderer>().sprite = Art("ChangeVehicle", 100);
            change.AddComponent<BoxCollider2D>();
            Add<ScaleObjectInScreenSpace>(change, ("yProportion", 15f));
            Add<PaintshopChangeVehicleButton>(change, ("onButtonClickedSound", "SFX/Paintshop/change_vehicle"));

            Canvas canvas = Canvas("PaintshopCanvas");
            // Back returns to the road scene with endMinigame set, while Finish below goes through
            // the controller's EndScene(true).
            Add<LoadSceneOnClickCanvasCR>(Button("BackButton", canvas.transform).gameObject, ("sceneName", Scenes.ScenesNames.Road),
                ("endMinigame", true), ("firebaseScreenToLoadName", "road"));
            Button finish = Button("FinishButton", canvas.transform);
            finish.onClick.AddListener(() => paintshop.EndScene(true));
        }

        /// <summary>
        /// Shared by both scenes: a SceneCamera built with argument 5, with a FollowCameraCR added.
        /// </summary>
        static void Camera()
        {
            GameObject go = SceneCamera(5f).gameObject;
            go.AddComponent<FollowCameraCR>();
        }

        /// <summary>
        /// Builds one signpost: a clickable panel with a 3 by 2 box, a post at postPosition, an
        /// inactive car object for this vehicle under selector.carl, an inactive lock sign, and a
        /// BeepScale that does not animate on start. Every panel's carStartPos is (0, -3), the Carl
        /// object's own position.
        /// </summary>
        static PanelSelector Panel(Transform root, SecondMenuCarSelector selector, string vehicle, int carID, Vector3 position, Vector3 postPosition)
        {
            GameObject panel = Object(vehicle, root);
            panel.transform.position = position;
            panel.AddComponent<SpriteRenderer>();
            var col = Box(panel, 3f, 2f);
            GameObject carAssigned = Object("Carl " + vehicle, selector.carl.transform);
            carAssigned.SetActive(false);
            GameObject lockedSign = Object("Lock", panel.transform);
            lockedSign.SetActive(false);
            return new PanelSelector
            {
                panel = panel,
                post = At("Post " + vehicle, root, postPosition),
                col = col,
                carID = carID,
                animator = Add<BeepScale>(panel, ("animateOnStart", false)),
                carAssigned = carAssigned,
                carStartPos = At("CarStart " + vehicle, root, new Vector3(0f, -3f, 0f)),
                lockedSign = lockedSign,
            };
        }

        /// <summary>
        /// Builds one map television at screen-space x xPercent and y 70, with per-car arrays in
        /// Vehicles order. For mapID 1 and carID 1 the event name is "level_bulldozer_1" and the
        /// sprite is named "Map1Bulldozer".
        /// </summary>
        static TelevisionSelector Television(Transform root, string name, int mapID, float xPercent)
        {
            GameObject tv = Object(name, root);
            tv.AddComponent<SpriteRenderer>();
            var col = Box(tv, 3f, 2f);
            Add<PlaceObjectInScreenSpaceCR>(tv, ("xPosition", xPercent), ("yPosition", 70f));
            var screen = Object("Screen", tv.transform).AddComponent<SpriteRenderer>();
            var names = new string[4];
            var sprites = new Sprite[4];
            for (int i = 0; i < 4; i++)
            {
                names[i] = "level_" + Vehicles[i].ToLowerInvariant() + "_" + mapID;
                sprites[i] = Art("Map" + mapID + Vehicles[i]);
            }
            return new TelevisionSelector { television = tv, col = col, mapID = mapID, screenSpriteRenderer = screen, firebaseCarEventsNames = names, screenSpritePerCarID = sprites };
        }

        /// <summary>
        /// A three-point curve that rises from (-2, 0) to a peak at (0, 3) and comes back down to
        /// (2, 0); the follower is bound to it and returned for the selector, with its trail
        /// renderer disabled.
        /// </summary>
        static FollowBezierCurveBasic Lightning(Transform root)
        {
            var curve = Object("LightningCurve", root).AddComponent<BezierCurves.BezierCurve3D>();
            curve.AddKeyPoint(new Vector3(-2f, 0f, 0f));
            curve.AddKeyPoint(new Vector3(0f, 3f, 0f));
            curve.AddKeyPoint(new Vector3(2f, 0f, 0f));
            GameObject lightning = Object("Lightning", root);
            var trail = lightning.AddComponent<TrailRenderer>();
            trail.enabled = false;
            var follow = lightning.AddComponent<FollowBezierCurveBasic>();
            follow.bezier = curve;
            return follow;
        }

        /// <summary>
        /// A truck: body on two motor-driven wheels (kinematic: the stand-in has no ground contact),
        /// its input, tool and paint parts.
        /// </summary>
        static void Truck(GameObject go, int carID)
        {
            // The root body is kinematic, as is each wheel body below, so physics forces and
            // gravity do not move the rig.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            var joints = new WheelJoint2D[2];
            var wheels = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject wheel = Object("Wheel" + i, go.transform);
                // Wheel 0 is at local x -1 and wheel 1 at +1, both 0.8 below the root.
                wheel.transform.localPosition = new Vector3(i == 0 ? -1f : 1f, -0.8f, 0f);
                wheel.AddComponent<Rigidbody2D>().isKinematic = true;
                wheel.AddComponent<CircleCollider2D>();
                // Both joints sit on the root, and joint i links the root to wheel i; wheels uses
                // the same index, so WheelJointCarMovement gets matching pairs.
                joints[i] = go.AddComponent<WheelJoint2D>();
                joints[i].connectedBody = wheel.GetComponent<Rigidbody2D>();
                wheels[i] = wheel.transform;
            }
            GameObject body = Object("Body", go.transform);
            // The body object, not the root, is on the CarBody layer and carries the collision,
            // sprite and disguise components.
            body.layer = Layers.CarBody;
            body.AddComponent<BetonCollision>();
            // A 3 by 1.5 rectangle centred on the body, set through the m_Points field.
            Add<PolygonCollider2D>(body, ("m_Points", new[] { new Vector2(-1.5f, -0.75f), new Vector2(1.5f, -0.75f), new Vector2(1.5f, 0.75f), new Vector2(-1.5f, 0.75f) }));
            var paint = body.AddComponent<SpriteRenderer>();
            // Five costumes and five palettes, indexed 0 to 4. Palette i starts with the colour
            // (i/5, 1 - i/5, 0.5), so i = 2 gives (0.4, 0.6, 0.5); the other four colours are the
            // same in every palette.
            var costumes = new GameObject[5];
            var palettes = new SwapColour.colorPalettes[5];
            for (int i = 0; i < 5; i++)
            {
                costumes[i] = Object("Costume" + i, body.transform);
                palettes[i] = new SwapColour.colorPalettes { colors = new[] { new Color(i / 5f, 1f - i / 5f, 0.5f), Color.white, Color.black, Color.gray, Color.yellow } };
            }
            Add<CarDisguise>(body, ("changeDisguise", true), ("changeColors5", true), ("disguises", costumes), ("palettes", palettes));
            Object("Input", go.transform).AddComponent<MoveCarInput>();
            // The movement component gets the carID, the root body, the wheel and joint arrays in
            // matching order, two default motors, a brake sound and four child transforms; the
            // Spine child is passed as its transform.
            Add<WheelJointCarMovement>(go, ("carID", carID), ("carRigidbody2D", go.GetComponent<Rigidbody2D>()), ("wheels", wheels),
                ("wheelJoints", joints), ("wheelsMotors", new JointMotor2D[2]), ("brakeSounds", new[] { "SFX/Car/brake" }),
                ("toolTransform", Object("Tool", go.transform).transform),
                ("additionalToolTransform", Object("AdditionalTool", go.transform).transform),
                ("spineTransform", Object("Spine", go.transform).AddComponent<Spine.Unity.SkeletonAnimation>().transform));
        }

        /// <summary>
        /// A ground strip width by 1 under the block, with ZippyTerrain2D on the same object.
        /// </summary>
        static void Ground(Transform block, float width)
        {
            GameObject ground = Object("Ground", block);
            ground.AddComponent<ZippyTerrain2D>();
            Box(ground, width, 1f);
        }

        static BoxCollider2D Box(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        /// <summary>
        /// Sets transform.position, the world position, after parenting, so callers pass world
        /// coordinates; the BrushPosition call relies on this when it adds an offset to the
        /// bucket's world position.
        /// </summary>
        static Transform At(string name, Transform parent, Vector3 position)
        {
            Transform t = Object(name, parent).transform;
            t.position = position;
            return t;
        }

        /// <summary>
        /// A blank square sprite, pixels wide, with a centred pivot; the default size is 4 pixels.
        /// </summary>
        static Sprite Art(string name, int pixels = 4)
        {
            Sprite sprite = Sprite.Create(new Texture2D(pixels, pixels), new Rect(0f, 0f, pixels, pixels), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
