/*
 * Checks how the road camera follows the truck, its zoom and framing buttons, and the tool button
 * at a roadworks event. Each test opens a road with OpenRoad(3, 0), then drives the truck, the
 * pointer or the camera component directly. Follow looks up the FollowCameraCR on the main camera
 * on every access, so after a road reload it returns the new scene's component.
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
    /// The road camera following the truck, its buttons and the truck's tool at a road event.
    /// </summary>
    public class RoadCameraTests : RoadTest
    {
        static FollowCameraCR Follow => Camera.main.GetComponent<FollowCameraCR>();

        [Fact]
        public void CameraZoomsOutWithSpeedKeepsTheTruckBehindCentreAndStaysRightOfItsMinimum()
        {
            OpenRoad(3, 0);

            // Resting size is 10 × 1.3333 divided by the 1920/1080 aspect, which is about 10 ×
            // 0.75 = 7.5.
            Assert.Equal(10f * 1.3333f / (1920f / 1080f), Camera.main.orthographicSize, 2);
            Assert.Equal(-8f, Camera.main.transform.position.x, 2);
            Assert.Equal(-10f, Camera.main.transform.position.z);

            // Holding at 90% of the screen width drives the truck. The size then nears 7.5 + 3.5 ×
            // 0.75 ≈ 10.13, and the truck stays left of 40% of the screen width.
            Pointer.Down(ScreenShare(0.9f));
            Engine.Run(4f);
            Assert.Equal(7.5f + 3.5f * 1.3333f / (1920f / 1080f), Camera.main.orthographicSize, 1);
            Assert.True(Screen(Truck.transform.position).x < UnityEngine.Screen.width * 0.4f);
            Pointer.Up();

            // With the truck moved up to y 40, the camera y settles at GroundY + 0.5 + 15 instead
            // of following it.
            Truck.transform.position = new Vector3(60f, 40f, 0f);
            Engine.Run(4f);
            Assert.Equal(RoadScenes.GroundY + 0.5f + 15f, Camera.main.transform.position.y, 1);
        }

        [Fact]
        public void ToolButtonStartsAndStopsTheToolOnlyAtAnEventWhichTheCameraFrames()
        {
            OpenRoad(3, 0);
            GameObject tool = GameObject.Find("ToolButton");
            UIClick.Click(tool);
            // Away from any event, the tool button leaves the tool off.
            Assert.False(Truck.isUsingTool);

            PlaceTruck(80f);
            RoadworksEvent area = Truck.currentEvent;
            Assert.Equal("EventArea", area.name);
            UIClick.Click(tool);
            Engine.Run(3f);

            Assert.True(Truck.isUsingTool);
            Assert.True(Truck.isDigging);
            // At the event, the camera takes the event's zoom and the x of its screen position
            // transform.
            Assert.Equal(area.screenZoom, Camera.main.orthographicSize, 1);
            Assert.Equal(area.screenPosTransform.position.x, Camera.main.transform.position.x, 1);
            Hold(0.9f, 1f);
            // While the tool runs, holding the drive input leaves moveDir at 0.
            Assert.Equal(0f, Truck.moveDir);

            UIClick.Click(tool);
            Engine.Step(2);
            Assert.False(Truck.isUsingTool);
            PlaceTruck(100f);
            Assert.Null(Truck.currentEvent);
        }

        [Fact]
        public void ChangeCarRestartsTheRoadWithTheNextVehicle()
        {
            OpenRoad(3, 0);

            Follow.ChangeCar();

            // With carID 3, ChangeCar wraps the id to 0 and reloads the road with that vehicle.
            Assert.Equal(0, Data.carID);
            Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null && Truck.carID == 0, 20f));
            Assert.Equal("Foreuse 0", Map.SelectedMap.name);
            // Exactly one follow camera exists after the reload.
            Assert.Single(Object.FindObjectsOfType<FollowCameraCR>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GroundCameraButtonsShowTheLiquidCameraAndTintIt()
        {
            OpenRoad(3, 0);
            GameObject liquid = Follow.liquidCam;

            Follow.SetGroundColor(Color.red);
            Follow.SetGroundCams(true);
            // The colour set after the cameras are switched on is the one the liquid material
            // keeps.
            Follow.SetGroundColor(Color.blue);

            Assert.True(liquid.activeSelf);
            Assert.Equal(Color.blue, liquid.GetComponentInChildren<MeshRenderer>().material.GetColor("_Color"));
            Follow.SetGroundCams(false);
            Assert.False(liquid.activeSelf);
        }
    }
}
