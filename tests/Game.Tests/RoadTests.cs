/*
 * Opens the road level, either through the garage or directly with chosen car and map ids. It
 * checks the blocks the map generator lays, the truck's spawn, the city's block looping and its
 * reset when far away, the return from a minigame house, and the finger controls. Layouts are
 * compared through Blocks, which turns the generator's cloned children into one ordered array of
 * name@x strings. Every test starts with OpenRoad or DriveFromGarage, since the truck and the map
 * generator are looked up in the loaded road scene.
 */
using System.Linq;
using CR;
using CR.Managers;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The road level: its blocks, the truck, driving it, the camera and the city.
    /// </summary>
    public class RoadTests : RoadTest
    {
        /// <summary>
        /// Keeps only children whose names end in "(Clone)", sorts them by x and writes each as
        /// name@x. For example, a Road1 clone at x 40 gives "Road1@40".
        /// </summary>
        static string[] Blocks() => Map.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).OrderBy(t => t.position.x).Select(t => t.name.Replace("(Clone)", "") + "@" + t.position.x).ToArray();

        [Fact]
        public void RoadLevelLaysTheChosenMapsBlocksEndToEndWithTheFreeMinigameAndSpawnsTheTruck()
        {
            // Picks the vehicle and the map through the garage menu, as a child would, instead of
            // setting the ids directly.
            DriveFromGarage();

            Assert.Equal("Grue 1", Map.SelectedMap.name);
            Assert.False(Data.isMinigameMap);
            // Seven blocks 40 units apart run from 0 to 240, and the minigame slot at 120 holds
            // Pizza, matching currentMinigamePath.
            Assert.Equal(new[] { "Start@0", "Road1@40", "Zone@80", "Pizza@120", "Props@160", "Road2@200", "End@240" }, Blocks());
            Assert.Equal("Pizza", Data.currentMinigamePath);
            // The garage's choice is recorded as the last car 3 and the last map 1.
            Assert.Equal((3, 1), (Data.lastCarID, Data.lastMapID));
            Assert.Equal("End(Clone)", Map.endBlock.name);
            Assert.Equal(Map.endBlock.GetComponentInChildren<EndGameAnimationController>(), Map.endingController);
            // Every ZippyTerrain2D must have built at least one ground. Assert.All also passes if
            // none exist.
            Assert.All(Object.FindObjectsOfType<ZippyTerrain2D>(), ground => Assert.True(ground.GroundsCreated >= 1));
            Assert.Equal(3, Truck.carID);
            Assert.Equal(Map.carStartPosition.position, Truck.transform.position);
            Assert.True(Truck.isPlayer);
            Assert.True(Truck.isGrounded);
            // Any error logged during the whole load fails the test.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SubscribersGetThePaintshopAndKeepTheirMinigameWhenComingBack()
        {
            // The third argument buys the lifetime subscription before the road loads, which is
            // what puts the Paintshop in slot 5 at x 200.
            OpenRoad(0, 2, true);

            string[] blocks = Blocks();
            Assert.Equal("Paintshop@200", blocks[5]);
            string minigame = Data.currentMinigamePath;
            // The minigame may be any of three, so it is read once, and the same name is then
            // expected at 120 after the reload.
            Assert.Contains(minigame, new[] { "Lavomatic", "Pizza", "Destroyer" });
            Assert.Equal(minigame + "@120", blocks[3]);

            // With firstEnteredMinigame set, reloading through the camera must keep the minigame
            // chosen before rather than pick it again.
            Data.firstEnteredMinigame = true;
            Camera.main.GetComponent<FollowCameraCR>().LoadLevel(RoadScenes.Road);
            Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null && Map.endBlock != null, 20f));
            Assert.Equal(minigame + "@120", Blocks()[3]);
        }

        [Fact]
        public void UnknownMapFallsBackToTheCrane()
        {
            // Map 9 doesn't exist, so car 1 falls back to the crane, car 3. The map id lands
            // between 0 and 3, and the selected map is named "Grue " followed by that id.
            OpenRoad(1, 9);

            Assert.Equal(3, Data.carID);
            Assert.InRange(Data.mapID, 0, 3);
            Assert.Equal("Grue " + Data.mapID, Map.SelectedMap.name);
            Assert.Equal(3, Truck.carID);
        }
    
        [Fact]
        public void CityLoopsItsBlocksAroundTheTruckBothWays()
        {
            // Car -1 gives a city map, and mapID becomes -1 even though 2 was passed.
            OpenRoad(-1, 2);

            Assert.True(Data.isMinigameMap);
            Assert.Equal(-1, Data.mapID);
            Assert.Equal(new[] { "City4@-40", "City1@0", "City2@40", "City3@80" }, Blocks());
            // The city truck starts two units right of carStartPosition, and lifting is off there.
            Assert.Equal(Map.carStartPosition.position.x + 2f, Truck.transform.position.x);
            Assert.False(Truck.allowLifting);

            PlaceTruck(100f);
            Engine.Run(0.5f);
            // With the truck at 100, the blocks left behind jump ahead: City1 moves from 0 to 120
            // and City4 from -40 to 160.
            Assert.Equal(new[] { "City2@40", "City3@80", "City1@120", "City4@160" }, Blocks());

            PlaceTruck(30f);
            Engine.Run(0.5f);
            // Back at 30, the front block wraps behind: City4 moves from 160 to 0, giving 0, 40,
            // 80, 120.
            Assert.Equal(new[] { "City4@0", "City2@40", "City3@80", "City1@120" }, Blocks());
        }

        [Fact]
        public void CityFarAwayStartsAgainInTheManagedScenes()
        {
            OpenRoad(-1, -1);

            // Far out at x 25001 the city reloads. The test waits for the truck to be back below x
            // 100 and for the managed game scene's GameManagerJALRITO to exist.
            PlaceTruck(25001f);
            Engine.Run(0.5f);

            Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null && Truck.transform.position.x < 100f, 20f));
            Assert.NotNull(Find<JALRITO.Managers.GameManagerJALRITO>());
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void TruckAndCameraComeBackFromTheMinigameHouseWhereTheyLeft()
        {
            OpenRoad(3, 0);
            // The Pizza house stands near the Pizza block at 120. The three seconds let the camera
            // settle, so its position can be compared after the return.
            PlaceTruck(117f);
            Engine.Run(3f);
            Vector3 camera = Camera.main.transform.position;

            Tap(GameObject.Find("PizzaHouse").transform.position);

            Assert.True(Data.firstEnteredMinigame);
            // The saved car position is one unit above the placed truck: x 117 at TruckY + 1.
            Assert.Equal(new Vector3(117f, RoadScenes.TruckY + 1f, 0f), Data.carPos);
            Assert.Equal(camera, Data.cameraPos);
            Assert.True(Engine.RunUntil(() => Settled(CR.Constants.Scenes.Pizza), 10f));
            UIClick.Click(GameObject.Find("BackButton"));
            // The camera is checked as soon as FollowCameraCR is active again, before the test
            // waits for the truck to reappear.
            Assert.True(Engine.RunUntil(() => Find<FollowCameraCR>() != null && Find<FollowCameraCR>().isActiveAndEnabled, 10f));
            Engine.Step(2);
            Assert.Equal(camera, Camera.main.transform.position);
            Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null, 10f));
            Engine.Step(2);
            Assert.Equal(new Vector3(117f, RoadScenes.TruckY + 1f, 0f), Truck.transform.position);
            Engine.Run(1f);
            // A second after the return, the saved camera position has been reset to zero.
            Assert.Equal(Vector3.zero, Data.cameraPos);
        }

        [Fact]
        public void SceneTruckBecomesThePlayersAndLateListenersGetItAtOnce()
        {
            OpenRoad(3, 0);
            // A copy of the player's truck with SetAsPlayerCarCR added becomes the car that Truck
            // returns.
            GameObject sceneTruck = Object.Instantiate(Truck.gameObject);
            sceneTruck.AddComponent<SetAsPlayerCarCR>();

            Assert.Equal(sceneTruck.GetComponent<WheelJointCarMovement>(), Truck);
            WheelJointCarMovement told = null;
            // A listener added after the car is set is called at once, so told is filled without
            // running a frame.
            Data.AddOnCarSetListener(car => told = car);
            Assert.Equal(Truck, told);
        }
    
        [Fact]
        public void FingerNearTheRightEdgeDrivesForwardFasterTowardTheEdgeAndBrakesOnRelease()
        {
            OpenRoad(3, 0);
            float startX = Truck.transform.position.x;

            // At 77.5% of the width moveDir is 0.5. At 90% it reaches 1 and dirSpeed reaches
            // maxFwdSpeed, so the forward command grows toward the right edge.
            Pointer.Down(ScreenShare(0.775f));
            Engine.Run(0.5f);
            Assert.Equal(0.5f, Truck.moveDir, 2);
            Pointer.Move(ScreenShare(0.9f));
            Engine.Run(1.5f);
            Assert.Equal(1f, Truck.moveDir);
            Assert.Equal(Truck.maxFwdSpeed, Truck.dirSpeed);
            Assert.True(Truck.transform.position.x > startX + 5f);
            Pointer.Up();
            Engine.Step(2);

            // Within two frames of release, moveDir is 0 and the brake sound plays.
            Assert.Equal(0f, Truck.moveDir);
            Assert.True(Sounding("SFX/Car/brake"));
        }

        [Fact]
        public void FingerNearTheLeftEdgeReversesButTheTopLeftCornerStops()
        {
            OpenRoad(3, 0);
            PlaceTruck(60f);

            // At 10% of the width the truck reverses with moveDir -1 and backs from 60 to below 57
            // in a second. Moving the same finger up to 90% of the height stops it.
            Pointer.Down(ScreenShare(0.1f));
            Engine.Run(1f);
            Assert.Equal(-1f, Truck.moveDir);
            Assert.True(Truck.transform.position.x < 57f);
            Pointer.Move(ScreenShare(0.1f, 0.9f));
            Engine.Run(0.5f);
            Assert.Equal(0f, Truck.moveDir);
            Pointer.Up();
        }

        [Fact]
        public void LiftedTruckFollowsTheFingerAndIgnoresTheDrivingFinger()
        {
            OpenRoad(3, 0);
            PlaceTruck(60f);
            Engine.Run(2f);
            Vector2 body = Screen(Truck.transform.position);

            // Finger 0 on the truck's body lifts it. Finger 1 at the driving edge is ignored while
            // the lift lasts, then drives with moveDir 1 once finger 0 lets go.
            Pointer.Down(body, 0);
            Engine.Step(3);
            Assert.True(Truck.isLifted);
            Pointer.Down(ScreenShare(0.9f), 1);
            Pointer.Move(body + new Vector2(0f, 150f), 0);
            Engine.Run(1f);
            Assert.Equal(0f, Truck.moveDir);
            Assert.True(Truck.transform.position.y > RoadScenes.TruckY + 1f);
            Pointer.Up(0);
            Engine.Step(3);
            Assert.False(Truck.isLifted);
            Engine.Run(0.5f);
            Assert.Equal(1f, Truck.moveDir);
            Pointer.Up(1);
        }

        [Fact]
        public void DrivingFingerDoesNothingWhileTheRoadHoldsTheTruck()
        {
            OpenRoad(3, 0);
            // With allowCarMovement off, a driving finger leaves moveDir at 0 and the truck at its
            // start position.
            Truck.carMove.allowCarMovement = false;

            Hold(0.9f, 1f);

            Assert.Equal(0f, Truck.moveDir);
            Assert.Equal(Map.carStartPosition.position, Truck.transform.position);
        }
    }
}
