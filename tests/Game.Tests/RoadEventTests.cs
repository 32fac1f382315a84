/*
 * Tests of the Roadworks road built on the RoadTest helpers: a test opens the road with a vehicle
 * and map, moves the truck with PlaceTruck, holds a pointer near the right edge to drive, advances
 * engine time and then asserts on the truck, camera, NPC manager, sound and log state. Several
 * tests build a CarlTriggerBehaviour zone at runtime with Build.Add and check what it changes
 * while the truck is inside and what it restores once the truck leaves. Each test starts from the
 * fresh engine and empty player folder that GameTest sets up.
 */
using CR;
using CR.Managers;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What happens on the road as the truck drives: the event zone, the NPC truck, the help arrow
    /// and the ending.
    /// </summary>
    public class RoadEventTests : RoadTest
    {
        [Fact]
        public void EventZoneSlowsTheTruckFramesTheCameraAndGivesBackTheDefaultsOnExit()
        {
            // Vehicle 3 on map 0; the assertions below rely on the road this pair opens, which
            // holds an object named EventZone.
            OpenRoad(3, 0);
            var zone = GameObject.Find("EventZone").GetComponent<CarlTriggerBehaviour>();
            var follow = Camera.main.GetComponent<FollowCameraCR>();
            var arrow = Find<HelpMovementCanvas>();

            // Blocks are 40 units wide from x 0, so x 80 is the start of the third block; the
            // bridge sound is checked after only the two steps PlaceTruck runs, before the 1.5 s
            // run.
            PlaceTruck(80f);
            Assert.True(Sounding("SFX/Road/bridge"));
            Engine.Run(1.5f);

            Assert.Equal(CR.Constants.Layers.CarlTriggerLayer, zone.gameObject.layer);
            Assert.True(Logged("Start Road Event: road_bridge"));
            // While inside the zone the truck is slowed to 0.5 with an acceleration time of 2, the
            // camera uses a custom size of 12 and the help arrow is blocked.
            Assert.True(Truck.isSlowed);
            Assert.Equal(0.5f, Truck.slowedSpeed, 2);
            Assert.Equal(2f, Truck.accelerationTime);
            Assert.True(Truck.digZoneWithPNJ);
            Assert.True(follow.useCustomCamAmplitude);
            Assert.Equal(12f, follow.customCamSize);
            Assert.True((bool)Engine.Get(arrow, "blockArrow"));

            // x 101 is past the zone; on exit the zone's collider is turned off and every value
            // goes back to its default, speed 1 and acceleration time 1.
            PlaceTruck(101f);
            Engine.Run(1.5f);

            Assert.True(Logged("End Road Event: road_bridge"));
            Assert.False(zone.GetComponent<Collider2D>().enabled);
            Assert.False(Truck.isSlowed);
            Assert.Equal(1f, Truck.slowedSpeed, 2);
            Assert.Equal(1f, Truck.accelerationTime);
            Assert.False(Truck.digZoneWithPNJ);
            Assert.False(follow.useCustomCamAmplitude);
            Assert.False((bool)Engine.Get(arrow, "blockArrow"));
        }

        [Fact]
        public void NPCTruckWithItsCacheComesInBehindFollowsAndLeavesAhead()
        {
            OpenRoad(3, 0);
            // With vehicle 3 and map 0 the NPC index is 1, giving the car named Tom, and the
            // manager reports an NPC before any driving.
            Assert.Equal(1, Data.pnjIndex);
            Assert.Equal("Tom", PNJManagerRoadworks.Instance.pnjInfo.carName);
            Assert.True(PNJManagerRoadworks.PNJExists());

            PlaceTruck(58f);
            // A pointer at 90% of the width drives forward; it is held until the truck passes x
            // 78, long enough for the NPC to be generated and play its entry sound.
            Pointer.Down(ScreenShare(0.9f));
            Assert.True(Engine.RunUntil(() => Find<PNJFollowPlayer>().generator.generatedPNJ != null, 3f));
            Assert.True(Engine.RunUntil(() => Sounding("SFX/PNJ/Tom_enter"), 2f));
            Assert.True(Engine.RunUntil(() => Truck.transform.position.x > 78f, 10f));
            Pointer.Up();
            Engine.Run(0.5f);

            GameObject npc = Find<PNJFollowPlayer>().generator.generatedPNJ;
            Assert.Equal("Tom(Clone)", npc.name);
            // The spawned clone is checked for its scale, depth, visible cache, ground-eating
            // sound and wheels that point back to its own movement script, with the Pince child
            // inactive.
            Assert.Equal(new Vector3(1.3f, 1.3f, 1f), npc.transform.localScale);
            Assert.Equal(-0.5f, npc.transform.position.z);
            Assert.True(npc.transform.Find("Body/Cache").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(new[] { "SFX/PNJ/eat_ground" }, npc.GetComponentInChildren<DynamicGroundMesh>().eatGroundSounds);
            Assert.All(npc.GetComponent<WheelJointCarMovement>().wheels, wheel => Assert.Equal(npc.GetComponent<WheelJointCarMovement>(), wheel.GetComponent<DigginWheel>().carScript));
            Assert.False(npc.transform.Find("Pince").gameObject.activeSelf);
            Engine.Run(4f);
            // After four seconds of following, the NPC must sit between 8 and 10 units behind the
            // truck.
            Assert.InRange(npc.transform.position.x, Truck.transform.position.x - 10f, Truck.transform.position.x - 8f);

            // At x 102 the NPC leaves: it is deactivated, moved under the manager's transform, and
            // the event zone's collider is off.
            PlaceTruck(102f);
            Assert.True(Engine.RunUntil(() => !npc.activeSelf, 10f));
            Assert.Equal(PNJManagerRoadworks.Instance.transform, npc.transform.parent);
            Assert.False(GameObject.Find("EventZone").GetComponent<Collider2D>().enabled);
        }

        [Fact]
        public void ATriggerAskingWhileTheNPCTruckLoadsGetsThatOneTruckAtItsPlace()
        {
            // The road is loaded directly instead of through OpenRoad so the test can act once the
            // manager's transformPosition is set but before any NPC exists.
            OpenGarage();
            Data.carID = 3;
            ELLEDEX.ScenesManager.Instance.FadeAndLoadSceneAddressable(RoadScenes.Road);
            Assert.True(Engine.RunUntil(() => PNJManagerRoadworks.Instance != null && Engine.Get(PNJManagerRoadworks.Instance, "transformPosition") != null, 20f));
            Assert.False(PNJManagerRoadworks.PNJExists());

            Transform trigger = new GameObject("Trigger").transform;
            trigger.position = new Vector3(30f, RoadScenes.TruckY, 0f);
            GameObject given = null;
            // The last argument is a callback that receives the car; three more steps let it
            // settle at the trigger.
            PNJManagerRoadworks.AssignPNJ(trigger, true, 1f, null, car => given = car);
            Assert.True(Engine.RunUntil(() => given != null, 2f));
            Engine.Step(3);

            Assert.True(given.activeSelf);
            Assert.Equal(trigger, given.transform.parent);
            Assert.Equal(30f, given.transform.position.x);
            // Counting inactive objects too, exactly one Tom clone exists in the scene, so the
            // request did not create a second truck, and no error was logged.
            Assert.Single(System.Linq.Enumerable.SelectMany(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(),
                root => root.GetComponentsInChildren<WheelJointCarMovement>(true)), car => car.name == "Tom(Clone)");
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void HelpArrowShowsWhenIdleAndFadesWhileTouching()
        {
            OpenRoad(3, 0);
            CanvasGroup arrow = Find<HelpMovementCanvas>().GetComponent<CanvasGroup>();
            Engine.Run(1f);
            // Idle for one second, the arrow shows at alpha 0.6.
            Assert.Equal(0.6f, arrow.alpha, 2);

            Pointer.Down(ScreenShare(0.9f));
            Engine.Run(3f);
            Assert.Equal(0f, arrow.alpha, 2);
            Pointer.Up();
            // Two seconds after release the arrow is still hidden and by four seconds it is back
            // at 0.6, so it returns between two and four seconds after the finger lifts.
            Engine.Run(2f);
            Assert.Equal(0f, arrow.alpha, 2);
            Engine.Run(2f);
            Assert.Equal(0.6f, arrow.alpha, 2);
        }

        [Fact]
        public void EndingDrivesTheTruckToItsPlaceTheNPCJumpsOnItAndTheGarageComesBack()
        {
            // DriveFromGarage picks the crane and the middle television's map; x 215 lies in the
            // sixth 40-unit block, which spans x 200 to 240.
            DriveFromGarage();
            EndGameAnimationController ending = Map.endingController;
            PlaceTruck(215f);

            Pointer.Down(ScreenShare(0.9f));
            Assert.True(Engine.RunUntil(() => ending.isInEnding, 5f));
            // The finger is needed only until the ending starts; from then on the truck's own
            // movement is off and the ending drives it.
            Pointer.Up();
            Assert.True(Logged("End Road Level: level_grue_1 Finished"));
            Assert.True(Logged("End Road Mode: road Finished"));
            Assert.True(Truck.carMove.isInEnding);
            Assert.False(Truck.carMove.allowCarMovement);
            Assert.True(Camera.main.GetComponent<FollowCameraCR>().isInEnding);
            Assert.True(ending.particlesParent.activeSelf);

            // autoMove turning off marks the truck's arrival, which must be within 2 units of
            // carFinalPos, with the brake sound and the NPC car parented to pnjPos.
            Assert.True(Engine.RunUntil(() => !Truck.autoMove, 10f));
            Assert.InRange(Truck.transform.position.x, ending.carFinalPos.position.x - 2f, ending.carFinalPos.position.x + 2f);
            Assert.True(Sounding("SFX/Car/brake"));
            Assert.Equal(ending.pnjPos, ending.pnjCar.transform.parent);
            Assert.True(Engine.RunUntil(() => Truck.spineTransform.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName == "wink", 3f));
            Engine.Run(1f);
            Assert.Equal(ending.screenZoom, Camera.main.orthographicSize, 1);

            // Returning to the garage resets both ids to -1 and the saved truck position to zero.
            Assert.True(Engine.RunUntil(() => Settled(GarageScenes.Garage), 10f));
            Assert.Equal((-1, -1), (Data.carID, Data.mapID));
            Assert.Equal(Vector3.zero, Data.carPos);
        }
    
        [Fact]
        public void CustomCameraZoneHoldsTheCameraChangesGravityAndSendsPropsAway()
        {
            // The zone built below sits at x 40 with a 10 by 20 collider, so it spans x 35 to 45.
            OpenRoad(3, 0);
            PlaceTruck(20f);
            Engine.Run(2f);
            // The prop is placed near the camera before the zone exists so that the zone's
            // fall-down-on-enter rule has an on-screen prop to remove.
            GameObject prop = new GameObject("Barrel");
            prop.transform.position = Camera.main.transform.position + new Vector3(2f, 0f, 10f);
            prop.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            prop.AddComponent<BoxCollider2D>();
            prop.AddComponent<Rigidbody2D>().isKinematic = true;
            prop.AddComponent<Physicstouch>();
            GameObject zone = new GameObject("CraneZone");
            zone.transform.position = new Vector3(40f, 0f, 0f);
            zone.AddComponent<BoxCollider2D>().size = new Vector2(10f, 20f);
            Transform view = new GameObject("CraneView").transform;
            view.position = new Vector3(45f, 4f, 0f);
            Build.Add<CarlTriggerBehaviour>(zone, ("changeCamToCustom", true), ("customCamPosition", view), ("camSize", 14f), ("changeYCamPos", true),
                ("changeGravity", true), ("newGravity", 3f), ("makeScreenPhysicsTouchFallDownOnEnter", true),
                ("playSound", true), ("soundName", "SFX/Road/crane_loop"), ("isLoopSound", true));
            // One step lets the new zone start before the truck is moved into it.
            Engine.Step();

            PlaceTruck(40f);
            Engine.Run(3f);

            // Inside, the follow camera is off and the camera holds the custom view at x 45, y 4
            // and size 14; gravity is 3, the loop sound plays and the prop has been destroyed.
            Assert.False(Camera.main.GetComponent<FollowCameraCR>().enabled);
            Assert.Equal(45f, Camera.main.transform.position.x, 0);
            Assert.Equal(4f, Camera.main.transform.position.y, 0);
            Assert.Equal(14f, Camera.main.orthographicSize, 0);
            Assert.Equal(3f, Truck.carRigidbody2D.gravityScale);
            Assert.True(Sounding("SFX/Road/crane_loop"));
            Assert.True(prop == null);

            // x 70 is past the zone's right edge at 45, so the follow camera comes back and
            // gravity returns to startingGravity.
            PlaceTruck(70f);
            Engine.Run(1f);
            Assert.True(Camera.main.GetComponent<FollowCameraCR>().enabled);
            Assert.Equal(Truck.startingGravity, Truck.carRigidbody2D.gravityScale);
        }

        [Fact]
        public void APropInAZoneLeavesTheTruckOutsideItAlone()
        {
            // The truck stays at x 20 while the zone spans x 195 to 205; only the prop is inside
            // it.
            OpenRoad(3, 0);
            PlaceTruck(20f);
            Engine.Run(1f);
            GameObject zone = new GameObject("LockZone");
            zone.transform.position = new Vector3(200f, 0f, 0f);
            zone.AddComponent<BoxCollider2D>().size = new Vector2(10f, 20f);
            Build.Add<CarlTriggerBehaviour>(zone, ("changeCarValues", true), ("allowCarMovement", false), ("changeGravity", true), ("newGravity", 3f),
                ("makeScreenPhysicsTouchFallDownInsideZone", true));
            GameObject prop = new GameObject("Barrel");
            prop.transform.position = zone.transform.position;
            prop.AddComponent<BoxCollider2D>();
            prop.AddComponent<Rigidbody2D>().isKinematic = true;
            prop.AddComponent<Physicstouch>();
            Engine.Run(1f);

            // The prop inside the zone must not pass the zone's movement lock or gravity change to
            // the truck outside it.
            Assert.True(Truck.carMove.allowCarMovement);
            Assert.Equal(Truck.startingGravity, Truck.carRigidbody2D.gravityScale);
        }
    }
}
