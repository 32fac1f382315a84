using CR;
using ELLEDEX;
using Host;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// The Roadworks road: opens it as the garage does (its choice of vehicle and map set, then
    /// "Roadworks_Game" loaded), and drives the truck with a finger near a screen edge.
    /// </summary>
    public abstract class RoadTest : GarageTest
    {
        protected void OpenRoad(int carID, int mapID, bool subscribed = false)
        {
            OpenGarage();
            if (subscribed)
            {
                UnityEngine.Purchasing.StandInStore.ApproveNextPurchase();
                JALRITO.Managers.IAPEvraLioWorld.Instance.BuySubscribeLifetime();
                Engine.Run(1f);
            }
            Data.carID = carID;
            Data.mapID = mapID;
            ScenesManager.Instance.FadeAndLoadSceneAddressable(RoadScenes.Road);
            Xunit.Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null, 20f));
            Engine.Step(5);
        }

        /// <summary>Picks the crane and the middle television's map in the garage, as the child does.</summary>
        protected void DriveFromGarage()
        {
            OpenGarage();
            var selector = Find<SecondMenuCarSelector>();
            Tap(selector.p_grue.panel.transform.position);
            Engine.Run(3f);
            Tap(selector.televisionMiddle.startPos);
            Xunit.Assert.True(Engine.RunUntil(() => Settled(RoadScenes.Road) && Truck != null, 30f));
            Engine.Step(5);
        }

        protected static WheelJointCarMovement Truck => CR.Managers.DataRoadworks.GetCar();

        protected static MapGenerator2 Map => Find<MapGenerator2>();

        /// <summary>Puts the truck on the road at x (the blocks are laid from x 0, 40 units each).</summary>
        protected static void PlaceTruck(float x)
        {
            Truck.transform.position = new Vector3(x, RoadScenes.TruckY, 0f);
            Engine.Step(2);
        }

        /// <summary>Whether the sound manager is playing (or loading) the sound at that address.</summary>
        protected static bool Sounding(string address) =>
            System.Linq.Enumerable.Any(ELLEDEX.SoundManager.Instance.GetComponentsInChildren<AudioSource>(), source => source.name == address);

        protected static Vector2 ScreenShare(float xShare, float yShare = 0.5f) =>
            new Vector2(UnityEngine.Screen.width * xShare, UnityEngine.Screen.height * yShare);

        /// <summary>Holds a finger at a share of the screen width (0.9: drive forward) for some seconds.</summary>
        protected static void Hold(float xShare, float seconds, float yShare = 0.5f)
        {
            Pointer.Down(ScreenShare(xShare, yShare));
            Engine.Run(seconds);
            Pointer.Up();
            Engine.Step(3);
        }
    }
}
