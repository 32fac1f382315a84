/*
 * Builds the Underwater app's scenes in code and registers the prefabs its pools load. Register
 * must run first: it binds the title and the four map names to builder methods and registers the
 * star, star-burst, spark and number prefabs under their asset paths. BuildTitle creates the
 * manager, the submarine and the pool list, which map scenes then rely on. BuildMap lays out one
 * map in a fixed order. The camera and clamp markers come first, then the creature whose
 * SpineAnimationBase is handed to the star controller and the sea life, then the cinematic canvas
 * whose top group MapMenus needs, and finally the dressing and the looping pieces.
 */
using DORVEVO;
using DORVEVO.Constants;
using DORVEVO.Manager;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityPooler;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The Underwater app (part F): its title "JALRITO_Underwater_Main_Menu" (the app's manager, the
    /// submarine, the pooled prefabs and the map buttons) and its map scenes (camera, start marker,
    /// clamp markers, stars, a creature, a teleport pad, the map menus and the scene dressing).
    /// </summary>
    public static class UnderwaterScenes
    {
        /// <summary>
        /// The title scene's key is the shared main-menu scene name, so loads from other parts of
        /// the game that ask for the main menu reach BuildTitle.
        /// </summary>
        public const string Title = SceneNames.MainMenu;

        public static void Register()
        {
            // Each entry pairs a scene name with a parameterless builder. The title's builder
            // takes no arguments, so the method group is passed directly.
            Engine.RegisterScene(Title, BuildTitle);
            // Each foreach iteration has its own map variable, so every lambda keeps the name it
            // was made for. Loading the winter map builds the winter map, not the last name in the
            // array.
            foreach (string map in new[] { SceneNames.SummerMap, SceneNames.WinterMap, SceneNames.NightMap, SceneNames.AlienMap })
                Engine.RegisterScene(map, () => BuildMap(map));

            // The prefab keys are this prefix plus a path. The Pool entries below use a shorter
            // Prefabs/Globals/... path for the same prefabs.
            const string prefabs = "Underwater/Addressable_Resources/Prefabs/";
            // The star prefab is built by the Coin method below. Its code "coin" matches the code
            // of the first pool entry in Pools.
            Assets.Register(prefabs + "Globals/Coin.prefab", Engine.Prefab("coin", Coin));
            Assets.Register(prefabs + "Globals/CoinSpawner.prefab", Engine.Prefab("coin_spawner", go =>
            {
                go.AddComponent<PoolableGameObject>();
                // Object gives the burst its own child, so the spawner's ParticleSystem sits on
                // that child and is handed to the CoinSpawner field.
                go.AddComponent<CoinSpawner>().particles = Object("Burst", go.transform).AddComponent<ParticleSystem>();
            }));
            Assets.Register(prefabs + "Globals/Sparks.prefab", Engine.Prefab("sparks", go =>
            {
                go.AddComponent<PoolableGameObject>();
                go.AddComponent<SparkParticles>();
                // ParticleSystem.MainModule is a struct, but its setters write straight through to
                // the particle system. Setting fields on this local copy therefore changes the
                // prefab's burst.
                ParticleSystem.MainModule main = Object("Sparks", go.transform).AddComponent<ParticleSystem>().main;
                // A non-looping half-second emission whose particles each live half a second, so
                // one burst fades out about a second after it starts.
                main.loop = false;
                main.duration = 0.5f;
                main.startLifetime = 0.5f;
            }));
            // The bound is inclusive, so nine prefabs are registered, Number_1 through Number_9,
            // each poolable and drawn with an SVGRenderer.
            for (int i = 1; i <= 9; i++)
                Assets.Register(prefabs + "Globals/Number_" + i + ".prefab", Engine.Prefab("Number_" + i, go =>
                {
                    go.AddComponent<PoolableGameObject>();
                    go.AddComponent<SVGImporter.SVGRenderer>();
                }));
        }

        // A pooled star: a trigger the submarine swims into, a sprite that spins and a halo.
        static void Coin(GameObject go)
        {
            // PoolableGameObject lets the pool in Pools hand out and take back copies of this
            // prefab.
            go.AddComponent<PoolableGameObject>();
            // The star has a trigger but no Rigidbody2D. Unity 2D reports a trigger only when one
            // side has a body, so contact comes from the submarine's kinematic Triggerer.
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0.5f;
            GameObject sprite = Object("Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>();
            // The sprite, halo and particles are created as children of the star in this call, and
            // the ScoreAdder gets references to them.
            Add<ScoreAdder>(go, ("spriteGameObject", sprite), ("halo", Object("Halo", go.transform)),
                ("starParticles", Object("Particles", go.transform).AddComponent<ParticleSystem>()));
        }

        // ---------------------------------------------------------------- title

        static void BuildTitle()
        {
            // The app's manager: its own code never keeps it across loads, so the scene gives it the
            // game's DontDestroyOnLoad component (kept while the app runs, dropped when the hub resets).
            GameObject manager = Object("GameManagerUnderwater");
            manager.AddComponent<GameManagerUnderwater>();
            manager.AddComponent<global::DontDestroyOnLoad>();

            // The submarine and pool list are built in the title only; map scenes build no player
            // and depend on these objects being kept across loads.
            Submarine();
            Pools();

            // The title passes 12 to SceneCamera and no camera name; each map passes 5 and
            // "MainCamera".
            SceneCamera(12f);

            Add<CUSetMusicAndAmbianceSounds>(Object("Sounds"), ("musicClipName", "Music/music_title_screen"), ("ambianceClipName", "Ambiance/ambiance_underwater"));

            Canvas canvas = Canvas("MainMenuCanvas");
            canvas.gameObject.AddComponent<CanvasGroup>();
            var menu = canvas.gameObject.AddComponent<MainMenuCanvas>();
            // Each map button gets the enum value of its map scene; the lock sprite and Spine
            // child are made inside MapButton.
            menu.summerButton = MapButton("Summer", canvas.transform, SceneNames.SceneName.SummerMap);
            menu.winterButton = MapButton("Winter", canvas.transform, SceneNames.SceneName.WinterMap);
            menu.nightButton = MapButton("Night", canvas.transform, SceneNames.SceneName.NightMap);
            menu.alienButton = MapButton("Alien", canvas.transform, SceneNames.SceneName.AlienMap);
            menu.forParentsButton = Button("ForParents", canvas.transform);
            menu.rateUsButton = Button("RateUs", canvas.transform);
            // This button uses LoadSceneOnClickBasic with loadEvraLioWorldGameSelector set, unlike
            // the map buttons, which carry a scene value.
            Button("MainMenuButton", canvas.transform).gameObject.AddComponent<LoadSceneOnClickBasic>().loadEvraLioWorldGameSelector = true;
            // The two target markers are root objects at (-6,-3) and (6,-3), mirrored around x =
            // 0.
            menu.carlFirstTargetPosition = Object("CarlFirstTarget").transform;
            menu.carlFirstTargetPosition.position = new Vector3(-6f, -3f, 0f);
            menu.carlSecondTargetPosition = Object("CarlSecondTarget").transform;
            menu.carlSecondTargetPosition.position = new Vector3(6f, -3f, 0f);
            // These two textures are set by name through Engine.Set, while the other menu members
            // above are assigned directly.
            Engine.Set(menu, "m_availableMapTexture", Art("map_available"));
            Engine.Set(menu, "m_notAvailableMapTexture", Art("map_not_available"));
            UnderwaterPaintshopScenes.OtherGames(canvas.transform);
        }

        /// <summary>
        /// Builds one map entry; its button, image, locked background and Spine skeleton all hang
        /// under a Button named name plus "Button".
        /// </summary>
        static MapButton MapButton(string name, Transform parent, SceneNames.SceneName scene)
        {
            // For "Summer" the button object is SummerButton, with children Image, Locked and
            // Spine.
            Button button = Button(name + "Button", parent);
            return new MapButton
            {
                sceneToLoad = scene,
                button = button,
                image = Object("Image", button.transform).AddComponent<Image>(),
                backgroundNotAvailable = Object("Locked", button.transform).AddComponent<SpriteRenderer>(),
                skeletonAnimation = Object("Spine", button.transform).AddComponent<SkeletonAnimation>(),
            };
        }

        // The submarine: kept across loads by its own controller once the title unloads.
        static void Submarine()
        {
            // Hierarchy: Player, then RotationZ, then RotationX, then the body. Rotations about z
            // and x are kept on separate pivots that PlayerMovement receives.
            GameObject player = Object("Player");
            Transform z = Object("RotationZ", player.transform).transform;
            Transform x = Object("RotationX", z).transform;
            // The body carries both the SkeletonAnimation and the PlayerAnimation that drives it,
            // with a Trail particle child.
            GameObject body = Object("Carl", x);
            var animation = Add<PlayerAnimation>(body, ("spine", body.AddComponent<SkeletonAnimation>()),
                ("particles", Object("Trail", body.transform).AddComponent<ParticleSystem>()));

            // The trigger collider sits on its own child so it can be on the player layer while
            // the root stays on its default layer.
            GameObject triggerer = Object("Triggerer", player.transform);
            triggerer.layer = Layers.player;
            // A kinematic Rigidbody2D lets this trigger report contacts with the body-less
            // triggers of stars, creatures and teleporters without being pushed by physics.
            triggerer.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var circle = triggerer.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 1f;
            triggerer.AddComponent<PlayerTriggerer>();

            Transform slots = Object("FollowingSlots", player.transform).transform;
            // Slots trail behind and alternate up and down: i = 0 gives (-2, 1), 1 gives (-3, -1),
            // 2 gives (-4, 1), 3 gives (-5, -1).
            for (int i = 0; i < 4; i++)
                Object("Slot" + i, slots).transform.localPosition = new Vector3(-2f - i, (i % 2 == 0 ? 1f : -1f), 0f);
            // A menu camera point 4 units ahead of the submarine, passed to PlayerMovement as
            // camPositionMenu.
            Transform menuView = Object("CamPositionMenu", player.transform).transform;
            menuView.localPosition = new Vector3(4f, 0f, 0f);

            // PlayerMovement gets the pivots, slot parent and menu point created above, so those
            // objects must exist before this call.
            Add<PlayerMovement>(player, ("player", player.transform), ("rotationZPivot", z), ("rotationXPivot", x),
                ("camPositionMenu", menuView), ("followingSlotsParent", slots));
            // The animation from the body and the look returned by
            // UnderwaterPaintshopScenes.SubmarineLook are wired into the controller together.
            Add<PlayerController>(player, ("playerGameObject", player), ("playerAnimation", animation),
                ("playerCustomization", UnderwaterPaintshopScenes.SubmarineLook(player, body.transform)));
        }

        // The pooled prefabs of the maps: stars, star bursts and spark bursts.
        static void Pools()
        {
            // Only the title creates this list, and maps reuse it through the kept manager
            // objects.
            GameObject go = Object("MapPoolableObjects");
            var pools = go.AddComponent<MapPoolableObjects>();
            // Starting counts: 12 stars, 2 star bursts and 4 sparks. Sparks list the four maps, so
            // their entry is not kept between scenes, while stars and star bursts pass no scenes
            // and are kept.
            pools.poolableObjects = new System.Collections.Generic.List<PoolableObject>
            {
                Pool("coin", "Prefabs/Globals/Coin", 12),
                Pool("coin_spawner", "Prefabs/Globals/CoinSpawner", 2),
                Pool("sparks", "Prefabs/Globals/Sparks", 4, SceneNames.SceneName.SummerMap, SceneNames.SceneName.WinterMap,
                    SceneNames.SceneName.NightMap, SceneNames.SceneName.AlienMap),
            };
        }

        // An entry kept across scenes, or one filled on each load of the listed scenes.
        static PoolableObject Pool(string code, string path, int number, params SceneNames.SceneName[] scenes) =>
            new PoolableObject { code = code, resourcesPath = path, startingNumber = number, persistBetweenScenes = scenes.Length == 0, includedInScenes = scenes };

        // A blank sprite standing in for a piece of art the scene references.
        public static Sprite Art(string name)
        {
            // A 4 by 4 texture cut into a full 4 by 4 sprite with a centred pivot. Every call
            // makes a new texture and sprite named after the argument.
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // ---------------------------------------------------------------- maps

        static void BuildMap(string scene)
        {
            // The map code is "map_" plus the second underscore-separated part of the scene name,
            // lower-cased. A name whose second part is Winter gives "map_winter". A name without
            // an underscore makes the index throw.
            string mapCode = "map_" + scene.Split('_')[1].ToLower();

            // The map camera is named "MainCamera" and gets a MainCamera component pointing back
            // at itself.
            Camera sceneCamera = SceneCamera(5f, "MainCamera");
            GameObject cameraObject = sceneCamera.gameObject;
            Add<MainCamera>(cameraObject, ("cam", sceneCamera));

            Object("UpdateOnPlayerDistanceManager").AddComponent<UpdateOnPlayerDistanceManager>();
            Object("PlayerStartPosition").AddComponent<SetPlayerStartPosition>();
            // Player bounds are y 10 and -10, camera bounds 4 and -4, both relative to clamp
            // objects left at the origin.
            Clamper("PlayerClampPositions", ClamperTopBottomPositions.ClamperType.Player, 10f, -10f);
            Clamper("CameraClampPositions", ClamperTopBottomPositions.ClamperType.Camera, 4f, -4f);
            // The music clip follows the map code, so "map_winter" plays Music/music_map_winter,
            // while the ambiance is the same for every map.
            Add<CUSetMusicAndAmbianceSounds>(Object("Sounds"), ("musicClipName", "Music/music_" + mapCode), ("ambianceClipName", "Ambiance/ambiance_underwater"));
            var counter = Object("MapCounter").AddComponent<MapCounter>();
            counter.mapCode = mapCode;

            // The wave marker sits at y = 10, the same height as the player clamp top set above.
            GameObject wave = Object("PlayerWave");
            wave.transform.position = new Vector3(0f, 10f, 0f);
            wave.AddComponent<PlayerWave>();
            Object("Wave", wave.transform).AddComponent<SpriteRenderer>();

            // The creature is placed at x = 30 and its component is reused below by the star
            // controller and passed to Sealife.
            SpineAnimationBase creature = Creature("Octopus", new Vector3(30f, 0f, 0f), mapCode);
            // The pad sits at (-20, -8) and sends the player to (-10, 5).
            Teleporter(new Vector3(-20f, -8f, 0f), new Vector3(-10f, 5f, 0f));

            GameObject stars = Object("ScoreMapController");
            // Six star spots in a row at y = 6, from x = 8 to x = 18 in steps of 2.
            for (int i = 0; i < 6; i++)
                Object("Spot" + i, stars.transform).transform.position = new Vector3(8f + 2f * i, 6f, 0f);
            // The same single creature fills both the primary and the secondary spawner arrays.
            Add<ScoreMapController>(stars, ("primaryAnimationsCoinSpawners", new[] { creature }),
                ("secondaryAnimationsCoinSpawners", new[] { creature }));

            // Cinematic must run before MapMenus, because MapMenus finds the top canvas as the
            // parent of the group returned here.
            CanvasGroup top = Cinematic();
            MapMenus(counter, top);

            // Dressing is added last, after the menus and the creature have been wired.
            Decorations();
            Sealife(creature);
            Looping();
            Object("GizmosMapManager").AddComponent<GizmosMapManager>();
        }

        // Things that answer a tap or a bump: a jumping shell, a coral puffing particles, a bubble
        // holding a shell, rising ambient bubbles and a sound zone.
        static void Decorations()
        {
            // The shell root holds the collider-less logic while the sprite child is what the jump
            // animation moves.
            GameObject shell = Object("Shell");
            shell.transform.position = new Vector3(-8f, -6f, 0f);
            GameObject shellSprite = Object("ShellSprite", shell.transform);
            shellSprite.AddComponent<SpriteRenderer>();
            var jump = shell.AddComponent<AnimateOnPlayerTriggerEntered>();
            jump.animationType = AnimateOnPlayerTriggerEntered.ScriptedAnimationType.Jump;
            jump.goToAnimate = shellSprite;
            jump.animationTime = 0.5f;
            // When bumped, the shell shows number 3 one unit above itself, plays its sound at
            // pitch 1.2 and jumps for half a second.
            jump.showNumber = true;
            jump.number = 3;
            jump.numberLocalPos = new Vector2(0f, 1f);
            jump.soundToPlay = "SFX/sfx_ingame_shell";
            jump.pitch = 1.2f;

            // The coral has a plain, non-trigger collider, so it receives taps rather than trigger
            // contacts.
            GameObject coral = Object("Coral");
            coral.transform.position = new Vector3(-12f, -6f, 0f);
            coral.AddComponent<CircleCollider2D>();
            Transform puff = Object("PuffPosition", coral.transform).transform;
            puff.localPosition = new Vector3(0f, 1f, 0f);
            // The puff is non-looping and does not play on awake, so it only fires when
            // PlayParticlesOnTap starts it.
            ParticleSystem.MainModule main = Object("Puff", coral.transform).AddComponent<ParticleSystem>().main;
            main.loop = false;
            main.playOnAwake = false;
            // transform.Find looks only among direct children by name, so the Puff object must
            // already exist under the coral, which the line above guarantees.
            Add<PlayParticlesOnTap>(coral, ("particles", coral.transform.Find("Puff").GetComponent<ParticleSystem>()),
                ("particlesPosAndRot", puff), ("particlesDelay", 0.2f),
                ("skeletonAnimation", Object("Spine", coral.transform).AddComponent<SkeletonAnimation>()),
                ("animationToLaunch", "shake"), ("idleAnimation", "idle"), ("animationTimeScale", 2f));

            GameObject bubble = Object("Bubble");
            bubble.transform.position = new Vector3(-4f, -6f, 0f);
            bubble.AddComponent<CircleCollider2D>();
            GameObject inside = Object("Inside", bubble.transform);
            inside.AddComponent<SpriteRenderer>();
            // The shell inside the bubble starts with a static Rigidbody2D that is handed to
            // BubbleExplosionOnTap as the object to fall, with a two-second reset time.
            inside.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            // The burst prefab is built inline, with SparkParticles and a ParticleSystem on one
            // object, not registered under an asset path like the globals.
            Add<BubbleExplosionOnTap>(bubble, ("bubble", Object("BubbleSprite", bubble.transform).AddComponent<SpriteRenderer>()),
                ("objectToFall", inside.GetComponent<Rigidbody2D>()), ("timeToReset", 2f),
                ("particlesExplosion", Engine.Prefab("BubbleSparks", go =>
                {
                    go.AddComponent<SparkParticles>();
                    go.AddComponent<ParticleSystem>();
                })));

            GameObject spawner = Object("BubblesSpawner");
            // Four bubbles are populated at first and one more is created per press. The spawn
            // area is 30 by 2 at an offset of 10 below, and bubbles burst at y = 10.
            Add<BubblesSpawner>(spawner, ("numberToPopulate", 4), ("numberToCreateOnPress", 1), ("yExplodePosition", 10f),
                ("offset", new Vector2(0f, -10f)), ("size", new Vector2(30f, 2f)),
                ("bubblePrefab", Engine.Prefab("AmbientBubble", go =>
                {
                    go.AddComponent<SpriteRenderer>();
                    go.AddComponent<CircleCollider2D>();
                    go.AddComponent<PoolableGameObject>();
                    var ambient = go.AddComponent<BubbleSpawned>();
                    ambient.randomXFrequency = new Vector2(0.01f, 0.03f);
                    // The bubble's particle code is set by name to "sparks", the code of the
                    // sparks entry in the pool list made in the title.
                    Engine.Set(ambient, "poolableParticlesCode", "sparks");
                }).GetComponent<BubbleSpawned>()));

            // A trigger-less circle of radius 3 at (-10, 4) whose PlaySoundOnPlayerEnter loops the
            // jellyfish zone sound.
            GameObject zone = Object("JellyfishZone");
            zone.transform.position = new Vector3(-10f, 4f, 0f);
            zone.AddComponent<CircleCollider2D>().radius = 3f;
            Add<PlaySoundOnPlayerEnter>(zone, ("m_loopSound", "SFX/sfx_ingame_jellyfish_zone"));
        }

        // Fish that follow the submarine in their zones, a jellyfish riding a path, a crab walking
        // its path when touched at one end, an eye following the player, and things that only move
        // while the player is near.
        static void Sealife(SpineAnimationBase creature)
        {
            // The fish uses the same RotationZ then RotationX pivot pair as the submarine, with
            // its body parts under the inner pivot.
            GameObject fish = Object("Fish");
            fish.transform.position = new Vector3(-16f, -2f, 0f);
            Transform z = Object("RotationZ", fish.transform).transform;
            Transform x = Object("RotationX", z).transform;
            Transform body = Object("Body", x).transform;
            Transform fin = Object("Fin", body).transform, dorsal = Object("Dorsal", body).transform, tail = Object("Tail", body).transform;
            Transform eye = Object("Eye", body).transform;
            // Options gives two sprites per part, named part_a and part_b, so "fin" yields fin_a
            // and fin_b.
            Sprite[] Options(string part) => new[] { Art(part + "_a"), Art(part + "_b") };
            // FishCreator gets two body layouts, two colour pairs and two choices for each part.
            // Each layout places the fin, tail, dorsal and eye relative to its own body sprite.
            Add<FishCreator>(fish, ("body", body), ("fin", fin), ("dorsal", dorsal), ("tail", tail), ("eye", eye),
                ("bodyOptions", new[]
                {
                    new FishCreator.BodyOptions { bodySprite = Art("body_a"), finLocalPosition = new Vector2(0f, -0.3f), tailLocalPosition = new Vector2(-1f, 0f), dorsalLocalPosition = new Vector2(0f, 0.5f), eyeLocalPosition = new Vector2(0.6f, 0.2f) },
                    new FishCreator.BodyOptions { bodySprite = Art("body_b"), finLocalPosition = new Vector2(0f, -0.4f), tailLocalPosition = new Vector2(-1.2f, 0f), dorsalLocalPosition = new Vector2(0f, 0.6f), eyeLocalPosition = new Vector2(0.7f, 0.2f) },
                }),
                ("colorOptions", new[]
                {
                    new FishCreator.ColorCombination { bodyColor = new Color(1f, 0.5f, 0f), detailsColor = Color.yellow },
                    new FishCreator.ColorCombination { bodyColor = Color.blue, detailsColor = Color.cyan },
                }),
                ("finOptions", Options("fin")), ("dorsalOptions", Options("dorsal")), ("tailOptions", Options("tail")), ("eyeOptions", Options("eye")));
            Add<FishAnimator>(fish, ("body", body), ("fin", fin), ("tail", tail));
            // The fish follows within a 12 by 10 zone, faces its target and accelerates between
            // distances of 0.5 and 3.
            Add<FollowPlayerInZone>(fish, ("followingZoneSize", new Vector2(12f, 10f)), ("lookAtTarget", true),
                ("rotationZPivot", z), ("rotationXPivot", x), ("startAndEndDistancesToAccelerate", new Vector2(0.5f, 3f)));

            GameObject school = Object("School");
            school.transform.position = new Vector3(16f, -6f, 0f);
            // Two school members two units apart, each with its own rotation pivots and a
            // SpriteRenderer on the inner pivot.
            for (int i = 0; i < 2; i++)
            {
                GameObject member = Object("SchoolFish" + i, school.transform);
                member.transform.localPosition = new Vector3(2f * i, 0f, 0f);
                Transform mz = Object("RotationZ", member.transform).transform;
                Transform mx = Object("RotationX", mz).transform;
                Add<FollowingFish>(member, ("rotationZPivot", mz), ("rotationXPivot", mx), ("bodyRenderer", mx.gameObject.AddComponent<SpriteRenderer>()));
            }
            // The group component is added after its members exist, and its follow zone is 10 by
            // 6.
            Add<FollowingFishGroup>(school, ("followingZoneSize", new Vector2(10f, 6f)));

            // The jellyfish path is a vertical line at x = -22 from y = -8 to y = 8. The jellyfish
            // is a child of the path object.
            GameObject path = Object("JellyfishPath");
            var curve = path.AddComponent<BezierCurves.BezierCurve3D>();
            curve.AddKeyPoint(new Vector3(-22f, -8f, 0f));
            curve.AddKeyPoint(new Vector3(-22f, 8f, 0f));
            GameObject jellyfish = Object("Jellyfish", path.transform);
            Add<FollowBezierCurve>(jellyfish, ("bezier", curve), ("useFastAnimation", true), ("bezierFollowTime", 0.25f),
                ("spriteRend", jellyfish.AddComponent<SpriteRenderer>()), ("rotateAlongCurve", false));

            // The crab walks a flat path at y = -9 from x = 2 to x = 10.
            GameObject walkPath = Object("CrabPath");
            var walk = walkPath.AddComponent<BezierCurves.BezierCurve3D>();
            walk.AddKeyPoint(new Vector3(2f, -9f, 0f));
            walk.AddKeyPoint(new Vector3(10f, -9f, 0f));
            GameObject crab = Object("Crab", walkPath.transform);
            GameObject crabSkeleton = Object("skeleton_animation", crab.transform);
            // The crab uses "idle" for both its idle loop and its idle-ended animation, and its
            // scale list is passed as an empty array rather than left unset.
            var crabAnimation = Add<SpineAnimationBase>(crab, ("skeletonAnimation", crabSkeleton.AddComponent<SkeletonAnimation>()),
                ("idleLoopAnimation", "idle"), ("idleLoopEndedAnimation", "idle"), ("setScaleTransformsActiveAnimation", new Transform[0]));
            // The follower keeps alwaysForward set and does not rotate along the curve.
            var crabFollower = Add<FollowBezierCurve>(crab, ("bezier", walk), ("rotateAlongCurve", false), ("alwaysForward", true));
            crab.AddComponent<CircleCollider2D>().radius = 1f;
            // The bridge component gets the crab's animation and follower created on the two lines
            // above, with speed 0.5.
            Add<SpineAnimationBezierFollower>(crab, ("m_animation", crabAnimation), ("m_follower", crabFollower), ("m_speed", 0.5f));

            GameObject eyeHolder = Object("Anemone");
            eyeHolder.transform.position = new Vector3(-6f, 2f, 0f);
            // Only the Pupil child turns toward the player, and its rotation force is 0.3, so the
            // anemone root stays still.
            Object("Pupil", eyeHolder.transform).AddComponent<EyeLookAtPlayer>().rotationVectorForce = 0.3f;

            // The wheel and the far vent both spin at 90 through ConstantRotation.
            GameObject wheel = Object("Wheel");
            wheel.transform.position = new Vector3(4f, -4f, 0f);
            wheel.AddComponent<ConstantRotation>().speed = 90f;
            GameObject seaweed = Object("Seaweed");
            seaweed.transform.position = new Vector3(6f, -8f, 0f);
            Add<WaveSineMovement>(Object("Leaf", seaweed.transform), ("movementAmplitude", 0.5f), ("movementFrequency", 2f),
                ("rotationAmplitude", 5f), ("rotationFrequency", 1f));
            // The vent sits at x = 150, well beyond the map points at -60, -30 and 0, so any
            // distance check from the player sees it far away.
            GameObject far = Object("FarVent");
            far.transform.position = new Vector3(150f, -8f, 0f);
            far.AddComponent<ParticlesPlayOnPlayerDistance>();
            far.AddComponent<ConstantRotation>().speed = 90f;
        }

        /// <summary>
        /// Creates a marker whose name and tag are the same string. Unity throws when assigning a
        /// tag that is not defined in the project's tag list.
        /// </summary>
        static void MapPoint(string tag, float x)
        {
            GameObject go = Object(tag);
            go.tag = tag;
            go.transform.position = new Vector3(x, 0f, 0f);
        }

        // The endless map: the teleporter that loops the map with the player, camera and parallax,
        // the parallax layer, the looping pieces, and the dressing that keeps to the camera or the player.
        static void Looping()
        {
            // The map loops over x -30..30: its end point is the origin, where the pooled objects' container sits.
            MapPoint("StartMapPosition", -60f);
            // Start, middle and end points are placed at x = -60, -30 and 0 on the y = 0 line.
            MapPoint("MiddleMapPosition", -30f);
            MapPoint("EndMapPosition", 0f);
            // The teleporter root is at the origin, so its TeleportPosition child at local x = 30
            // is also at world x = 30.
            GameObject loop = Object("TeleportPlayerAndCamera");
            Transform teleport = Object("TeleportPosition", loop.transform).transform;
            teleport.localPosition = new Vector3(30f, 0f, 0f);
            GameObject parallaxObject = Object("BackgroundParallax", loop.transform);
            Transform layer = Object("FarRocks", parallaxObject.transform).transform;
            // Three rock pieces sit 20 units apart at local x 0, 20 and 40, all 5 below the layer,
            // each with its own "rocks" sprite.
            for (int i = 0; i < 3; i++)
            {
                GameObject piece = Object("Rocks" + i, layer);
                piece.transform.localPosition = new Vector3(20f * i, -5f, 0f);
                piece.AddComponent<SpriteRenderer>().sprite = Art("rocks");
            }
            // One parallax layer, named FarRocks, moves with force 0.5. Its name matches the layer
            // object created above.
            var parallax = Add<BackgroundParallax>(parallaxObject, ("parallaxEffects", new[]
            {
                new BackgroundParallax.ForceAndBackgrounds { name = "FarRocks", parallaxParent = layer, effectForce = 0.5f },
            }));
            // The teleporter receives the parallax component, so both are moved together when the
            // map loops.
            Add<TeleportPlayerAndCamera>(loop, ("teleportPosition", teleport), ("parallax", parallax));

            GameObject pieces = Object("MapPieces");
            var looper = pieces.AddComponent<MapLooper>();
            looper.mapPieces = new Transform[3];
            // The three looping pieces stand at x 10, 30 and 50, each at y = -10.
            for (int i = 0; i < 3; i++)
            {
                looper.mapPieces[i] = Object("Piece" + i, pieces.transform).transform;
                looper.mapPieces[i].position = new Vector3(10f + 20f * i, -10f, 0f);
            }

            // The background starts at z = 5, behind sprites at z = 0, and
            // CameraBackgroundFollower then keeps it with the camera.
            Object("SeaBackground").AddComponent<CameraBackgroundFollower>().transform.position = new Vector3(0f, -2f, 5f);
            Object("LightRays").AddComponent<PositionSameAsCamera>();
            Object("PlayerShadow").AddComponent<SetPositionSameAsPlayer>();
            GameObject plant = Object("SpinePlant");
            // The plant is drawn on the Foreground sorting layer at order 3.
            Add<SetLayerSortingOrder>(plant, ("sortingLayer", JALRITO.Constants.SortingLayer.Foreground), ("sortingOrder", 3));
            // Three icon rects under a separate DressingCanvas, which RotateUIChildren is given as
            // their parent.
            RectTransform icons = Rect("WobblingIcons", Canvas("DressingCanvas").transform);
            for (int i = 0; i < 3; i++)
                Rect("Icon" + i, icons);
            icons.gameObject.AddComponent<RotateUIChildren>();
        }

        /// <summary>
        /// Creates a clamp object with Top and Bottom children at the given local heights, e.g. 10
        /// and -10 for the player.
        /// </summary>
        static void Clamper(string name, ClamperTopBottomPositions.ClamperType type, float top, float bottom)
        {
            GameObject go = Object(name);
            var clamper = go.AddComponent<ClamperTopBottomPositions>();
            // The clamp type selects whether the player or the camera is limited by these two
            // markers.
            clamper.Type = type;
            clamper.topPos = Object("Top", go.transform).transform;
            clamper.topPos.localPosition = new Vector3(0f, top, 0f);
            clamper.bottomPos = Object("Bottom", go.transform).transform;
            clamper.bottomPos.localPosition = new Vector3(0f, bottom, 0f);
        }

        // A creature with its Spine skeleton, its primary (layer 10, left by layer 12) and passive
        // (layer 9, also tapped) triggers, the spots the submarine and camera take, and its star.
        static SpineAnimationBase Creature(string name, Vector3 position, string mapCode)
        {
            // All creature parts hang under this root, so moving it to position carries the
            // triggers, spots and star with it.
            GameObject go = Object(name);
            go.transform.position = position;
            GameObject skeleton = Object("skeleton_animation", go.transform);
            Transform triggers = Object("triggers", skeleton.transform).transform;
            // The active trigger has radius 6 at the triggers' origin, on the active-animation
            // layer.
            GameObject active = Trigger("active_animation_trigger", triggers, Layers.active_animation, Vector3.zero, 6f);
            // The reset area is a 90 by 45 box trigger on its own layer, far larger than the
            // active circle.
            GameObject exit = Object("active_animation_reset_trigger", triggers);
            exit.layer = Layers.active_animation_reset;
            var box = exit.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(90f, 45f);
            // The passive trigger is a small circle of radius 2, eight units below the triggers'
            // origin. It also receives LaunchSecondaryAnimationOnTap after the creature exists.
            GameObject passive = Trigger("pasive_animation_trigger", triggers, Layers.pasive_animation, new Vector3(0f, -8f, 0f), 2f);
            // The player spot is 6 to the left of the creature and the camera spot 3 to the left.
            // For the octopus at x = 30 these are x = 24 and x = 27.
            Transform carl = Object("player_position", go.transform).transform;
            carl.localPosition = new Vector3(-6f, 0f, 0f);
            Transform lookAt = Object("player_look_at", go.transform).transform;
            Transform cam = Object("cam_position", go.transform).transform;
            cam.localPosition = new Vector3(-3f, 0f, 0f);

            // The star floats 4 above the creature, with a sprite child that the rotate trigger
            // receives and a particle child.
            GameObject star = Object("Star", go.transform);
            star.transform.localPosition = new Vector3(0f, 4f, 0f);
            Transform starSprite = Object("StarSprite", star.transform).transform;
            starSprite.gameObject.AddComponent<SpriteRenderer>();
            Object("StarParticles", star.transform).AddComponent<ParticleSystem>();
            var starAnimation = Add<Anim_Star_Rotate_Trigger>(star, ("primaryStarSprite", starSprite));

            // The animation id and sound use the lower-cased name, so "Octopus" gives "octopus"
            // and SFX/sfx_ingame_octopus. The map id is the map code from BuildMap.
            var creature = Add<SpineAnimationBase>(go, ("skeletonAnimation", skeleton.AddComponent<SkeletonAnimation>()),
                ("animationId", name.ToLower()), ("mapId", mapCode),
                ("idleLoopAnimation", "idle"), ("idleLoopEndedAnimation", "idle_end"),
                ("usePasiveAnimation", true), ("pasiveAnimationName", "passive"),
                ("useActiveAnimation", true), ("activeAnimationName", "primary"),
                ("carlPosition", carl), ("carlLookAtPosition", lookAt), ("cameraPosition", cam),
                ("useCustomCameraSize", true), ("activeTrigger", active), ("activeExitTrigger", exit), ("pasiveTrigger", passive),
                ("starAnimation", starAnimation), ("setScaleTransformsActiveAnimation", new Transform[0]),
                ("actionSound", "SFX/sfx_ingame_" + name.ToLower()));
            // The tap handler is added after the creature component exists because it needs that
            // component as its animator.
            passive.AddComponent<LaunchSecondaryAnimationOnTap>().animator = creature;
            return creature;
        }

        /// <summary>
        /// Makes a circle trigger of the given radius on a layer, placed relative to parent.
        /// </summary>
        static GameObject Trigger(string name, Transform parent, int layer, Vector3 localPosition, float radius)
        {
            GameObject go = Object(name, parent);
            go.layer = layer;
            go.transform.localPosition = localPosition;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = radius;
            return go;
        }

        /// <summary>
        /// The destination is a root object rather than a child, so it stays at its world position
        /// independent of the pad.
        /// </summary>
        static void Teleporter(Vector3 position, Vector3 destination)
        {
            GameObject go = Object("Teleporter");
            go.transform.position = position;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 1.5f;
            // The pad's trigger radius is 1.5, and PlayerTeleporter is given the destination
            // transform.
            Transform target = Object("TeleporterDestination").transform;
            target.position = destination;
            go.AddComponent<PlayerTeleporter>().position = target;
        }

        // The cinematic bars of primary animations; returns the top buttons' group they fade.
        static CanvasGroup Cinematic()
        {
            // Two canvases are made: CinematicCanvas holds the bars, and TopCanvas holds the
            // TopButtons group that the bars hide.
            Canvas canvas = Canvas("CinematicCanvas");
            CanvasGroup top = Rect("TopButtons", Canvas("TopCanvas").transform).gameObject.AddComponent<CanvasGroup>();
            // The bars' hide list holds only the top buttons' group returned below.
            Add<CinematicWidescreenEffect>(canvas.gameObject, ("m_topBar", Rect("TopBar", canvas.transform)),
                ("m_bottomBar", Rect("BottomBar", canvas.transform)), ("m_canvasToHideInAnimation", new[] { top }));
            return top;
        }

        // The star meter and the map and minigame menus with their scene buttons.
        static void MapMenus(MapCounter counter, CanvasGroup top)
        {
            // The menus live on the canvas that Cinematic created as TopButtons' parent, so top
            // must be the group Cinematic returned.
            Transform topCanvas = top.transform.parent;
            var menus = topCanvas.gameObject.AddComponent<MapUIMenuController>();
            menus.mapCounter = counter;
            menus.topButtonsCanvasGroup = top;
            menus.mapTopButton = Button("MapButton", top.transform);
            menus.minigamesTopMenu = Button("MinigamesButton", top.transform);
            menus.mainMenuButtonCanvasGroup = Rect("MainMenuButton", topCanvas).gameObject.AddComponent<CanvasGroup>();
            // The home button loads the main menu, logs "click_mainmenu" and uses the go-back
            // sound.
            SceneButton("Home", menus.mainMenuButtonCanvasGroup.transform, SceneNames.SceneName.MainMenu, "click_mainmenu").useGoBackSound = true;

            menus.mapCanvas = Rect("MapMenu", topCanvas);
            // The map buttons' transforms double as the positions for each map, cast to
            // RectTransform; Button here creates UI objects.
            menus.summerPos = (RectTransform)SceneButton("Summer", menus.mapCanvas, SceneNames.SceneName.SummerMap, "click_summer").transform;
            menus.winterPos = (RectTransform)SceneButton("Winter", menus.mapCanvas, SceneNames.SceneName.WinterMap, "click_winter").transform;
            menus.nightPos = (RectTransform)SceneButton("Night", menus.mapCanvas, SceneNames.SceneName.NightMap, "click_night").transform;
            menus.alienPos = (RectTransform)SceneButton("Alien", menus.mapCanvas, SceneNames.SceneName.AlienMap, "click_alien").transform;
            menus.carlCurrentMapImage = Rect("YouAreHere", menus.mapCanvas);
            // Each menu has its own go-back group on the top canvas, holding one Close button.
            menus.mapMenuGoBackButtons = Rect("MapGoBack", topCanvas).gameObject.AddComponent<CanvasGroup>();
            Button("Close", menus.mapMenuGoBackButtons.transform);

            menus.minigamesCanvas = Rect("MinigamesMenu", topCanvas);
            SceneButton("Cooking", menus.minigamesCanvas, SceneNames.SceneName.MinigameCooking, "click_cooking");
            SceneButton("Colors", menus.minigamesCanvas, SceneNames.SceneName.MinigameBubbles, "click_colors");
            SceneButton("Connections", menus.minigamesCanvas, SceneNames.SceneName.MinigameConnections, "click_connections");
            SceneButton("Sandcastles", menus.minigamesCanvas, SceneNames.SceneName.MinigameSandcastles, "click_sandcastles");
            // The paintshop button is kept because the rotation rect and the score canvas's
            // last-bought image are placed under it.
            LoadSceneOnClickUnderwater paintshop = SceneButton("Paintshop", menus.minigamesCanvas, SceneNames.SceneName.Paintshop, "click_paintshop");
            menus.paintshopRotationCanvas = Rect("PaintshopIcon", paintshop.transform);
            menus.minigamesMenuGoBackButtons = Rect("MinigamesGoBack", topCanvas).gameObject.AddComponent<CanvasGroup>();
            Button("Close", menus.minigamesMenuGoBackButtons.transform);

            // The map's star meter gets isMap true and is tied back to this menu controller.
            ScoreCanvas(true, paintshop.transform).mapUIController = menus;
        }

        /// <summary>
        /// The star meter of a map or a minigame; its last-unlocked image sits on the paintshop button.
        /// </summary>
        public static ScoreCanvasController ScoreCanvas(bool isMap, Transform paintshopButton)
        {
            // Each call creates its own ScoreCanvas. The unlock images and blue cache go under the
            // Unlock group, and the stars under UIStars.
            Canvas canvas = Canvas("ScoreCanvas");
            var score = canvas.gameObject.AddComponent<ScoreCanvasController>();
            score.isMap = isMap;
            score.unlockCanvasGroup = Rect("Unlock", canvas.transform).gameObject.AddComponent<CanvasGroup>();
            Transform unlock = score.unlockCanvasGroup.transform;
            score.filledImage = Object("Fill", unlock).AddComponent<Image>();
            score.imageCurrentProductToUnlock = Object("ProductToUnlock", unlock).AddComponent<Image>();
            score.unlockedProductImage = Object("UnlockedProduct", unlock).AddComponent<Image>();
            score.blueCache = Rect("BlueCache", unlock);
            score.uiStarsParent = Rect("UIStars", canvas.transform);
            // Three UI stars, each with a CanvasGroup, under the stars parent.
            for (int i = 0; i < 3; i++)
                Rect("UIStar" + i, score.uiStarsParent).gameObject.AddComponent<CanvasGroup>();
            score.nothingToUnlockImage = Object("NothingToUnlock", unlock).AddComponent<Image>();
            // The last-bought image is placed under the given paintshop button, not under the
            // score canvas.
            score.paintshopMenuLastProductBoughtRectTransform = Rect("LastProductBought", paintshopButton);
            score.paintshopMenuLastProductBoughtImage = score.paintshopMenuLastProductBoughtRectTransform.gameObject.AddComponent<Image>();
            return score;
        }

        /// <summary>
        /// Adds a scene-loading button with a Lock image child; logging is switched on and the
        /// event name is kept with it.
        /// </summary>
        static LoadSceneOnClickUnderwater SceneButton(string name, Transform parent, SceneNames.SceneName scene, string eventName)
        {
            Button button = Button(name, parent);
            var load = button.gameObject.AddComponent<LoadSceneOnClickUnderwater>();
            load.sceneName = scene;
            load.lockImage = Object("Lock", button.transform).AddComponent<Image>();
            load.logEvent = true;
            load.eventName = eventName;
            return load;
        }
    }
}
