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
        static string[] Blocks() => Map.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).OrderBy(t => t.position.x).Select(t => t.name.Replace("(Clone)", "") + "@" + t.position.x).ToArray();

        [Fact]
        public void RoadLevelLaysTheChosenMapsBlocksEndToEndWithTheFreeMinigameAndSpawnsTheTruck()
        {
            OpenRoad(3, 1);

            Assert.Equal("Grue 1", Map.SelectedMap.name);
            Assert.False(Data.isMinigameMap);
            Assert.Equal(new[] { "Start@0", "Road1@40", "Zone@80", "Pizza@120", "Props@160", "Road2@200", "End@240" }, Blocks());
            Assert.Equal("Pizza", Data.currentMinigamePath);
            Assert.Equal((3, 1), (Data.lastCarID, Data.lastMapID));
            Assert.Equal("End(Clone)", Map.endBlock.name);
            Assert.Equal(Map.endBlock.GetComponentInChildren<EndGameAnimationController>(), Map.endingController);
            Assert.All(Object.FindObjectsOfType<ZippyTerrain2D>(), ground => Assert.True(ground.GroundsCreated >= 1));
            Assert.Equal(3, Truck.carID);
            Assert.Equal(Map.carStartPosition.position, Truck.transform.position);
            Assert.True(Truck.isPlayer);
            Assert.True(Truck.isGrounded);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SubscribersGetThePaintshopAndKeepTheirMinigameWhenComingBack()
        {
            OpenRoad(0, 2, true);

            string[] blocks = Blocks();
            Assert.Equal("Paintshop@200", blocks[5]);
            string minigame = Data.currentMinigamePath;
            Assert.Contains(minigame, new[] { "Lavomatic", "Pizza", "Destroyer" });
            Assert.Equal(minigame + "@120", blocks[3]);

            Data.firstEnteredMinigame = true;
            Camera.main.GetComponent<FollowCameraCR>().LoadLevel(RoadScenes.Road);
            Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null && Map.endBlock != null, 20f));
            Assert.Equal(minigame + "@120", Blocks()[3]);
        }

        [Fact]
        public void UnknownMapFallsBackToTheCrane()
        {
            OpenRoad(1, 9);

            Assert.Equal(3, Data.carID);
            Assert.InRange(Data.mapID, 0, 3);
            Assert.Equal("Grue " + Data.mapID, Map.SelectedMap.name);
            Assert.Equal(3, Truck.carID);
        }
    
        [Fact]
        public void CityLoopsItsBlocksAroundTheTruckBothWays()
        {
            OpenRoad(-1, 2);

            Assert.True(Data.isMinigameMap);
            Assert.Equal(-1, Data.mapID);
            Assert.Equal(new[] { "City4@-40", "City1@0", "City2@40", "City3@80" }, Blocks());
            Assert.Equal(Map.carStartPosition.position.x + 2f, Truck.transform.position.x);
            Assert.False(Truck.allowLifting);

            PlaceTruck(100f);
            Engine.Run(0.5f);
            Assert.Equal(new[] { "City2@40", "City3@80", "City1@120", "City4@160" }, Blocks());

            PlaceTruck(30f);
            Engine.Run(0.5f);
            Assert.Equal(new[] { "City4@0", "City2@40", "City3@80", "City1@120" }, Blocks());
        }

        [Fact]
        public void CityFarAwayStartsAgainInTheManagedScenes()
        {
            OpenRoad(-1, -1);

            PlaceTruck(25001f);
            Engine.Run(0.5f);

            Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null && Truck.transform.position.x < 100f, 20f));
            Assert.NotNull(Find<JALRITO.Managers.GameManagerJALRITO>());
            Assert.Empty(Engine.Errors);
        }
    }
}
