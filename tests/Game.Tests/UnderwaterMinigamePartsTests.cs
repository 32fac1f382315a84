/*
 * Covers minigame pieces that are built into a scene in code through Engine.RegisterScene, Build
 * and Assets.Register. Two helpers, OpenAnemones and OpenCustomization, load their scenes through
 * ScenesManager; the castle and point tests use Engine.StartScene instead. Controller fields are
 * filled by name through Build.Add's name/value pairs and read back with Engine.Get, so the tests
 * depend on those field names. Bubble assembles the parts a MinigameBubbleSpawned is given here,
 * and Drag moves a held pointer between two world points in 20 frames. The tests check the anemone
 * requests and bubbles, the customization palette's placing, flinging, sinking and reset, the
 * castle's _YClip values, and ConnectionsPoint's collider and number.
 */
using System.Linq;
using DORVEVO;
using ELLEDEX;
using Host;
using Spine.Unity;
using SVGImporter;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.U2D;
using UnityPooler;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Minigame parts no scene name opens: the anemones game, the castle clip shader and the
    /// connection point tool, built into a scene by the test.
    /// </summary>
    public class UnderwaterMinigamePartsTests : GameTest
    {
        /// <summary>
        /// Adds a SpriteRenderer, a CircleCollider2D and an "Inside" child carrying a
        /// HueSpriteController before adding MinigameBubbleSpawned, so those parts already exist
        /// when it is added. It is used both for the registered bubble prefab and for the
        /// controller's single m_bubbleWithObject.
        /// </summary>
        static MinigameBubbleSpawned Bubble(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>();
            GameObject inside = new GameObject("Inside");
            inside.transform.SetParent(go.transform, false);
            inside.AddComponent<HueSpriteController>();
            return go.AddComponent<MinigameBubbleSpawned>();
        }

        /// <summary>
        /// Registers the bubble and explosion prefabs at their asset paths, then defines a scene
        /// with a size-12 camera. Under ThinkingBubbles it places three SVG thought renderers and a
        /// hue-controlled requested sprite, and it adds three tappable anemones.
        /// </summary>
        MinigameAnemonesController OpenAnemones()
        {
            Assets.Register("Prefabs/Minigames/Minigame_Bubbles/SpawnedBubble", Engine.Prefab("SpawnedBubble", go => Bubble(go)));
            Assets.Register("Prefabs/Minigames/Bubble_Explosion", Engine.Prefab("Bubble_Explosion", go => go.AddComponent<SparkParticles>()));
            Engine.RegisterScene("Anemones", () =>
            {
                Build.SceneCamera(12f);
                Transform thinking = new GameObject("ThinkingBubbles").transform;
                for (int i = 0; i < 3; i++)
                    Build.Object("Thought" + i, thinking).AddComponent<SVGRenderer>();
                var requested = Build.Object("Requested", thinking).AddComponent<SpriteRenderer>();
                requested.gameObject.AddComponent<HueSpriteController>();
                // Each anemone gets x -8 + 8i on y -9, so the anemones sit at -8, 0 and 8 with
                // hues 0, 0.3 and 0.6 and names anemone_0 to anemone_2.
                var anemones = new[] { 0f, 0.3f, 0.6f }.Select((hue, i) =>
                {
                    GameObject anemone = new GameObject("Anemone" + i);
                    anemone.transform.position = new Vector3(-8f + 8f * i, -9f, 0f);
                    return new MinigameAnemonesController.AnemoneClickable
                    {
                        name = "anemone_" + i, collider = anemone.AddComponent<CircleCollider2D>(), animation = anemone.AddComponent<SkeletonAnimation>(),
                        idleAnimation = "idle", actionAnimation = "action", hue = hue,
                    };
                }).ToArray();
                // The atlas is empty and requestedSpritesNames is {"shell", "star"}, so the
                // requested sprite's name must come from that list.
                Build.Add<MinigameAnemonesController>(new GameObject("MinigameAnemonesController"),
                    ("m_minigameAtlas", new SpriteAtlas()), ("requestedSpritesNames", new[] { "shell", "star" }), ("m_shark", new GameObject("Shark")),
                    ("m_thinkingBubbles", thinking), ("m_requestedSpriteRenderer", requested), ("m_bubbleWithObject", Bubble(new GameObject("BubbleWithObject"))),
                    ("anemones", anemones));
            });
            // StartGame runs before the load. The helper then waits up to 5 s until the scene is
            // current and no fade is running, so taps are not lost during the fade.
            StartGame();
            ScenesManager.Instance.FadeAndLoadScene("Anemones", false);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "Anemones" && !ScenesManager.Instance.IsFading, 5f));
            return Find<MinigameAnemonesController>();
        }

        [Fact]
        public void AnemonesAskForAColourAndGrowABubbleAboveEachTappedOne()
        {
            MinigameAnemonesController game = OpenAnemones();
            Engine.Run(2.5f);
            // After 2.5 s a request is active: m_requestedId must match exactly one anemone's
            // name. The requested sprite takes that anemone's hue, and all three thought bubbles
            // must be fully opaque.
            var anemones = (MinigameAnemonesController.AnemoneClickable[])Engine.Get(game, "anemones");
            var requestedId = (string)Engine.Get(game, "m_requestedId");
            MinigameAnemonesController.AnemoneClickable asked = anemones.Single(a => a.name == requestedId);
            var requested = (SpriteRenderer)Engine.Get(game, "m_requestedSpriteRenderer");
            Assert.Contains(requested.sprite.name, new[] { "shell", "star" });
            Assert.Equal(asked.hue, requested.GetComponent<HueSpriteController>().hue);
            Assert.All(((Transform)Engine.Get(game, "m_thinkingBubbles")).GetComponentsInChildren<SVGRenderer>(), t => Assert.Equal(1f, t.color.a, 2));

            MinigameAnemonesController.AnemoneClickable other = anemones.First(a => a != asked);
            // A bubble for a tapped anemone appears 10 units above the anemone's collider, and it
            // is matched by exact position.
            Vector3 above = other.collider.transform.position + new Vector3(0f, 10f, 0f);
            Pointer.Tap(Camera.main.WorldToScreenPoint(other.collider.transform.position));
            Assert.Equal("action", other.animation.AnimationState.GetCurrent(0).Animation.Name);
            Engine.Run(1f);
            // After 1 s the bubble must be at full scale. A second tap on the same anemone must
            // not add another bubble at that spot.
            MinigameBubbleSpawned grown = Object.FindObjectsOfType<MinigameBubbleSpawned>().Single(b => b.transform.position == above);
            Assert.Equal(Vector3.one, grown.transform.localScale);
            Pointer.Tap(Camera.main.WorldToScreenPoint(other.collider.transform.position));
            Assert.Single(Object.FindObjectsOfType<MinigameBubbleSpawned>(), b => b.transform.position == above);

            // Tapping the requested anemone moves the single m_bubbleWithObject 10 units above it
            // instead of spawning a new bubble. Once that request has been answered, a later tap
            // must not move it again, which is checked by parking it at the origin.
            var special = (MinigameBubbleSpawned)Engine.Get(game, "m_bubbleWithObject");
            Pointer.Tap(Camera.main.WorldToScreenPoint(asked.collider.transform.position));
            Assert.Equal(asked.collider.transform.position + new Vector3(0f, 10f, 0f), special.transform.position);
            Engine.Run(2.5f);
            special.transform.position = Vector3.zero;
            Pointer.Tap(Camera.main.WorldToScreenPoint(asked.collider.transform.position));
            Assert.Equal(Vector3.zero, special.transform.position);
        }

        /// <summary>
        /// Builds a scene with an empty map pool and a selected-pool centre at (-14, -9). It adds
        /// an 8x8 Sandcastle box at the origin and a Tower prefab with a sprite, a collider and a
        /// PoolableGameObject. There are two pools: swatches at x -16 and -12 on y 9, each with a
        /// palette holding one item.
        /// </summary>
        MinigameCustomizationController OpenCustomization()
        {
            Engine.RegisterScene("Customization", () =>
            {
                Build.SceneCamera(12f);
                Build.Add<MapPoolableObjects>(new GameObject("MapPoolableObjects"), ("poolableObjects", new System.Collections.Generic.List<PoolableObject>()));
                Transform centre = new GameObject("SelectedPoolPosition").transform;
                centre.position = new Vector3(-14f, -9f, 0f);
                var castle = new GameObject("Sandcastle").AddComponent<BoxCollider2D>();
                castle.size = new Vector2(8f, 8f);
                GameObject tower = Engine.Prefab("Tower", go => { go.AddComponent<SpriteRenderer>(); go.AddComponent<BoxCollider2D>(); go.AddComponent<PoolableGameObject>(); });
                var pools = new[] { "Shell", "Tower" }.Select((name, i) =>
                {
                    GameObject swatch = new GameObject("Swatch" + i);
                    swatch.transform.position = new Vector3(-16f + 4f * i, 9f, 0f);
                    swatch.AddComponent<SpriteRenderer>();
                    swatch.AddComponent<SVGRenderer>();
                    Transform palette = new GameObject("Palette" + i).transform;
                    GameObject item = Build.Object(name, palette);
                    // Gives the item a centred sprite cut from a 100x100 texture; the placed copy
                    // is later expected to share this exact sprite.
                    item.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
                    item.AddComponent<BoxCollider2D>();
                    // Only the Tower item (i = 1) spawns a prefab; the Shell item's objectToSpawn
                    // is null, so it is placed as a sprite copy.
                    item.AddComponent<CustomizationObject>().objectToSpawn = i == 1 ? tower : null;
                    return new CustomizationPool { parent = palette, collider2D = swatch.AddComponent<BoxCollider2D>() };
                }).ToArray();
                Build.Add<MinigameCustomizationController>(new GameObject("MinigameCustomizationController"), ("sandcastleCollider", castle),
                    ("selectedPoolPosition", centre), ("hueMaterial", new Material((Shader)null)), ("pools", pools),
                    ("objectsToMakePools", new[] { tower.GetComponent<PoolableGameObject>() }));
            });
            StartGame();
            ScenesManager.Instance.FadeAndLoadScene("Customization", false);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "Customization" && !ScenesManager.Instance.IsFading, 5f));
            return Find<MinigameCustomizationController>();
        }

        /// <summary>
        /// Holds the press for 3 frames, then makes 20 one-frame moves at Lerp fractions i/20, so
        /// the last move lands exactly on the target. It then releases and runs 2 frames so the
        /// release is handled before the caller asserts.
        /// </summary>
        static void Drag(Vector3 from, Vector3 to)
        {
            Pointer.Down(Camera.main.WorldToScreenPoint(from));
            Engine.Step(3);
            for (int i = 1; i <= 20; i++)
            {
                Pointer.Move(Camera.main.WorldToScreenPoint(Vector3.Lerp(from, to, i / 20f)));
                Engine.Step();
            }
            Pointer.Up();
            Engine.Step(2);
        }

        [Fact]
        public void PalettePiecesStayOnTheCastleAreFlungElsewhereAndResetReleasesEachOnce()
        {
            MinigameCustomizationController game = OpenCustomization();
            Engine.Run(0.5f);
            Transform swatch1 = game.pools[1].collider2D.transform, palette0 = game.pools[0].parent;
            // Selecting swatch 1 scales it to 1.25 while swatch 0 stays at 1. Palette 1 moves onto
            // selectedPoolPosition and palette 0 is parked at (20, 20, 20).
            Pointer.Tap(Camera.main.WorldToScreenPoint(swatch1.position));
            Assert.Equal(Vector3.one * 1.25f, swatch1.localScale);
            Assert.Equal(Vector3.one, game.pools[0].collider2D.transform.localScale);
            Assert.Equal(game.selectedPoolPosition.position, game.pools[1].parent.position);
            Assert.Equal(Vector3.one * 20f, palette0.position);
            // Reselects swatch 0 so the next drag takes the Shell item from the centre.
            Pointer.Tap(Camera.main.WorldToScreenPoint(game.pools[0].collider2D.transform.position));

            // (1, -3) lies inside the 8x8 castle box around the origin, so the shell must stay
            // where it was dropped.
            Drag(game.selectedPoolPosition.position, new Vector3(1f, -3f, 0f));
            Engine.Run(0.6f);
            // The placed copy is named "customization_sprite_" plus the item name, shares the
            // palette item's sprite, and uses sorting order 10 at unit scale.
            GameObject shell = GameObject.Find("customization_sprite_Shell");
            // Uses Unity's approximate Vector3 == rather than exact equality, because the drop
            // position passes through screen-to-world conversion.
            Assert.True(new Vector3(1f, -3f, 0f) == shell.transform.position);
            Assert.Same(palette0.GetChild(0).GetComponent<SpriteRenderer>().sprite, shell.GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(10, shell.GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Equal(Vector3.one, shell.transform.localScale);

            // A drop at (14, 6), well off the castle, must give the new copy a Rigidbody2D with
            // gravity scale 1, and the copy must be inactive 3.2 s later.
            Drag(game.selectedPoolPosition.position, new Vector3(14f, 6f, 0f));
            // The flung copy carries the same name as the placed shell, so it is told apart from
            // it by reference.
            GameObject flung = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name == shell.name && r.gameObject != shell).gameObject;
            Assert.Equal(1f, flung.GetComponent<Rigidbody2D>().gravityScale);
            Engine.Run(3.2f);
            Assert.False(flung.activeSelf);

            // Switching back to swatch 1 deactivates palette 0. The tower dropped at (-2, 6) must
            // register its collider in castleColliders, which makes placedObjects hold two entries
            // (shell and tower).
            Pointer.Tap(Camera.main.WorldToScreenPoint(swatch1.position));
            Assert.False(palette0.gameObject.activeSelf);
            Drag(game.selectedPoolPosition.position, new Vector3(-2f, 6f, 0f));
            Engine.Run(0.3f);
            GameObject tower = Object.FindObjectsOfType<PoolableGameObject>().Single(p => p.name == "Tower" && p.gameObject.activeInHierarchy).gameObject;
            Assert.Contains(tower.GetComponent<Collider2D>(), game.castleColliders);
            Assert.Equal(2, ((System.Collections.Generic.List<GameObject>)Engine.Get(game, "placedObjects")).Count);
            // A second tower dropped at (-10, 2) must be destroyed within 2.1 s (Unity's null
            // comparison), and placedObjects must still count 2.
            Drag(game.selectedPoolPosition.position, new Vector3(-10f, 2f, 0f));
            GameObject sunk = Object.FindObjectsOfType<PoolableGameObject>().Single(p => p.name == "Tower" && p.gameObject.activeInHierarchy && p.gameObject != tower).gameObject;
            Engine.Run(2.1f);
            Assert.True(sunk == null);
            Assert.Equal(2, ((System.Collections.Generic.List<GameObject>)Engine.Get(game, "placedObjects")).Count);

            // ResetMinigame must deactivate both placed objects; the flung and sunk ones are
            // already gone, so each is released once.
            game.ResetMinigame();
            Assert.False(shell.activeSelf);
            Assert.False(tower.activeSelf);
        }

        [Fact]
        public void CastleClipFollowsItsAmountOnEveryRendererAndAnimatesFromEmptyToFull()
        {
            SandCastleShaderController castle = null;
            SpriteRenderer flag = null;
            bool done = false;
            Engine.RegisterScene("Castle", () =>
            {
                flag = new GameObject("Flag").AddComponent<SpriteRenderer>();
                // secondaryRenderers includes a null entry next to the flag, and the test still
                // expects the flag's clip to be set.
                castle = Build.Add<SandCastleShaderController>(new GameObject("Castle").AddComponent<SpriteRenderer>().gameObject,
                    ("secondaryRenderers", new Renderer[] { flag, null }));
            });
            Engine.StartScene("Castle");
            Engine.Step();
            // Setting yCastleAmount and stepping one frame must write 0.4 to _YClip on the
            // castle's own renderer and on the flag.
            castle.yCastleAmount = 0.4f;
            Engine.Step();
            Assert.Equal(0.4f, Clip(castle.GetComponent<SpriteRenderer>()));
            Assert.Equal(0.4f, Clip(flag));

            // After AnimateCastle(1f, 0.5f, callback), the clip must be between 0.1 and 0.9 at 1
            // s. By 1.6 s the callback must have run and the clip must be exactly 1.
            castle.AnimateCastle(1f, 0.5f, () => done = true);
            Engine.Run(1f);
            Assert.InRange(Clip(flag), 0.1f, 0.9f);
            Engine.Run(0.6f);
            Assert.True(done);
            Assert.Equal(1f, Clip(castle.GetComponent<SpriteRenderer>()));
        }

        /// <summary>
        /// Reads _YClip from the renderer's MaterialPropertyBlock, so a value set only on the
        /// material would not be seen here.
        /// </summary>
        static float Clip(Renderer renderer)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block.GetFloat("_YClip");
        }

        /// <summary>
        /// After one frame the point must have created circleCol as its own CircleCollider2D.
        /// SetProperties(3) must add a first child "number_3" whose vector graphic is named "3" on
        /// the "Effects" layer, without adding a second collider.
        /// </summary>
        [Fact]
        public void AConnectionPointGetsItsColliderAndSetPropertiesGivesItItsNumber()
        {
            ConnectionsPoint point = null;
            Engine.RegisterScene("Point", () => point = new GameObject("Point").AddComponent<ConnectionsPoint>());
            Engine.StartScene("Point");
            Engine.Step();
            Assert.NotNull(point.circleCol);
            Assert.Same(point.circleCol, point.GetComponent<CircleCollider2D>());

            point.SetProperties(3);
            Assert.Equal("number_3", point.transform.GetChild(0).name);
            Assert.Equal("3", point.number.vectorGraphics.name);
            Assert.Equal("Effects", point.number.sortingLayerName);
            Assert.Single(point.GetComponents<CircleCollider2D>());
        }
    }
}
