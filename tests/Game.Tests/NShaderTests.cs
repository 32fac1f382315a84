/*
 * Tests for components that write shader values to renderers. Each test builds its objects inside
 * OpenScene, so the components' Start runs before the assertions. It then reads back what was
 * written, either through Block for per-renderer property blocks or through the material itself.
 * Timed effects are advanced with Engine.Run or Engine.Step. Setups that lack a shader or a
 * renderer are checked through the message they log.
 */
using System.Linq;
using Host;
using Spine.Unity;
using SVGImporter;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class NShaderTests : NSceneTest
    {
        /// <summary>
        /// Copies whatever block the renderer holds right now into a fresh MaterialPropertyBlock,
        /// so each assertion sees the values pushed up to that moment and not an earlier read.
        /// </summary>
        static MaterialPropertyBlock Block(Renderer renderer)
        {
            var block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);
            return block;
        }

        [Fact]
        public void HueControllerTintsItsSpriteAndKeepsTheOtherProperties()
        {
            // Declared outside the lambda so the test body can use the components after OpenScene
            // has built them.
            HueSpriteController fish = null, costume = null;
            OpenScene(() =>
            {
                // With setShaderValuesOnStart true, hue, saturation and valueCorrection reach the
                // renderer during Start, which runs inside OpenScene.
                fish = Build.Add<HueSpriteController>(new GameObject("Fish"), ("hue", 0.3f), ("saturation", 1.5f), ("valueCorrection", -0.2f), ("setShaderValuesOnStart", true));
                // An _Outline value is placed on the renderer before Start. The assertion below
                // expects it to survive, so the controller has to add its values to the existing
                // block rather than replace it.
                var outline = new MaterialPropertyBlock();
                outline.SetFloat("_Outline", 1f);
                fish.GetComponent<SpriteRenderer>().SetPropertyBlock(outline);
                // Left at defaults so CopyFrom is the only source of its hue.
                costume = new GameObject("Costume").AddComponent<HueSpriteController>();
            });

            MaterialPropertyBlock block = Block(fish.GetComponent<SpriteRenderer>());
            // Expected order is _Hue, _Saturation, _Value, _Outline, matching hue 0.3, saturation
            // 1.5, valueCorrection -0.2 and the untouched outline 1.
            Assert.Equal(new[] { 0.3f, 1.5f, -0.2f, 1f }, new[] { block.GetFloat("_Hue"), block.GetFloat("_Saturation"), block.GetFloat("_Value"), block.GetFloat("_Outline") });

            // After the copy, the costume's own renderer already reports the fish's hue 0.3, so
            // CopyFrom with true also pushes the values.
            costume.CopyFrom(fish, true);
            Assert.Equal(0.3f, Block(costume.GetComponent<SpriteRenderer>()).GetFloat("_Hue"));
            // The Vector3's x component becomes _Hue, so 0.6 replaces 0.3.
            fish.SetShaderValues(new Vector3(0.6f, 0.5f, 0.1f), false);
            Assert.Equal(0.6f, Block(fish.GetComponent<SpriteRenderer>()).GetFloat("_Hue"));
        }

        [Fact]
        public void ShaderControllersPushTheirValueToEveryRenderer()
        {
            SpriteRenderer boat = null, shadow = null;
            WaveAlphaController wave = null;
            OpenScene(() =>
            {
                shadow = new GameObject("Shadow").AddComponent<SpriteRenderer>();
                boat = new GameObject("Boat").AddComponent<SpriteRenderer>();
                // secondaryRenderers lists the shadow, so one red color is expected on both the
                // boat and the shadow.
                Build.Add<SetColorRendererController>(boat.gameObject, ("applyValuesOnStart", true), ("color", Color.red), ("secondaryRenderers", new Renderer[] { shadow }));
                // No applyValuesOnStart here, so alpha reaches _GlobalAlpha only when UpdateShader
                // is called at 60.
                wave = new GameObject("PlayerWave").AddComponent<MeshRenderer>().gameObject.AddComponent<WaveAlphaController>();
                // A base controller with nothing to apply; it is expected to log "shader is
                // empty", checked at 62.
                Build.Add<ShaderControllerBase>(new GameObject("Plain").AddComponent<MeshRenderer>().gameObject, ("applyValuesOnStart", true));
            });

            // Color.red stored as a vector reads back as (1, 0, 0, 1).
            Assert.Equal(new Vector4(1f, 0f, 0f, 1f), Block(boat).GetVector("_Color"));
            Assert.Equal(new Vector4(1f, 0f, 0f, 1f), Block(shadow).GetVector("_Color"));
            wave.alpha = 0.25f;
            wave.UpdateShader();
            Assert.Equal(0.25f, Block(wave.GetComponent<MeshRenderer>()).GetFloat("_GlobalAlpha"));
            Assert.True(Logged("shader is empty"));
        }

        [Fact]
        public void ConeMaskHidesTheShapeThenFadesItIn()
        {
            SpriteConeMaskController mask = null, plain = null;
            SVGRenderer outline = null;
            OpenScene(() =>
            {
                // center 0.3 is expected as _Center on the sprite's block once alpha is set.
                mask = Build.Add<SpriteConeMaskController>(new GameObject("Shape").AddComponent<SpriteRenderer>().gameObject, ("center", 0.3f));
                outline = new GameObject("Outline").AddComponent<SVGRenderer>();
                // With usingDefaultMaterial, this controller writes alpha to the SVGRenderer's
                // color instead of a property block (checked at 90).
                plain = Build.Add<SpriteConeMaskController>(outline.gameObject, ("usingDefaultMaterial", true));
            });
            var renderer = mask.GetComponent<SpriteRenderer>();

            // After SetAlpha the block holds both the new _Alpha 0 and the configured _Center 0.3.
            mask.SetAlpha(0f, true);
            Assert.Equal(0f, Block(renderer).GetFloat("_Alpha"));
            Assert.Equal(0.3f, Block(renderer).GetFloat("_Center"));
            // The asserts below fit a 0.5 s wait followed by a 1 s fade to 1. At 0.4 s alpha is
            // still 0, at 1.0 s it is mid-fade, and by 1.6 s it is exactly 1.
            mask.AnimateAlpha(1f, 1f, 0.5f);
            Engine.Run(0.4f);
            Assert.Equal(0f, Block(renderer).GetFloat("_Alpha"));
            Engine.Run(0.6f);
            Assert.InRange(Block(renderer).GetFloat("_Alpha"), 0.05f, 0.95f);
            Engine.Run(0.6f);
            Assert.Equal(1f, Block(renderer).GetFloat("_Alpha"));

            // 0.4 lands in the SVGRenderer color's alpha channel.
            plain.SetAlpha(0.4f);
            Assert.Equal(0.4f, outline.color.a);
        }

        [Fact]
        public void BottomWaveGetsItsTextureAndWaveValuesWhenEnabled()
        {
            MeshRenderer ground = null;
            SpriteRenderer weed = null;
            OpenScene(() =>
            {
                ground = new GameObject("Bottom").AddComponent<MeshRenderer>();
                var edge = Build.Object("Edge", ground.transform);
                // The edge sits at local y -3.5, which is the value expected as _StartPos.
                edge.transform.localPosition = new Vector3(0f, -3.5f, 0f);
                // 128x64 atlas with a red pixel at (64, 0). The sprite rect starts at x 64, so
                // that pixel is the sprite's (0, 0).
                var atlas = new Texture2D(128, 64);
                atlas.SetPixel(64, 0, Color.red);
                // useSpriteTexture is set, so _MainTex is expected to be a 64x32 texture cut from
                // the sprite's rect, with red at its own (0, 0).
                Build.Add<DeformationMeshController>(ground.gameObject, ("useSpriteTexture", true), ("sprite", Sprite.Create(atlas, new Rect(64f, 0f, 64f, 32f), new Vector2(0.5f, 0.5f))),
                    ("setTilingAndOffset", true), ("tiling", new Vector2(2f, 1f)), ("offset", new Vector2(0.5f, 0f)), ("useCustomColor", true), ("color", Color.green),
                    ("Speed", 1.5f), ("Frequency", 0.8f), ("Amplitude", 0.3f), ("bottomEffectPosition", edge.transform));
                weed = new GameObject("Weed").AddComponent<SpriteRenderer>();
                // Only a texture and a speed are set. _MainTex stays null and _StartPos comes out
                // as -2 with no bottomEffectPosition.
                Build.Add<DeformationMeshController>(weed.gameObject, ("texture", new Texture2D(4, 4)), ("Speed", 2f));
                // No renderer on this object; it is expected to log "No renderer found!".
                new GameObject("Nothing").AddComponent<DeformationMeshController>();
            });

            MaterialPropertyBlock block = Block(ground);
            var texture = (Texture2D)block.GetTexture("_MainTex");
            Assert.Equal((64, 32, Color.red), (texture.width, texture.height, texture.GetPixel(0, 0)));
            // _MainTex_ST packs tiling then offset: (2, 1) and (0.5, 0).
            Assert.Equal(new Vector4(2f, 1f, 0.5f, 0f), block.GetVector("_MainTex_ST"));
            Assert.Equal(Color.green, block.GetColor("_Color"));
            // _CustomColor reads 1 because useCustomColor is true; the other four come straight
            // from the settings and the edge's y.
            Assert.Equal(new[] { 1f, 1.5f, 0.8f, 0.3f, -3.5f }, new[] { "_CustomColor", "_Speed", "_Frequency", "_Amplitude", "_StartPos" }.Select(block.GetFloat));
            block = Block(weed);
            Assert.Null(block.GetTexture("_MainTex"));
            Assert.Equal(new[] { 2f, -2f }, new[] { block.GetFloat("_Speed"), block.GetFloat("_StartPos") });
            Assert.True(Logged("No renderer found!"));
        }

        [Fact]
        public void WaterMaskScrollsAcrossAndWrapsBackToZero()
        {
            // Materials are created before the scene and passed as sharedMaterials, so the
            // component edits these same instances and the test can read them directly.
            var materials = new[] { new Material(Shader.Find("Water")), new Material(Shader.Find("Water")) };
            // Starts the second material at (0.9, 0.7). At the end it is expected at (0, 0.7), so
            // x follows the first material and y is never touched.
            materials[1].SetTextureOffset("_ForegroundMask", new Vector2(0.9f, 0.7f));
            OpenScene(() => Build.Add<MoveWaterShaderOffset>(new GameObject("Sea"), ("sharedMaterials", materials), ("scrollSpeed", 0.3f)));

            float last = materials[0].GetTextureOffset("_ForegroundMask").x;
            // One frame has already passed inside OpenScene, so x is about deltaTime * 0.3, a
            // small positive number.
            Assert.InRange(last, 0.001f, 0.01f);
            for (int frame = 0; frame < 250; frame++)
            {
                Engine.Step();
                float x = materials[0].GetTextureOffset("_ForegroundMask").x;
                // A drop in x means the wrap happened. It must land on exactly 0 rather than on
                // the value minus 1.
                if (x < last) { Assert.Equal(0f, x); break; }
                // Each frame adds deltaTime * scrollSpeed, checked to four decimal places.
                Assert.Equal(last + Time.deltaTime * 0.3f, x, 4);
                last = x;
            }
            // The wrap came only after x passed 0.99, and within 250 frames.
            Assert.True(last > 0.99f);
            Assert.Equal(new Vector2(0f, 0.7f), materials[1].GetTextureOffset("_ForegroundMask"));
        }

        [Fact]
        public void SoupLevelRisesOnTheRenderersOwnMaterial()
        {
            var shared = new Material(Shader.Find("Soup"));
            MeshRenderer soup = null;
            SetMaterialOffset level = null;
            OpenScene(() =>
            {
                soup = new GameObject("Soup").AddComponent<MeshRenderer>();
                // Only the shared material is assigned. The asserts read soup.material, and 167
                // checks that the shared material stays at zero, so the offsets go to the
                // renderer's own instance.
                soup.sharedMaterial = shared;
                level = Build.Add<SetMaterialOffset>(soup.gameObject, ("m_textureName", "_MainTex"));
            });

            level.SetXOffset(0.25f);
            level.SetYOffset(-0.5f);
            // From the asserts, y jumps to -0.4 at once and eases to 0 over 1 s, being about -0.2
            // at the halfway point.
            level.TweenYOffset(-0.4f, 0f, 1f, 0f);
            Assert.Equal(new Vector2(0.25f, -0.4f), soup.material.GetTextureOffset("_MainTex"));
            Engine.Run(0.5f);
            Assert.Equal(-0.2f, soup.material.GetTextureOffset("_MainTex").y, 1);
            Engine.Run(0.6f);
            Assert.Equal(new Vector2(0.25f, 0f), soup.material.GetTextureOffset("_MainTex"));
            Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));

            // The three-argument form leaves y at exactly 0.2 after 0.6 s.
            level.TweenYOffset(0.2f, 0.5f, 0f);
            Engine.Run(0.6f);
            Assert.Equal(0.2f, soup.material.GetTextureOffset("_MainTex").y);
            // Offset changes are logged with a "value: " prefix.
            Assert.True(Logged("value: "));
        }

        [Fact]
        public void SkeletonSlotsTakeTheirFillColours()
        {
            SkeletonAnimation crab = null;
            SkeletonSlotColorFilling filling = null;
            OpenScene(() =>
            {
                crab = new GameObject("Crab").AddComponent<SkeletonAnimation>();
                filling = crab.gameObject.AddComponent<SkeletonSlotColorFilling>();
                // Assigned inside the lambda so the red shell color is applied when the component
                // starts.
                filling.filledSlots = new[] { new SkeletonSlotColorFilling.SlotNameAndColor { slotName = "shell", color = Color.red } };
            });
            Assert.Equal(Color.red, crab.skeleton.FindSlot("shell").GetColor());

            // Changing the color alone does nothing until update is set and a frame runs.
            filling.filledSlots[0].color = Color.yellow;
            filling.update = true;
            Engine.Step();
            Assert.Equal(Color.yellow, crab.skeleton.FindSlot("shell").GetColor());
        }

        [Fact]
        public void SpineFillColourAndPhaseArriveAfterAShortWait()
        {
            MeshRenderer renderer = null;
            OpenScene(() =>
            {
                var octopus = new GameObject("Octopus").AddComponent<SkeletonAnimation>();
                renderer = octopus.GetComponent<MeshRenderer>();
                Build.Add<SpineSetFilledMaterialValues>(octopus.gameObject, ("color", Color.red), ("phase", 0.6f));
            });
            // Right after opening, the shared material's _FillPhase is still 0; the values arrive
            // only after a short wait.
            Assert.Equal(0f, renderer.sharedMaterial.GetFloat("_FillPhase"));

            Engine.Run(0.2f);
            // The values are read from renderer.material, the renderer's own instance.
            Assert.Equal(Color.red, renderer.material.GetColor("_FillColor"));
            Assert.Equal(0.6f, renderer.material.GetFloat("_FillPhase"));
        }
    }
}
