/*
 * Opens the road with car 3 and map 0 and checks how the props block and the backgrounds respond.
 * It covers a tapped prop's touch and idle animations and sounds, the spring, the building, the
 * spawner and the balloons reacting to the truck, the concrete, the cone and the mud met on the
 * way, and the parallax and looping of the backgrounds. Every test calls OpenRoad first, because
 * the props and the truck are looked up in the road scene. PlaceTruck then moves the truck and
 * steps two frames, so physics sees the new position before anything is driven.
 */
using System.Linq;
using CR;
using Host;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Props of the road's props block (from x 140 to 180) and the backgrounds.
    /// </summary>
    public class RoadPropsTests : RoadTest
    {
        /// <summary>
        /// Finds the object by its scene name and returns its component. GameObject.Find returns
        /// null for a missing or inactive object, so the chained GetComponent then throws and fails
        /// the test at the lookup.
        /// </summary>
        static T Prop<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

        [Fact]
        public void TappedPropPlaysItsTouchAnimationMovesAndIdlesAgainAfterIt()
        {
            OpenRoad(3, 0);
            // At 136 the truck is four units before the props block at 140. The three seconds run
            // next let the camera settle before the prop's screen position is used for the tap.
            PlaceTruck(136f);
            Engine.Run(3f);
            var prop = Prop<Animationtouch>("TapProp");
            // The child named moveTransform marks where the prop ends up. Its world position is
            // read before the tap because the prop itself is moved there afterwards.
            Vector3 target = prop.transform.Find("moveTransform").position;

            Tap(prop.transform.position);

            Assert.Equal("touch", prop.skeleton.AnimationName);
            Assert.True(Sounding("SFX/Props/touch"));
            // The touch animation must finish and hand back to idle within five seconds of engine
            // time. RunUntil returns false on timeout, which fails the assertion.
            Assert.True(Engine.RunUntil(() => prop.skeleton.AnimationName == "idle", 5f));
            Assert.Equal(target, prop.transform.position);
            Assert.True(Sounding("SFX/Props/idle"));
        }

        [Fact]
        public void SpringBuildingSpawnerAndBalloonsReactToTheTruckDrivingIn()
        {
            OpenRoad(3, 0);
            SkeletonAnimation building = Prop<TriggerSpineAnimationCR>("Building").spineAnimation;
            Transform balloon = GameObject.Find("Balloon2").transform;
            var spawner = Prop<InteractableObjectSpawner>("Spawner");
            // At 146 the truck stands on the props block behind the spring, so driving forward
            // reaches the spring within the three seconds allowed for the jump.
            PlaceTruck(146f);
            // Before the truck arrives, the building is frozen on its "open" animation with
            // timeScale 0.
            Assert.Equal(0f, building.timeScale);
            Assert.Equal("open", building.AnimationName);

            // A finger at 90% of the width drives forward and stays down through the whole
            // sequence. It is lifted only after the truck has passed x 170.
            Pointer.Down(ScreenShare(0.9f));
            Assert.True(Engine.RunUntil(() => Truck.isJumping, 3f));
            // While the truck jumps it can't be lifted. allowLifting comes back once the jump
            // ends, as checked a few lines below.
            Assert.False(Truck.allowLifting);
            Assert.True(Sounding("SFX/Props/spring"));
            Assert.Equal("ressort_on", GameObject.Find("Spring").GetComponentInChildren<SkeletonAnimation>().AnimationName);
            Assert.True(Engine.RunUntil(() => building.timeScale == 1f, 3f));
            Assert.True(Engine.RunUntil(() => building.AnimationName == "idle", 3f));
            // The waits follow the order the truck meets things in: spring, building, spawner.
            // Each wait starts only after the previous one succeeded.
            Assert.True(Engine.RunUntil(() => !spawner.IsInteractable, 3f));
            Assert.False(Truck.isJumping);
            Assert.True(Truck.allowLifting);
            Assert.True(Engine.RunUntil(() => Truck.transform.position.x > 170f, 5f));
            Pointer.Up();
            Engine.Run(2f);

            // Two seconds after release, each reaction has reset: the building is frozen on "open"
            // again, and the spawner is interactable at full alpha.
            Assert.Equal(("open", 0f), (building.AnimationName, building.timeScale));
            Assert.True(spawner.IsInteractable);
            Assert.Equal(1f, spawner.GetComponent<SpriteRenderer>().color.a, 2);
            // Balloon2 is checked only for a height between 15 and 20 once the truck has gone by.
            Assert.InRange(balloon.position.y, 15f, 20f);
        }

        [Fact]
        public void ConcreteConeAndMudAreMetOnTheWay()
        {
            OpenRoad(3, 0);
            // A bare object on the mud layer, with a box collider and a body without gravity, sits
            // at x 179 half a unit above the ground. That is ahead of the truck's start at 168, so
            // the truck drives into it.
            GameObject mudBall = new GameObject("MudBall") { layer = CR.Constants.Layers.Mud };
            mudBall.AddComponent<BoxCollider2D>();
            mudBall.AddComponent<Rigidbody2D>().gravityScale = 0f;
            mudBall.transform.position = new Vector3(179f, RoadScenes.GroundY + 0.5f, 0f);
            PlaceTruck(168f);

            Pointer.Down(ScreenShare(0.9f));
            // The waits run in order, each within three seconds: the truck touches the concrete,
            // the cone sound plays, and the concrete contact ends.
            Assert.True(Engine.RunUntil(() => Truck.isTouchingBeton, 3f));
            Assert.True(Engine.RunUntil(() => Sounding("SFX/Props/cone"), 3f));
            Assert.True(Engine.RunUntil(() => !Truck.isTouchingBeton, 3f));
            Pointer.Up();

            // Unity's == is true for a destroyed object, so this checks that the mud ball was
            // destroyed while the truck still exists.
            Assert.True(mudBall == null);
            Assert.NotNull(Truck);
        }

        [Fact]
        public void BackgroundsFollowTheCameraAndLoopAroundTheTruck()
        {
            OpenRoad(3, 0);
            Transform far = GameObject.Find("FarBackground").transform, near = GameObject.Find("NearBackground").transform;
            Assert.Equal(4, far.childCount);
            // There are four far pieces, 29.95 units apart at 0, 29.95, 59.9 and 89.85. Rounding
            // to two places keeps float noise out of the comparison.
            Assert.Equal(new[] { 0f, 29.95f, 59.9f, 89.85f }, far.Cast<Transform>().Select(t => (float)System.Math.Round(t.localPosition.x, 2)));
            Assert.Equal(6, near.childCount);
            Transform clouds = GameObject.Find("Clouds").transform;
            Assert.Equal(5, clouds.childCount);
            // Clouds are checked against ranges, not exact values: alpha, scale and height each
            // stay within fixed bounds, and each cloud lies 22 to 40 units right of the one
            // before.
            for (int i = 0; i < 5; i++)
            {
                Transform cloud = clouds.GetChild(i);
                Assert.InRange(cloud.GetComponent<SpriteRenderer>().color.a, 0.3f, 1f);
                Assert.InRange(cloud.localScale.x, 0.5f, 1.5f);
                Assert.InRange(cloud.localPosition.y, 0f, 40f);
                if (i > 0)
                    Assert.InRange(cloud.localPosition.x - clouds.GetChild(i - 1).localPosition.x, 22f, 40f);
            }

            PlaceTruck(200f);
            Engine.Run(3f);

            float cameraX = Camera.main.transform.position.x;
            // The far background moves at half the camera's speed about x -20. With the camera at
            // 200, -20 - (-20 - 200) * 0.5 = 90, compared to one decimal.
            Assert.Equal(-20f - (-20f - cameraX) * 0.5f, far.position.x, 1);
            // Every near piece must lie between 60 units behind and 180 units ahead of the truck
            // at 200. That holds only if the pieces were moved along with the truck.
            Assert.All(near.Cast<Transform>(), piece => Assert.InRange(piece.position.x - 200f, -60f, 180f));
        }

        [Fact]
        public void CityTakesItsOwnFarBackgroundAndTintsTheNearOne()
        {
            // Car -1 with map -1 opens the city. There every far piece comes from the CityFar set,
            // and every near sprite takes the map's nearCityColor.
            OpenRoad(-1, -1);

            Transform far = GameObject.Find("FarBackground").transform, near = GameObject.Find("NearBackground").transform;
            Assert.All(far.Cast<Transform>(), piece => Assert.StartsWith("CityFar", piece.name));
            Assert.All(near.GetComponentsInChildren<SpriteRenderer>(), piece => Assert.Equal(Map.nearCityColor, piece.color));
        }
    }
}
