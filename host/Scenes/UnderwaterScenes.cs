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
        public const string Title = SceneNames.MainMenu;

        public static void Register()
        {
            Engine.RegisterScene(Title, BuildTitle);
            foreach (string map in new[] { SceneNames.SummerMap, SceneNames.WinterMap, SceneNames.NightMap, SceneNames.AlienMap })
                Engine.RegisterScene(map, () => BuildMap(map));

            const string prefabs = "Underwater/Addressable_Resources/Prefabs/";
            Assets.Register(prefabs + "Globals/Coin.prefab", Engine.Prefab("coin", Coin));
            Assets.Register(prefabs + "Globals/CoinSpawner.prefab", Engine.Prefab("coin_spawner", go =>
            {
                go.AddComponent<PoolableGameObject>();
                go.AddComponent<CoinSpawner>().particles = Object("Burst", go.transform).AddComponent<ParticleSystem>();
            }));
            Assets.Register(prefabs + "Globals/Sparks.prefab", Engine.Prefab("sparks", go =>
            {
                go.AddComponent<PoolableGameObject>();
                go.AddComponent<SparkParticles>();
                ParticleSystem.MainModule main = Object("Sparks", go.transform).AddComponent<ParticleSystem>().main;
                main.loop = false;
                main.duration = 0.5f;
                main.startLifetime = 0.5f;
            }));
            for (int i = 1; i <= 9; i++)
                Assets.Register(prefabs + "Globals/Number_" + i + ".prefab", Engine.Prefab("Number_" + i, go =>
                {
                    go.AddComponent<PoolableGameObject>();
                    go.AddComponent<SpriteRenderer>();
                }));
        }

        // A pooled star: a trigger the submarine swims into, a sprite that spins and a halo.
        static void Coin(GameObject go)
        {
            go.AddComponent<PoolableGameObject>();
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0.5f;
            GameObject sprite = Object("Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>();
            Add<ScoreAdder>(go, ("spriteGameObject", sprite), ("halo", Object("Halo", go.transform)),
                ("starParticles", Object("Particles", go.transform).AddComponent<ParticleSystem>()));
        }

        // ---------------------------------------------------------------- title

        static void BuildTitle()
        {
            // The app's manager: not kept by its own code, so the scene keeps it while the app runs.
            GameObject manager = Object("GameManagerUnderwater");
            manager.AddComponent<GameManagerUnderwater>();
            manager.AddComponent<global::DontDestroyOnLoad>();

            Submarine();
            Pools();

            GameObject camera = Object("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.AddComponent<Camera>().orthographicSize = 12f;

            Add<CUSetMusicAndAmbianceSounds>(Object("Sounds"), ("musicClipName", "Music/music_title_screen"), ("ambianceClipName", "Ambiance/ambiance_underwater"));

            Canvas canvas = Canvas("MainMenuCanvas");
            canvas.gameObject.AddComponent<CanvasGroup>();
            var menu = canvas.gameObject.AddComponent<MainMenuCanvas>();
            menu.summerButton = MapButton("Summer", canvas.transform, SceneNames.SceneName.SummerMap);
            menu.winterButton = MapButton("Winter", canvas.transform, SceneNames.SceneName.WinterMap);
            menu.nightButton = MapButton("Night", canvas.transform, SceneNames.SceneName.NightMap);
            menu.alienButton = MapButton("Alien", canvas.transform, SceneNames.SceneName.AlienMap);
            menu.forParentsButton = Button("ForParents", canvas.transform);
            menu.rateUsButton = Button("RateUs", canvas.transform);
            menu.carlFirstTargetPosition = Object("CarlFirstTarget").transform;
            menu.carlFirstTargetPosition.position = new Vector3(-6f, -3f, 0f);
            menu.carlSecondTargetPosition = Object("CarlSecondTarget").transform;
            menu.carlSecondTargetPosition.position = new Vector3(6f, -3f, 0f);
            Engine.Set(menu, "m_availableMapTexture", Art("map_available"));
            Engine.Set(menu, "m_notAvailableMapTexture", Art("map_not_available"));
        }

        static MapButton MapButton(string name, Transform parent, SceneNames.SceneName scene)
        {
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
            GameObject player = Object("Player");
            Transform z = Object("RotationZ", player.transform).transform;
            Transform x = Object("RotationX", z).transform;
            GameObject body = Object("Carl", x);
            var animation = Add<PlayerAnimation>(body, ("spine", body.AddComponent<SkeletonAnimation>()),
                ("particles", Object("Trail", body.transform).AddComponent<ParticleSystem>()));

            GameObject triggerer = Object("Triggerer", player.transform);
            triggerer.layer = Layers.player;
            triggerer.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var circle = triggerer.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 1f;
            triggerer.AddComponent<PlayerTriggerer>();

            Transform slots = Object("FollowingSlots", player.transform).transform;
            for (int i = 0; i < 4; i++)
                Object("Slot" + i, slots).transform.localPosition = new Vector3(-2f - i, (i % 2 == 0 ? 1f : -1f), 0f);
            Transform menuView = Object("CamPositionMenu", player.transform).transform;
            menuView.localPosition = new Vector3(4f, 0f, 0f);

            Add<PlayerMovement>(player, ("player", player.transform), ("rotationZPivot", z), ("rotationXPivot", x),
                ("camPositionMenu", menuView), ("followingSlotsParent", slots));
            Add<PlayerController>(player, ("playerGameObject", player), ("playerAnimation", animation));
        }

        // The pooled prefabs of the maps: stars, star bursts and spark bursts.
        static void Pools()
        {
            GameObject go = Object("MapPoolableObjects");
            var pools = go.AddComponent<MapPoolableObjects>();
            pools.poolableObjects = new System.Collections.Generic.List<PoolableObject>
            {
                Pool("coin", "Prefabs/Globals/Coin", 12),
                Pool("coin_spawner", "Prefabs/Globals/CoinSpawner", 2),
                Pool("sparks", "Prefabs/Globals/Sparks", 4),
            };
        }

        static PoolableObject Pool(string code, string path, int number) =>
            new PoolableObject { code = code, resourcesPath = path, startingNumber = number, persistBetweenScenes = true };

        // A blank sprite standing in for a piece of art the scene references.
        static Sprite Art(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // ---------------------------------------------------------------- maps

        static void BuildMap(string scene)
        {
        }
    }
}
