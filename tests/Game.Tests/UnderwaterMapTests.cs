using System.Linq;
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The summer map's decorations, sea life and endless loop.
    /// </summary>
    public class UnderwaterMapTests : UnderwaterTest
    {
        [Fact]
        public void TappedShellJumpsWithItsPitchedSoundAndARisingNumber()
        {
            OpenSummerMap();
            Transform shell = GameObject.Find("ShellSprite").transform;
            Pointer.Tap(ScreenOf(-8f, -6f));
            Assert.Equal(1.2f, Sound("SFX/sfx_ingame_shell").pitch);
            GameObject number = MapPoolableObjects.Instance.GetCurrentActivePoolableObjects().Last();
            Assert.Equal("Number_3", number.name);
            Assert.Equal(-8f, number.transform.position.x);
            float numberY = number.transform.position.y;

            Engine.Run(0.45f);
            Assert.Equal(-5f, shell.position.y, 1);
            Assert.True(number.transform.position.y > numberY + 1f);
            Engine.Run(0.5f);
            Assert.Equal(-6f, shell.position.y, 1);
        }
    
        [Fact]
        public void TappedCoralPuffsItsParticlesAndShakesAtDoubleSpeed()
        {
            OpenSummerMap();
            var coral = Find<PlayParticlesOnTap>();
            Pointer.Tap(ScreenOf(-12f, -6f));
            Engine.Run(0.2f);
            Assert.True(coral.particles.isPlaying);
            Assert.Equal(new Vector3(-12f, -5f, 0f), coral.particles.transform.position);
            Assert.Equal("shake", coral.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal(2f, coral.skeletonAnimation.AnimationState.TimeScale);
            Engine.Run(0.5f);
            Assert.Equal("idle", coral.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal(1f, coral.skeletonAnimation.AnimationState.TimeScale);
        }
    
        [Fact]
        public void TappedBubbleBurstsDropsItsShellAndRegrows()
        {
            OpenSummerMap();
            var bubble = Find<BubbleExplosionOnTap>();
            Vector3 start = bubble.objectToFall.transform.position;
            Pointer.Tap(ScreenOf(-4f, -6f));
            Assert.False(bubble.bubble.enabled);
            Assert.Equal(RigidbodyType2D.Dynamic, bubble.objectToFall.bodyType);
            Assert.True(Find<SparkParticles>().GetComponent<ParticleSystem>().isPlaying);
            Engine.Run(1f);
            Assert.True(bubble.objectToFall.transform.position.y < start.y - 1f);

            Engine.Run(2f);
            Assert.True(bubble.bubble.enabled);
            Assert.Equal(start, bubble.objectToFall.transform.position);
            Assert.Equal(RigidbodyType2D.Static, bubble.objectToFall.bodyType);
        }

        [Fact]
        public void AmbientBubblesRiseAndATapPopsOneIntoPooledSparks()
        {
            OpenSummerMap();
            BubbleSpawned Grown() => Object.FindObjectsOfType<BubbleSpawned>().FirstOrDefault(b => b.transform.localScale.x > 0.3f && b.transform.position.y < 0f);
            Assert.True(Engine.RunUntil(() => Grown() != null, 8f));
            BubbleSpawned bubble = Grown();
            float y = bubble.transform.position.y;
            Engine.Step();
            Assert.True(bubble.transform.position.y > y);

            Pointer.Tap(ScreenOf(bubble.transform.position.x, bubble.transform.position.y));
            Assert.False(bubble.gameObject.activeSelf);
            Assert.NotNull(Sound("SFX/sfx_ingame_bubble_pop_2"));
            GameObject sparks = MapPoolableObjects.Instance.GetCurrentActivePoolableObjects().Last();
            Assert.Equal("sparks", sparks.name);
            Assert.True(sparks.GetComponentInChildren<ParticleSystem>().isPlaying);
            Engine.Run(1.1f);
            Assert.False(sparks.activeSelf);
        }
    }
}
