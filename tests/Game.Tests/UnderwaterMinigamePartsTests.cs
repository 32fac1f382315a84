using System.Linq;
using DORVEVO;
using ELLEDEX;
using Host;
using Spine.Unity;
using SVGImporter;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.U2D;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Minigame parts no scene name opens: the anemones game, the castle clip shader and the
    /// connection point tool, built into a scene by the test.
    /// </summary>
    public class UnderwaterMinigamePartsTests : GameTest
    {
        static MinigameBubbleSpawned Bubble(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>();
            GameObject inside = new GameObject("Inside");
            inside.transform.SetParent(go.transform, false);
            inside.AddComponent<HueSpriteController>();
            return go.AddComponent<MinigameBubbleSpawned>();
        }

        MinigameAnemonesController OpenAnemones()
        {
            Assets.Register("Prefabs/Minigames/Minigame_Bubbles/SpawnedBubble", Engine.Prefab("SpawnedBubble", go => Bubble(go)));
            Assets.Register("Prefabs/Minigames/Bubble_Explosion", Engine.Prefab("Bubble_Explosion", go => go.AddComponent<SparkParticles>()));
            Engine.RegisterScene("Anemones", () =>
            {
                var camera = new GameObject("Main Camera") { tag = "MainCamera" };
                camera.transform.position = new Vector3(0f, 0f, -10f);
                camera.AddComponent<Camera>().orthographicSize = 12f;
                Transform thinking = new GameObject("ThinkingBubbles").transform;
                for (int i = 0; i < 3; i++)
                    Build.Object("Thought" + i, thinking).AddComponent<SVGRenderer>();
                var requested = Build.Object("Requested", thinking).AddComponent<SpriteRenderer>();
                requested.gameObject.AddComponent<HueSpriteController>();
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
                Build.Add<MinigameAnemonesController>(new GameObject("MinigameAnemonesController"),
                    ("m_minigameAtlas", new SpriteAtlas()), ("requestedSpritesNames", new[] { "shell", "star" }), ("m_shark", new GameObject("Shark")),
                    ("m_thinkingBubbles", thinking), ("m_requestedSpriteRenderer", requested), ("m_bubbleWithObject", Bubble(new GameObject("BubbleWithObject"))),
                    ("anemones", anemones));
            });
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
            var anemones = (MinigameAnemonesController.AnemoneClickable[])Engine.Get(game, "anemones");
            var requestedId = (string)Engine.Get(game, "m_requestedId");
            MinigameAnemonesController.AnemoneClickable asked = anemones.Single(a => a.name == requestedId);
            var requested = (SpriteRenderer)Engine.Get(game, "m_requestedSpriteRenderer");
            Assert.Contains(requested.sprite.name, new[] { "shell", "star" });
            Assert.Equal(asked.hue, requested.GetComponent<HueSpriteController>().hue);
            Assert.All(((Transform)Engine.Get(game, "m_thinkingBubbles")).GetComponentsInChildren<SVGRenderer>(), t => Assert.Equal(1f, t.color.a, 2));

            MinigameAnemonesController.AnemoneClickable other = anemones.First(a => a != asked);
            Vector3 above = other.collider.transform.position + new Vector3(0f, 10f, 0f);
            Pointer.Tap(Camera.main.WorldToScreenPoint(other.collider.transform.position));
            Assert.Equal("action", other.animation.AnimationState.GetCurrent(0).Animation.Name);
            Engine.Run(1f);
            MinigameBubbleSpawned grown = Object.FindObjectsOfType<MinigameBubbleSpawned>().Single(b => b.transform.position == above);
            Assert.Equal(Vector3.one, grown.transform.localScale);
            Pointer.Tap(Camera.main.WorldToScreenPoint(other.collider.transform.position));
            Assert.Single(Object.FindObjectsOfType<MinigameBubbleSpawned>(), b => b.transform.position == above);

            var special = (MinigameBubbleSpawned)Engine.Get(game, "m_bubbleWithObject");
            Pointer.Tap(Camera.main.WorldToScreenPoint(asked.collider.transform.position));
            Assert.Equal(asked.collider.transform.position + new Vector3(0f, 10f, 0f), special.transform.position);
            Engine.Run(2.5f);
            special.transform.position = Vector3.zero;
            Pointer.Tap(Camera.main.WorldToScreenPoint(asked.collider.transform.position));
            Assert.Equal(Vector3.zero, special.transform.position);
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
                castle = Build.Add<SandCastleShaderController>(new GameObject("Castle").AddComponent<SpriteRenderer>().gameObject,
                    ("secondaryRenderers", new Renderer[] { flag, null }));
            });
            Engine.StartScene("Castle");
            Engine.Step();
            castle.yCastleAmount = 0.4f;
            Engine.Step();
            Assert.Equal(0.4f, Clip(castle.GetComponent<SpriteRenderer>()));
            Assert.Equal(0.4f, Clip(flag));

            castle.AnimateCastle(1f, 0.5f, () => done = true);
            Engine.Run(1f);
            Assert.InRange(Clip(flag), 0.1f, 0.9f);
            Engine.Run(0.6f);
            Assert.True(done);
            Assert.Equal(1f, Clip(castle.GetComponent<SpriteRenderer>()));
        }

        static float Clip(Renderer renderer)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block.GetFloat("_YClip");
        }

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
