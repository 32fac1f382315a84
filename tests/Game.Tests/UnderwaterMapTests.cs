/*
 * Exercises the summer map scene: each test opens it with OpenSummerMap, converts world points to
 * screen points with ScreenOf, taps them with Pointer.Tap, and advances frames with Engine.Run,
 * Engine.Step or Engine.RunUntil before checking the effect. Each test covers one feature: tapped
 * shell, coral and bubble props, ambient bubbles from the spawner, a sound zone, the looping seam,
 * fish, jellyfish and crab, props that react to the player's distance, and scenery that tracks the
 * camera or the player. Pooled effects are read as the last entry of MapPoolableObjects.Instance's
 * active list, so those checks need the tapped effect to be the most recently activated pool
 * object. Engine.Get reads a private field by its name, so these tests depend on those field
 * names.
 */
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
        /// <summary>
        /// Expects the shell tapped at (-8, -6) to play its sound at pitch 1.2 and to activate a
        /// pooled "Number_3" at the tapped x. The shell then rises about one unit and settles back
        /// to its resting y of -6 within about a second.
        /// </summary>
        [Fact]
        public void TappedShellJumpsWithItsPitchedSoundAndARisingNumber()
        {
            OpenSummerMap();
            Transform shell = GameObject.Find("ShellSprite").transform;
            Pointer.Tap(ScreenOf(-8f, -6f));
            Assert.Equal(1.2f, Sound("SFX/sfx_ingame_shell").pitch);
            // Last() picks the number only if no other pooled object was activated after it during
            // the tap.
            GameObject number = MapPoolableObjects.Instance.GetCurrentActivePoolableObjects().Last();
            Assert.Equal("Number_3", number.name);
            Assert.Equal(-8f, number.transform.position.x);
            float numberY = number.transform.position.y;

            // At 0.45 s the shell should be near the top of its jump (y -5, compared to one
            // decimal place) while the number has climbed more than one unit. By 0.95 s the shell
            // is back at -6.
            Engine.Run(0.45f);
            Assert.Equal(-5f, shell.position.y, 1);
            Assert.True(number.transform.position.y > numberY + 1f);
            Engine.Run(0.5f);
            Assert.Equal(-6f, shell.position.y, 1);
        }
    
        /// <summary>
        /// Within 0.2 s of the tap at (-12, -6), the coral's particles must be playing at (-12, -5,
        /// 0) and its skeleton must play "shake" at time scale 2. By 0.7 s it is back on "idle" at
        /// time scale 1, so the doubled speed must be reset when the shake ends.
        /// </summary>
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
    
        /// <summary>
        /// The second tap lands 1 s into the first puff. After 5 more seconds the particles are
        /// expected to have stopped. A fresh tap must then start both the particles and the shake,
        /// so the busy state has to clear once the puff ends.
        /// </summary>
        [Fact]
        public void ATapOnTheCoralWhilePuffingIsIgnoredAndLaterTapsWork()
        {
            OpenSummerMap();
            var coral = Find<PlayParticlesOnTap>();
            Pointer.Tap(ScreenOf(-12f, -6f));
            Engine.Run(1f);
            Pointer.Tap(ScreenOf(-12f, -6f));
            Engine.Run(5f);
            Assert.False(coral.particles.isPlaying);

            Pointer.Tap(ScreenOf(-12f, -6f));
            Engine.Run(0.3f);

            Assert.True(coral.particles.isPlaying);
            Assert.Equal("shake", coral.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
        }
    
        /// <summary>
        /// The tap at (-4, -6) disables the bubble field, switches objectToFall to a Dynamic body
        /// so physics drops it more than one unit in 1 s, and starts the SparkParticles. Three
        /// seconds after the tap it must be Static again with the bubble re-enabled.
        /// </summary>
        [Fact]
        public void TappedBubbleBurstsDropsItsShellAndRegrows()
        {
            OpenSummerMap();
            var bubble = Find<BubbleExplosionOnTap>();
            // The start position is taken before the tap and compared exactly after regrowth, so
            // the reset has to restore the position exactly, not approach it.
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
            // A spawned bubble counts as grown once its x scale passes 0.3. It must also be below
            // y 0 so that it has room left to rise. RunUntil waits up to 8 s for one.
            BubbleSpawned Grown() => Object.FindObjectsOfType<BubbleSpawned>().FirstOrDefault(b => b.transform.localScale.x > 0.3f && b.transform.position.y < 0f);
            Assert.True(Engine.RunUntil(() => Grown() != null, 8f));
            BubbleSpawned bubble = Grown();
            float y = bubble.transform.position.y;
            // A single frame must already move the bubble upward, so the rise is applied every
            // frame.
            Engine.Step();
            Assert.True(bubble.transform.position.y > y);

            // The tap lands on the bubble's own world position. The same reference is then read
            // for activeSelf, so the pop deactivates the object rather than destroying it.
            Pointer.Tap(ScreenOf(bubble.transform.position.x, bubble.transform.position.y));
            Assert.False(bubble.gameObject.activeSelf);
            Assert.NotNull(Sound("SFX/sfx_ingame_bubble_pop_2"));
            // The pop's sparks come from the map pool under the name "sparks", and they must
            // return to the pool (inactive) within 1.1 s.
            GameObject sparks = MapPoolableObjects.Instance.GetCurrentActivePoolableObjects().Last();
            Assert.Equal("sparks", sparks.name);
            Assert.True(sparks.GetComponentInChildren<ParticleSystem>().isPlaying);
            Engine.Run(1.1f);
            Assert.False(sparks.activeSelf);
        }

        [Fact]
        public void ABubblePoppedWhileFadingStaysWhenItIsSpawnedAgain()
        {
            OpenSummerMap();
            // Finds an active bubble whose private "exploding" flag is set and which is still
            // below y 5. The search waits up to 15 s because bubbles only reach this state late in
            // their rise.
            BubbleSpawned Fading() => Object.FindObjectsOfType<BubbleSpawned>().FirstOrDefault(b => b.gameObject.activeSelf && (bool)Engine.Get(b, "exploding") && b.transform.position.y < 5f);
            Assert.True(Engine.RunUntil(() => Fading() != null, 15f));
            BubbleSpawned bubble = Fading();
            Pointer.Tap(ScreenOf(bubble.transform.position.x, bubble.transform.position.y));
            Assert.False(bubble.gameObject.activeSelf);

            var spawner = Object.FindObjectOfType<BubblesSpawner>();
            // Calls InstantiateBubble until the popped object itself is handed out again. The
            // bound of 20 calls keeps the test from hanging if it never is.
            for (int i = 0; i < 20 && !bubble.gameObject.activeSelf; i++) spawner.InstantiateBubble();
            Assert.True(bubble.gameObject.activeSelf);
            // The reused bubble must still be active 0.8 s later, so popping a fading bubble must
            // not leave a pending fade-out that deactivates it after reuse.
            Engine.Run(0.8f);
            Assert.True(bubble.gameObject.activeSelf);
        }
    
        /// <summary>
        /// Sending the submarine to (-10, 4) and waiting 3 s puts it inside the jellyfish zone,
        /// where the zone's loop must be looping at volume above 0.5. Moving it to (4, 4) must
        /// remove the source (Sound returns null) within 6 s.
        /// </summary>
        [Fact]
        public void SoundZonePlaysItsLoopWhileTheSubmarineIsInside()
        {
            OpenSummerMap();
            Pointer.Tap(ScreenOf(-10f, 4f));
            Engine.Run(3f);
            AudioSource loop = Sound("SFX/sfx_ingame_jellyfish_zone");
            Assert.True(loop.loop);
            Assert.True(loop.volume > 0.5f);
            Pointer.Tap(ScreenOf(4f, 4f));
            Assert.True(Engine.RunUntil(() => Sound("SFX/sfx_ingame_jellyfish_zone") == null, 6f));
        }

        /// <summary>
        /// Piece2 starts at x -10. The submarine goes first to (-18, 9) and then towards (-38, 9),
        /// past the left seam. Within 8 s both it and the camera must be beyond x 20 with y still
        /// 9. One frame later Piece2 must sit at x 50, 60 units to the right.
        /// </summary>
        [Fact]
        public void SwimmingPastTheLeftSeamCarriesSubmarineAndCameraToTheRightEnd()
        {
            OpenSummerMap();
            Transform piece = GameObject.Find("Piece2").transform;
            Assert.Equal(-10f, piece.position.x);
            Pointer.Tap(ScreenOf(-18f, 9f));
            Engine.Run(3f);
            Pointer.Tap(ScreenOf(-38f, 9f));
            Assert.True(Engine.RunUntil(() => PlayerController.Transform.position.x > 20f, 8f));
            Assert.True(Camera.main.transform.position.x > 20f);
            Assert.Equal(9f, PlayerController.Transform.position.y, 1);
            Engine.Step();
            Assert.Equal(50f, piece.position.x);
        }

        /// <summary>
        /// The body sprite, tail sprite and body colour must each be one of two options (orange (1,
        /// 0.5, 0) or blue), and the pupil starts offset right by more than 0.2. Entering the zone
        /// at (-14, 0) must bind the fish's currentTarget to a following slot marked taken, and the
        /// fish must close the distance to it. Leaving to (4, 0) must free every slot within 2 s.
        /// </summary>
        [Fact]
        public void FishGetRandomPartsAndFollowTheSubmarineInsideTheirZone()
        {
            OpenSummerMap();
            var fish = Find<FollowPlayerInZone>();
            var creator = fish.GetComponent<FishCreator>();
            Assert.Contains(creator.body.GetComponent<SpriteRenderer>().sprite.name, new[] { "body_a", "body_b" });
            Assert.Contains(creator.tail.GetComponent<SpriteRenderer>().sprite.name, new[] { "tail_a", "tail_b" });
            Assert.Contains(creator.body.GetComponent<SpriteRenderer>().color, new[] { new Color(1f, 0.5f, 0f), Color.blue });
            Transform pupil = GameObject.Find("Pupil").transform;
            Assert.True(pupil.localPosition.x > 0.2f);
            Assert.Null(fish.currentTarget);

            Pointer.Tap(ScreenOf(-14f, 0f));
            Engine.Run(3f);
            Assert.Contains(PlayerController.Movement.followingSlots, slot => slot.transform == fish.currentTarget && !slot.free);
            float distance = Vector3.Distance(fish.transform.position, fish.currentTarget.position);
            Engine.Run(0.5f);
            Assert.True(Vector3.Distance(fish.transform.position, fish.currentTarget.position) < distance);

            Pointer.Tap(ScreenOf(4f, 0f));
            Engine.Run(2f);
            Assert.All(PlayerController.Movement.followingSlots, slot => Assert.True(slot.free));
        }

        /// <summary>
        /// The jellyfish climbs within 1 s while staying at x -22 (rounded to whole units). The
        /// crab at (2, -9) is hit by a tap at (1, -8). It plays "secondary_action" 1.5 s later and,
        /// 4 s after the tap, stands idle at x 10.
        /// </summary>
        [Fact]
        public void JellyfishRidesItsPathAndTheCrabWalksAcrossWhenTouched()
        {
            OpenSummerMap();
            var jellyfish = GameObject.Find("Jellyfish").transform;
            float y = jellyfish.position.y;
            Engine.Run(1f);
            Assert.True(jellyfish.position.y > y);
            Assert.Equal(-22f, jellyfish.position.x, 0);

            Transform crab = GameObject.Find("Crab").transform;
            Assert.Equal(new Vector3(2f, -9f, 0f), crab.position);
            Pointer.Tap(ScreenOf(1f, -8f));
            Engine.Run(1.5f);
            Assert.Equal("secondary_action", crab.GetComponent<SpineAnimationBase>().skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Engine.Run(2.5f);
            Assert.Equal(10f, crab.position.x, 0);
            Assert.Equal("idle", crab.GetComponent<SpineAnimationBase>().skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
        }

        /// <summary>
        /// DeltaAngle measures the wheel's turn across the 360-degree wrap: 45 degrees in 0.5 s.
        /// FarVent must stay unrotated with its particles stopped, so the test relies on it being
        /// out of range of the player's start. The leaf must be displaced from y 0, and the star
        /// animation's particles must be playing.
        /// </summary>
        [Fact]
        public void PropsMoveOnlyWhileThePlayerIsNear()
        {
            OpenSummerMap();
            Transform wheel = GameObject.Find("Wheel").transform, far = GameObject.Find("FarVent").transform;
            Transform leaf = GameObject.Find("Leaf").transform;
            float angle = wheel.eulerAngles.z;
            Engine.Run(0.5f);
            Assert.Equal(45f, Mathf.DeltaAngle(angle, wheel.eulerAngles.z), 0);
            Assert.Equal(0f, far.eulerAngles.z);
            Assert.False(far.GetComponent<ParticleSystem>().isPlaying);
            Assert.NotEqual(0f, leaf.localPosition.y);
            Assert.True(Find<SpineAnimationBase>().starAnimation.GetComponentInChildren<ParticleSystem>().isPlaying);
        }

        /// <summary>
        /// After the submarine settles near (-8, 3), SeaBackground must follow only the camera's x,
        /// pinned at y -2 and z 5. LightRays follow camera x and y at z 0, and PlayerShadow sits
        /// exactly on the player. The Spine plant's mesh must draw on "Foreground" at order 3.
        /// Within 6 s at least one child of WobblingIcons must rotate away from zero.
        /// </summary>
        [Fact]
        public void DressingKeepsToTheCameraAndThePlayer()
        {
            OpenSummerMap();
            Pointer.Tap(ScreenOf(-8f, 3f));
            Engine.Run(3f);
            Vector3 camera = Camera.main.transform.position;
            Assert.Equal(new Vector3(camera.x, -2f, 5f), GameObject.Find("SeaBackground").transform.position);
            Assert.Equal(new Vector3(camera.x, camera.y, 0f), GameObject.Find("LightRays").transform.position);
            Assert.Equal(PlayerController.Transform.position, GameObject.Find("PlayerShadow").transform.position);
            MeshRenderer plant = GameObject.Find("SpinePlant").GetComponent<MeshRenderer>();
            Assert.Equal("Foreground", plant.sortingLayerName);
            Assert.Equal(3, plant.sortingOrder);
            Transform icons = GameObject.Find("WobblingIcons").transform;
            Assert.True(Engine.RunUntil(() => icons.Cast<Transform>().Any(icon => icon.localEulerAngles.z != 0f), 6f));
        }
    }
}
