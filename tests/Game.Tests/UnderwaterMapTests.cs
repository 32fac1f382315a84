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
    }
}
