/*
 * Builds the four Underwater minigame scenes (Colors, Connections, Cooking and Sandcastles) from
 * code and registers them, along with the prefabs their controllers later look up by name.
 * Register maps each scene name to a builder and registers two connection shapes, one dish pattern
 * and two sandcastles under the Prefabs folder. Each builder calls SceneBase for the camera,
 * canvas and back button, then Rewards for the star meter and reward spawner, then builds its own
 * objects. It ends by adding the controller and passing it the objects it built. The prefab names
 * given to Shape and Castle are the same strings the Connections and Sandcastles controllers list,
 * so a rename has to be made in both places.
 */
using DORVEVO;
using DORVEVO.Constants;
using SVGImporter;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.U2D;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The Underwater minigames (part G), each opened from a map's minigame menu: Colors (the shark
    /// eats the bubbles of the asked colour), Connections (connect the numbered points), Cooking
    /// (cook the asked number of ingredients) and Sandcastles (fit each piece on its silhouette),
    /// with the shapes, dishes and castles they load.
    /// </summary>
    public static class UnderwaterMinigameScenes
    {
        /// <summary>
        /// Each asset key is this folder plus a subfolder and a file name. The file name without
        /// ".prefab" is the same name passed to Shape, Castle or Engine.Prefab, e.g.
        /// "Connections_Fish".
        /// </summary>
        const string Prefabs = "Underwater/Addressable_Resources/Prefabs/Minigames/";

        /// <summary>
        /// The asset prefabs are built by the calls in this method, when Register runs, not when a
        /// scene opens.
        /// </summary>
        public static void Register()
        {
            // The Colors builder is registered under SceneNames.MinigameBubbles; the scene name
            // and the builder name differ.
            Engine.RegisterScene(SceneNames.MinigameBubbles, BuildColors);
            Engine.RegisterScene(SceneNames.MinigameConnections, BuildConnections);
            Engine.RegisterScene(SceneNames.MinigameCooking, BuildCooking);
            Engine.RegisterScene(SceneNames.MinigameSandCastles, BuildSandcastles);

            // The fish takes four points in the order left, top, right, bottom, which forms a
            // diamond. Shape numbers the points 0 to 3 in this order.
            Assets.Register(Prefabs + "Minigame_Connections/Connections_Fish.prefab", Shape("Connections_Fish",
                new Vector3(-6f, 0f, 0f), new Vector3(0f, 5f, 0f), new Vector3(6f, 0f, 0f), new Vector3(0f, -5f, 0f)));
            // The turtle takes five points, going up the left side, over the top at (0, 7) and
            // down the right side.
            Assets.Register(Prefabs + "Minigame_Connections/Connections_Turtle.prefab", Shape("Connections_Turtle",
                new Vector3(-6f, -4f, 0f), new Vector3(-6f, 3f, 0f), new Vector3(0f, 7f, 0f), new Vector3(6f, 3f, 0f), new Vector3(6f, -4f, 0f)));
            // The cooking pattern prefab is built by Dish, the same method that builds the scene's
            // FishDish.
            Assets.Register(Prefabs + "Minigame_Cooking/Cooking_Default_Pattern.prefab", Engine.Prefab("Cooking_Default_Pattern", go => Dish(go)));
            // The numbers are piece ids. For each id, Castle adds a "silhouette_" sprite and a
            // piece with a matching DecorationElement id. The tower uses ids 1, 2 and 3.
            Assets.Register(Prefabs + "Minigame_Sandcastle/Sandcastle_Tower.prefab", Castle("Sandcastle_Tower", 1, 2, 3));
            // The fort uses ids 4, 3 and 1, so it shares pieces 1 and 3 with the tower but in a
            // different order and position.
            Assets.Register(Prefabs + "Minigame_Sandcastle/Sandcastle_Fort.prefab", Castle("Sandcastle_Fort", 4, 3, 1));
        }

        // ---------------------------------------------------------------- shared

        static Transform SceneBase()
        {
            SceneCamera(12f);
            Canvas canvas = Canvas("MainCanvas");
            // The back button gets a LoadLastMapScene component.
            Button("GoBack", canvas.transform).gameObject.AddComponent<LoadLastMapScene>();
            // The canvas transform is returned so a builder such as BuildCooking can add its own
            // buttons beside GoBack.
            return canvas.transform;
        }

        // The star meter and the reward stars that pop at the given point.
        static MinigameRewardCoinsSpawner Rewards(Vector3 at)
        {
            // The score canvas is placed under a "PaintshopButton" object.
            UnderwaterScenes.ScoreCanvas(false, Object("PaintshopButton").transform);
            Transform popping = Object("PoppingStars").transform;
            // Sets the world position where the reward stars pop; each builder passes its own
            // point.
            popping.position = at;
            // The spawner is given the PoppingStars transform as its pop position.
            return Add<MinigameRewardCoinsSpawner>(Object("RewardStars"), ("m_poppingStarsPosition", popping));
        }

        static MinigameCounter Counter(Transform parent, string code)
        {
            // The counter carries the minigame's code. Colors, Cooking and Sandcastles each create
            // one; BuildConnections creates none.
            var counter = Object("MinigameCounter", parent).AddComponent<MinigameCounter>();
            counter.minigameCode = code;
            return counter;
        }

        /// <summary>
        /// The position is local, so it is relative to the parent when a parent is passed. For
        /// example, the shark's Eye sits at (1.2, 0.6) from the shark.
        /// </summary>
        static GameObject At(string name, Vector3 position, Transform parent = null)
        {
            GameObject go = Object(name, parent);
            go.transform.localPosition = position;
            return go;
        }

        static SpriteRenderer Sprite(GameObject go, string art)
        {
            var renderer = go.AddComponent<SpriteRenderer>();
            // The sprite is looked up by name through UnderwaterScenes.Art.
            renderer.sprite = UnderwaterScenes.Art(art);
            return renderer;
        }

        static SVGAsset Svg(string name)
        {
            // Creates an SVG asset in memory that carries only its name; the shark's default and
            // open-mouth looks are given this way.
            var asset = ScriptableObject.CreateInstance<SVGAsset>();
            asset.name = name;
            return asset;
        }

        // A hint finger that is its own group, with its trail.
        static SpriteRenderer Finger(out TrailRenderer trail)
        {
            // The finger object is both the group and the renderer: builders pass
            // finger.gameObject as tutorialGroup. The trail is a child, so it moves with the
            // finger.
            GameObject finger = Object("TutorialFinger");
            trail = Object("Trail", finger.transform).AddComponent<TrailRenderer>();
            return finger.AddComponent<SpriteRenderer>();
        }

        // ---------------------------------------------------------------- Colors

        static readonly MinigameBubblesControllerV2.BubbleColors[] BubbleColors =
        {
            Colour("red", new Color32(220, 40, 40, 255), 0f),
            Colour("blue", new Color32(40, 90, 220, 255), 0.6f),
            Colour("yellow", new Color32(240, 210, 40, 255), 0.15f),
            Colour("green", new Color32(40, 180, 70, 255), 0.35f),
        };

        /// <summary>
        /// Stain and shark colours are the same. The details colour is halfway to white: red (220,
        /// 40, 40) gives about (238, 148, 148).
        /// </summary>
        static MinigameBubblesControllerV2.BubbleColors Colour(string id, Color32 stain, float hue) => new MinigameBubblesControllerV2.BubbleColors
        {
            id = id, stainColor = stain, sharkColor = stain, sharkColorDetails = Color.Lerp(stain, Color.white, 0.5f), hue = hue,
        };

        static void BuildColors()
        {
            SceneBase();
            MinigameRewardCoinsSpawner coins = Rewards(new Vector3(0f, -8f, 0f));
            GameObject go = Object("MinigameColorsController");

            // The shark starts at the left edge, at x = -14, with a collider of radius 2 on its
            // body.
            GameObject shark = At("Shark", new Vector3(-14f, 0f, 0f));
            GameObject body = Object("Body", shark.transform);
            var sharkRenderer = body.AddComponent<SVGRenderer>();
            body.AddComponent<CircleCollider2D>().radius = 2f;
            var sharkColors = body.AddComponent<SVGColorSubstitution>();
            // Only the two grey source colours are set. No replacement colour is set here, so each
            // TwoColors holds just the colour to look for.
            sharkColors.ColorsToChange = new[]
            {
                new SVGColorSubstitution.TwoColors { originalColor = new Color32(120, 120, 120, 255) },
                new SVGColorSubstitution.TwoColors { originalColor = new Color32(200, 200, 200, 255) },
            };
            // The fin is the shark's extra SVG, passed in m_sharkExtraSvgs next to the body
            // renderer.
            var fin = Object("Fin", shark.transform).AddComponent<SVGRenderer>();
            Transform eye = At("Eye", new Vector3(1.2f, 0.6f, 0f), shark.transform).transform;

            // The thought dots go from (-1.5, -2) to (-0.5, -1) to (0.5, 0), rising toward the
            // requested stain at (2, 1) relative to the bubbles' parent.
            Transform thinking = At("ThinkingBubbles", new Vector3(-14f, 7f, 0f)).transform;
            for (int i = 0; i < 3; i++)
                At("Thought" + i, new Vector3(-1.5f + i, -2f + i, 0f), thinking).AddComponent<SVGRenderer>();
            var stain = At("RequestedStain", new Vector3(2f, 1f, 0f), thinking).AddComponent<SVGRenderer>();

            // The five bubble spots run x = -4, 0.5, 5, 9.5, 14, with y alternating between 4 and
            // -4.
            var bubbles = new MinigameBubbleSpawned[5];
            for (int i = 0; i < bubbles.Length; i++)
                bubbles[i] = ColorBubble(i, new Vector3(-4f + 4.5f * i, i % 2 == 0 ? 4f : -4f, 0f));

            GameObject tutorial = Object("Tutorial");
            // This tutorial group holds only the finger, with no trail, unlike Connections and
            // Sandcastles, which use Finger.
            var finger = Object("Finger", tutorial.transform).AddComponent<SpriteRenderer>();

            // A decorative bubble that starts at the lower left and moves with
            // BubbleTweenMovement.
            GameObject drift = At("DriftingBubble", new Vector3(-18f, -8f, 0f));
            Sprite(drift, "bubble");
            drift.AddComponent<BubbleTweenMovement>();

            // The sound keys share this prefix; the bite sound has two variants.
            const string sound = "minigames/colors/minigame_colors_";
            // firstBubbleColors has one entry per bubble (five). Every entry is an id in
            // BubbleColors, and the first requested colour, red, appears twice in it.
            Add<MinigameBubblesControllerV2>(go, ("coinsSpawner", coins), ("minigameCounter", Counter(go.transform, "minigame_colors")),
                ("m_minigameAtlas", new SpriteAtlas { name = "minigame_colors" }), ("requestedSpritesNames", new[] { "stain_round", "stain_star" }),
                ("m_shark", shark), ("m_sharkRenderer", sharkRenderer), ("m_sharkExtraSvgs", new[] { fin }), ("m_sharkColors", sharkColors),
                ("m_sharkSVG_default", Svg("shark_default")), ("m_sharkSVG_openMouth", Svg("shark_open_mouth")),
                ("m_sharkEye", eye), ("m_sharkEyeForce", 0.3f), ("m_thinkingBubbles", thinking), ("m_requestedSpriteRenderer", stain),
                ("m_bubbles", bubbles), ("colors", BubbleColors),
                ("m_soundCorrectClick", sound + "correct"), ("m_soundIncorrectClick", sound + "incorrect"),
                ("m_soundGameFinished", sound + "finished"), ("m_soundFallingObject", sound + "falling"),
                ("m_soundsSharkBite", new[] { sound + "bite_1", sound + "bite_2" }),
                ("firstColorRequested", "red"), ("firstBubbleColors", new[] { "red", "blue", "red", "yellow", "green" }),
                ("tutorialGroup", tutorial), ("tutorialFinger", finger));
        }

        // A bubble bobbing on its spot, with its inside object (hue-tinted, falls when popped) and its spark burst.
        static MinigameBubbleSpawned ColorBubble(int index, Vector3 position)
        {
            // The bubble sits under its own spot object, which holds the position, so the bubble's
            // local transform starts at zero.
            GameObject go = Object("Bubble" + index, At("BubbleSpot" + index, position).transform);
            var bubble = Sprite(go, "bubble");
            // The bubble's collider has radius 1.2.
            go.AddComponent<CircleCollider2D>().radius = 1.2f;
            Add<WaveSineMovement>(go, ("movementAmplitude", 0.3f), ("movementFrequency", 1f), ("updateOnPlayerDistance", false));
            GameObject inside = Object("Inside", go.transform);
            var insideRenderer = inside.AddComponent<SpriteRenderer>();
            // The inside sprite gets a HueSpriteController; the hue values in BubbleColors are the
            // tints meant for it.
            inside.AddComponent<HueSpriteController>();
            GameObject sparks = Object("Sparks", go.transform);
            sparks.AddComponent<ParticleSystem>();
            // The sparks object has both a ParticleSystem and the SparkParticles component, which
            // is passed to the bubble.
            return Add<MinigameBubbleSpawned>(go, ("bubbleRenderer", bubble), ("insideObjectRenderer", insideRenderer),
                ("m_sparks", sparks.AddComponent<SparkParticles>()));
        }

        // ---------------------------------------------------------------- Connections

        static void BuildConnections()
        {
            SceneBase();
            MinigameRewardCoinsSpawner coins = Rewards(new Vector3(0f, -6f, 0f));
            GameObject go = Object("MinigameConnectionsController");
            // The outline marks the selected number with both a sprite and a particle system.
            GameObject outline = Object("SelectedNumberOutline", go.transform);
            outline.AddComponent<SpriteRenderer>();
            outline.AddComponent<ParticleSystem>();
            var background = Object("Background", go.transform).AddComponent<SpriteRenderer>();
            // The background is drawn at 80% opacity over whatever is behind it.
            background.color = new Color(1f, 1f, 1f, 0.8f);
            SpriteRenderer finger = Finger(out TrailRenderer trail);

            const string sound = "minigames/connections/minigame_connections_";
            // Each group id lists one prefab by the exact name registered in Register.
            Add<MinigameConnectionsController>(go, ("selectedNumberOutline", outline.transform), ("coinsSpawner", coins),
                ("connectionShapeGroups", new[]
                {
                    new MinigameConnectionsController.ConnectionShapes { id = "fish", shapesFromResources = new[] { "Connections_Fish" } },
                    new MinigameConnectionsController.ConnectionShapes { id = "turtle", shapesFromResources = new[] { "Connections_Turtle" } },
                }),
                ("background", background), ("soundCorrect", sound + "correct"), ("soundIncorrect", sound + "incorrect"),
                ("soundEnding", sound + "ending"), ("soundFinalTween", sound + "final_tween"),
                ("tutorialGroup", finger.gameObject), ("tutorialFinger", finger), ("tutorialTrail", trail));
        }

        // A shape to connect: its numbered points in order, the line, and the hidden creature it reveals.
        static GameObject Shape(string name, params Vector3[] positions) => Engine.Prefab(name, go =>
        {
            // The line holds one position more than there are points: five for the fish's four
            // points.
            var line = Object("Line", go.transform).AddComponent<LineRenderer>();
            line.positionCount = positions.Length + 1;
            Transform parent = Object("Points", go.transform).transform;
            // Each ConnectionsPoint gets its index in the order the positions were given, and a
            // child "number_i" renderer for its number.
            var points = new ConnectionsPoint[positions.Length];
            for (int i = 0; i < points.Length; i++)
            {
                GameObject point = At("Point" + i, positions[i], parent);
                point.AddComponent<SVGRenderer>();
                points[i] = point.AddComponent<ConnectionsPoint>();
                points[i].index = i;
                points[i].number = Object("number_" + i, point.transform).AddComponent<SVGRenderer>();
            }
            // The creature's sprite is the prefab name in lower case, e.g. "connections_fish". Its
            // renderer is the one the cone mask controls.
            GameObject creature = Object("Creature", go.transform);
            var mask = creature.AddComponent<SpriteConeMaskController>();
            mask.rend = Sprite(creature, name.ToLower());
            // Nine number colours: red rises by 0.08 per step while green falls by 0.08, with blue
            // fixed. Index 0 is (0.2, 0.9, 0.5) and index 8 is (0.84, 0.26, 0.5).
            var colors = new Color[9];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = new Color(0.2f + 0.08f * i, 0.9f - 0.08f * i, 0.5f);
            // The line and the points both use the Effects sorting layer.
            Add<ConnectPointsCreator>(go, ("numberColors", colors), ("pointsParent", parent), ("lineRenderer", line), ("points", points),
                ("shaderController", mask), ("lineSortingLayer", Layers.SortingLayer.Effects), ("pointsSortingLayer", Layers.SortingLayer.Effects));
        });

        // ---------------------------------------------------------------- Cooking

        static void BuildCooking()
        {
            // The reset button is parented to the canvas that SceneBase returns.
            Button reset = Button("ResetButton", SceneBase());
            MinigameRewardCoinsSpawner coins = Rewards(new Vector3(0f, 2f, 0f));
            GameObject go = Object("MinigameCookingController");

            GameObject pot = At("CookingPot", new Vector3(0f, -5f, 0f));
            pot.AddComponent<SVGRenderer>();
            // The pot at (0, -5) has a collider of radius 3.
            pot.AddComponent<CircleCollider2D>().radius = 3f;
            var entered = Object("IngredientEntered", pot.transform).AddComponent<ParticleSystem>();
            Transform final = At("IngredientsFinalPosition", new Vector3(0f, -3f, 0f)).transform;
            Transform soup = At("Soup", new Vector3(0f, -5f, 0f)).transform;
            // There are seven soup renderers, the most any slot set holds. Each has a
            // SetMaterialOffset that acts on "_MainTex".
            for (int i = 0; i < 7; i++)
            {
                GameObject slot = Object("Soup" + i, soup);
                slot.AddComponent<SpriteRenderer>();
                Add<SetMaterialOffset>(slot, ("m_textureName", "_MainTex"));
            }
            // Entry n - 3 holds the n slots for n = 3 to 7, spread evenly from x = -2 to 2 and
            // scaled by 3/n. For n = 3 this gives -2, 0, 2 at scale 1; for n = 5, -2, -1, 0, 1, 2
            // at scale 0.6.
            var slotsByNumber = new Transform[5];
            Transform slots = At("SoupSlots", new Vector3(0f, -5f, 0f)).transform;
            for (int n = 3; n <= 7; n++)
            {
                slotsByNumber[n - 3] = Object("SoupSlots" + n, slots).transform;
                for (int i = 0; i < n; i++)
                    At("Slot" + i, new Vector3(-2f + 4f * i / (n - 1), 0f, 0f), slotsByNumber[n - 3]).transform.localScale = Vector3.one * (3f / n);
            }
            // This adds one side-number renderer per count from 3 to 7, each under its own "Side"
            // + n object.
            Transform sideNumbers = Object("SideNumbers", pot.transform).transform;
            for (int n = 3; n <= 7; n++)
                Object("Number", Object("Side" + n, sideNumbers).transform).AddComponent<SVGRenderer>();

            // The chef stands at the right, at x = 12. Its skeleton animation plays the clip names
            // given to the controller.
            GameObject chef = At("Chef", new Vector3(12f, 0f, 0f));
            chef.AddComponent<CircleCollider2D>().radius = 3f;
            var skeleton = Object("skeleton_animation", chef.transform).AddComponent<SkeletonAnimation>();
            Transform eat = At("EatPosition", new Vector3(0f, 2f, 0f), chef.transform).transform;
            Transform thinking = At("ThinkingBubbles", new Vector3(-3f, 6f, 0f), chef.transform).transform;
            for (int i = 0; i < 3; i++)
                At("Thought" + i, new Vector3(i, i, 0f), thinking).AddComponent<SVGRenderer>();
            var chefNumber = At("ChefNumber", new Vector3(0f, 8f, 0f), chef.transform).AddComponent<SVGRenderer>();
            // There are eight number resource paths, "Textures/Numbers/0" through
            // "Textures/Numbers/7".
            var numbers = new string[8];
            for (int n = 0; n < numbers.Length; n++)
                numbers[n] = "Textures/Numbers/" + n;

            // The final burst: two one-second systems that wait for Explosion.Play.
            GameObject burst = At("FinalCookBurst", new Vector3(0f, 0f, 0f));
            // The systems are added while the burst is inactive, so neither can start before
            // playOnAwake is cleared below.
            burst.SetActive(false);
            foreach (string part in new[] { "Bubbles", "Stars" })
            {
                // MainModule is a struct, but in Unity it is a handle to the system, so setting it
                // through the copy still changes the system.
                ParticleSystem.MainModule main = Object(part, burst.transform).AddComponent<ParticleSystem>().main;
                main.playOnAwake = false;
                main.loop = false;
                main.duration = 1f;
            }
            burst.SetActive(true);

            // The fish dish is built in the scene; only the Fish ingredient gets a dish, and Shell
            // and Seaweed pass null.
            GameObject fishDish = Object("FishDish");
            Dish(fishDish);

            const string sound = "minigames/cooking/minigame_cooking_";
            SpriteRenderer finger = Object("TutorialFinger").AddComponent<SpriteRenderer>();
            // The hint path runs from (-16, 0), the Shell ingredient's shelf spot, to (0, -4),
            // just above the pot.
            GameObject path = Object("TutorialPath");
            var curve = path.AddComponent<BezierCurves.BezierCurve3D>();
            curve.AddKeyPoint(new Vector3(-16f, 0f, 0f));
            curve.AddKeyPoint(new Vector3(0f, -4f, 0f));
            // The finger keeps its local pose under the path, because SetParent is called with
            // worldPositionStays set to false.
            finger.transform.SetParent(path.transform, false);
            // The finger follows the curve in 0.5 seconds, forward only, without turning along the
            // curve.
            var follower = Add<FollowBezierCurve>(finger.gameObject, ("bezier", curve), ("useFastAnimation", true), ("bezierFollowTime", 0.5f),
                ("spriteRend", finger), ("rotateAlongCurve", false), ("alwaysForward", true), ("updateOnlyOnPlayerDistance", false));
            // The finger starts hidden; the controller gets both the finger and its follower.
            finger.gameObject.SetActive(false);

            // The ingredient, sound and animation names are passed as strings. They must match the
            // sprites, sounds and Spine clip names.
            Add<MinigameCookingController>(go, ("minigameCounter", Counter(go.transform, "minigame_cooking")), ("cookingPot", pot.transform),
                ("ingredientsFinalPosition", final), ("coinsSpawner", coins), ("chef", chef.transform), ("chefEatPosition", eat),
                ("particles_IngredientEntered", entered), ("particlesFinalCook", burst.AddComponent<Explosion>()),
                ("thinkingBubblesParent", thinking), ("resetButton", reset), ("chefNumberSprite", chefNumber), ("numberResources", numbers),
                ("middlePointPositions", new[] { At("Middle0", new Vector3(-6f, 6f, 0f)).transform, At("Middle1", new Vector3(-4f, 8f, 0f)).transform }),
                ("skeletonAnimation", skeleton), ("idleBaseAnim", "idle"), ("idleIngredientSelectedAnim", "idle_ingredient_selected"),
                ("idleIngredientOnChefAnim", "idle_ingredient_on_chef"), ("idleIngredientOnPotAnim", "idle_ingredient_on_pot"),
                ("actionIngredientToPotAnim", "action_ingredient_to_pot"), ("actionIngredientToChefAnim", "action_ingredient_to_chef"),
                ("actionEndingAnim", "action_ending"),
                ("soupMaterialsParent", soup), ("soupLateralNumbersParent", sideNumbers), ("soupMaterialsPositionsAndScalesByNumber", slotsByNumber),
                ("ingredients", new[]
                {
                    Ingredient("Fish", new Vector3(-16f, 6f, 0f), new Color(1f, 0.5f, 0.2f), new Color(1f, 0.8f, 0.4f), fishDish.GetComponent<MinigameCookingResult>()),
                    Ingredient("Shell", new Vector3(-16f, 0f, 0f), new Color(1f, 0.7f, 0.8f), new Color(0.9f, 0.9f, 0.8f), null),
                    Ingredient("Seaweed", new Vector3(-16f, -6f, 0f), new Color(0.2f, 0.6f, 0.3f), new Color(0.5f, 0.8f, 0.3f), null),
                }),
                ("soundCauldronRattle", sound + "cauldron_rattle"), ("soundCauldronRattleEnd", sound + "cauldron_rattle_end"),
                ("soundIngredientFalling", sound + "ingredient_falling"), ("soundsSplash", new[] { sound + "splash" }),
                ("soundIngredientPlacingToPot", sound + "ingredient_to_pot"), ("soundsBubbles", new[] { sound + "bubbles" }),
                ("soundDishAppereance", sound + "dish_appearance"), ("soundDishDiscard", sound + "dish_discard"), ("soundCrabEating", sound + "crab_eating"),
                ("soundThinkingBubbles", new[] { sound + "thinking_1", sound + "thinking_2", sound + "thinking_3" }),
                ("finger", finger), ("bezierFollower", follower));
        }

        // An ingredient on the shelf, the copy the finger carries, and the dish it makes when it leads.
        static MinigameCookingController.Ingredient Ingredient(string name, Vector3 position, Color color1, Color color2, MinigameCookingResult dish)
        {
            // The shelf object is where the ingredient is picked; its collider has radius 1.5.
            GameObject shelf = At(name, position);
            Sprite(shelf, "ingredient_" + name.ToLower());
            shelf.AddComponent<CircleCollider2D>().radius = 1.5f;
            // This builds the prefab copy of the ingredient, with the same sprite and a kinematic
            // Rigidbody2D.
            GameObject carried = Engine.Prefab(name + "_Spawned", go =>
            {
                Sprite(go, "ingredient_" + name.ToLower());
                go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            });
            return new MinigameCookingController.Ingredient
            {
                name = name, transform = shelf.transform, material = new Material(Shader.Find("Sprites/Soup")) { name = "soup_" + name.ToLower() },
                ingredientPrefab = carried, cookingResult = dish, color1 = color1, color2 = color2,
            };
        }

        // A finished dish: its background, the dish shape in two colours and the pattern slots.
        static MinigameCookingResult Dish(GameObject go)
        {
            var background = Sprite(Object("Background", go.transform), "dish_background");
            // The dish background starts fully transparent.
            background.color = new Color(0f, 0f, 0f, 0f);
            Transform dish = Object("Dish", go.transform).transform;
            // The dish shape takes color1 and its Rim child takes color2.
            var shape = dish.gameObject.AddComponent<SVGRenderer>();
            var rim = Object("Rim", dish).AddComponent<SVGRenderer>();
            Transform pattern = Object("Pattern", dish).transform;
            // Four pattern slots run from x = -1.5 to 1.5.
            for (int i = 0; i < 4; i++)
                At("Pattern" + i, new Vector3(-1.5f + i, 0f, 0f), pattern);
            // The tween parent is the Dish child, which holds the shape, rim and pattern but not
            // the background.
            return Add<MinigameCookingResult>(go, ("tweenParent", dish), ("baseSprite", shape), ("patternParent", pattern), ("background", background),
                ("color1SVGRenderers", new[] { shape }), ("color2SVGRenderers", new[] { rim }));
        }

        // ---------------------------------------------------------------- Sandcastles

        static void BuildSandcastles()
        {
            SceneBase();
            // The reward stars pop at (0, 4).
            MinigameRewardCoinsSpawner coins = Rewards(new Vector3(0f, 4f, 0f));
            GameObject go = Object("MinigameSandcastlesController");
            // Three slots run along y = -8 at x = -8, 0 and 8.
            var positions = new Transform[3];
            for (int i = 0; i < positions.Length; i++)
                positions[i] = At("Slot" + i, new Vector3(-8f + 8f * i, -8f, 0f)).transform;
            // The four decoy pieces use ids 1 to 4 and are named Decoy1 to Decoy4. They sit at x =
            // 50, far to the right of the other objects.
            var decoys = new Transform[4];
            for (int i = 0; i < decoys.Length; i++)
                decoys[i] = Piece(At("Decoy" + (i + 1), new Vector3(50f, 0f, 0f)), i + 1).transform;
            // The stars' Spine animation uses the skins "gold" and "silver".
            var stars = Object("Stars", go.transform).AddComponent<SkeletonAnimation>();
            SpriteRenderer finger = Finger(out TrailRenderer trail);

            GameObject details = At("SharkDetails", new Vector3(16f, -9f, 0f));
            GameObject fin = Object("Fin", details.transform);
            Sprite(fin, "shark_fin");
            fin.AddComponent<CircleCollider2D>().radius = 1f;
            // The shark fin sits at the lower right and has a collider of radius 1.
            fin.AddComponent<SharkDetailSandcastlesMinigame>();

            const string sound = "minigames/sandcastles/minigame_sandcastles_";
            // There are three hue entries for the three slots.
            Add<MinigameSandcastlesController>(go, ("hueValues", new[]
                {
                    new MinigameSandcastlesController.HueControls(0.05f, 1f, 0f),
                    new MinigameSandcastlesController.HueControls(0.5f, 1f, 0f),
                    new MinigameSandcastlesController.HueControls(0.8f, 1f, 0f),
                }),
                ("minigameCounter", Counter(go.transform, "minigame_sandcastles")), ("coinsSpawner", coins),
                ("sandcastlesFromResources", new[] { "Sandcastle_Tower", "Sandcastle_Fort" }), ("positions", positions), ("randomObjects", decoys),
                ("stars_animation", stars), ("animationIdle", "idle"), ("animationAction", "action"), ("animationSkins", new[] { "gold", "silver" }),
                ("m_soundGameFinished", sound + "finished"), ("m_soundSandcastleConstruction", sound + "construction"),
                ("m_soundSandcastleDeconstruction", sound + "deconstruction"), ("m_soundShapeAppereance", sound + "shape_appearance"),
                ("m_soundGrabShape", sound + "grab_shape"), ("m_soundCorrectShape", sound + "correct_shape"),
                ("m_soundsWrongShape", new[] { sound + "wrong_shape" }),
                ("m_shoundShapeAppereancePitches", new[] { 1f, 1.1f, 1.2f }), ("m_soundGrabShapePitches", new[] { 1f, 1.1f }),
                ("m_soundCorrectShapePitches", new[] { 1f, 1.2f }),
                ("tutorialGroup", finger.gameObject), ("tutorialFinger", finger), ("tutorialTrail", trail));
        }

        // A sand piece that can be grabbed: its sprite takes a hue, its id names its shape.
        static GameObject Piece(GameObject go, int id)
        {
            // The same id chooses the piece's sprite, "sand_piece_" + id, and its
            // DecorationElement id. It matches the "silhouette_" + id sprite that Castle uses.
            Sprite(go, "sand_piece_" + id);
            go.AddComponent<HueSpriteController>();
            go.AddComponent<CircleCollider2D>().radius = 1f;
            // The piece's DecorationElement id is the number that ties it to its silhouette.
            go.AddComponent<DecorationElement>().id = id;
            return go;
        }

        // A castle: the sand body, a silhouette per block and the piece that fits it.
        static GameObject Castle(string name, params int[] pieces) => Engine.Prefab(name, go =>
        {
            // The castle body's sprite is the prefab name in lower case, e.g. "sandcastle_tower".
            Transform body = Object("Castle", go.transform).transform;
            Sprite(body.gameObject, name.ToLower());
            Transform silhouettes = Object("Silhouettes", go.transform).transform;
            Transform decors = Object("Decorations", go.transform).transform;
            for (int i = 0; i < pieces.Length; i++)
            {
                // Silhouettes sit at x = -4, 0, 4 and so on. The second one is raised to y = 6 and
                // the rest sit at 2; for the tower this puts id 2 on top.
                Sprite(At("Silhouette" + i, new Vector3(-4f + 4f * i, i == 1 ? 6f : 2f, 0f), silhouettes), "silhouette_" + pieces[i]);
                // The piece is created under Decorations with no position set.
                Piece(Object("Piece" + i, decors), pieces[i]);
            }
            // The decorator gets the body as its tween parent, plus the silhouette and decoration
            // groups.
            Add<SandcastleDecorator>(go, ("m_tweenParent", body), ("m_silhouettesParent", silhouettes), ("m_decorsParent", decors));
        });
    }
}
