/*
 * Checks how TouchManagerCR tracks fingers on the road. It covers one entry per finger with the
 * interactable that finger hit, a prop ignored outside its screen band, and single-touch mode,
 * where one selection follows one finger. The first two tests place the truck before the props
 * block through OpenAtTheProps. Each test steps two frames after a finger goes down or up before
 * reading the manager's state.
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
    /// Touches on the road: the touch manager's dispatch and the props the child taps.
    /// </summary>
    public class RoadTouchTests : RoadTest
    {
        /// <summary>Opens the road with the truck just before the props block, the camera settled.</summary>
        Animationtouch OpenAtTheProps()
        {
            OpenRoad(3, 0);
            PlaceTruck(136f);
            Engine.Run(3f);
            return GameObject.Find("TapProp").GetComponent<Animationtouch>();
        }

        static TouchManagerCR Touches => TouchManagerCR.Instance;

        [Fact]
        public void EachFingerIsTrackedAndTheTouchedPropGetsItsBeganAndEnded()
        {
            Animationtouch prop = OpenAtTheProps();

            Pointer.Down(Screen(prop.transform.position), 0);
            Pointer.Down(ScreenShare(0.5f, 0.95f), 1);
            Engine.Step(2);

            // Two fingers give two entries. Finger 0 holds the prop and is marked isUsingTouch,
            // while finger 1 near the top centre selected nothing.
            Assert.Equal(2, Touches.NumberOfTouches);
            Assert.Equal(prop, Touches.currentTouches[0].interactableSelected);
            Assert.True(Touches.currentTouches[0].isUsingTouch);
            Assert.Null(Touches.currentTouches[1].interactableSelected);
            Assert.Equal("touch", prop.skeleton.AnimationName);
            // While a finger holds an interactable the truck can't move. allowCarMovement comes
            // back when that finger lifts.
            Assert.False(Truck.carMove.allowCarMovement);

            Pointer.Up(0);
            Engine.Step(2);
            Assert.Equal(1, Touches.NumberOfTouches);
            // After finger 0 lifts, the remaining entry moves to index 0 but keeps its touchID of
            // 1.
            Assert.Equal(1, Touches.currentTouches[0].touchID);
            Assert.True(Truck.carMove.allowCarMovement);
            Pointer.Up(1);
            Engine.Step(2);
            Assert.Equal(0, Touches.NumberOfTouches);
        }

        [Fact]
        public void PropOutsideItsScreenBandIsNotTouched()
        {
            Animationtouch prop = OpenAtTheProps();
            float xPercent = ELLEDEX.Functions.ScreenInfo.GetXScreenPositionInPorcentage(prop.transform.position, false);
            var band = prop.gameObject.AddComponent<DesactivateInteractableOnScreenLimits>();
            // The band's limits are percentages of the screen width. A minimum 5 above the prop's
            // own percentage leaves the prop outside the band, so the touch selects nothing.
            band.minXPos = xPercent + 5f;
            band.maxXPos = 100f;

            Pointer.Down(Screen(prop.transform.position));
            Engine.Step(2);

            Assert.Equal(1, Touches.NumberOfTouches);
            Assert.Null(Touches.currentTouches[0].interactableSelected);
            Assert.NotEqual("touch", prop.skeleton.AnimationName);
            // With no selection, the truck stays free to move.
            Assert.True(Truck.carMove.allowCarMovement);
            Pointer.Up();
        }

        [Fact]
        public void SingleTouchModeHoldsOneSelectionThatFollowsItsFinger()
        {
            OpenRoad(3, 0);
            Engine.Run(2f);
            // Multitouch is switched off one frame before the finger goes down.
            Touches.allowMultitouch = false;
            Engine.Step();
            Vector2 body = Screen(Truck.transform.position);

            Pointer.Down(body);
            Engine.Step(2);
            Assert.Equal(Truck, Touches.currentInteractableSelected);
            // In single-touch mode the selection and the finger id are kept on the manager itself.
            // CurrentSingleTouchID is 0 while held and -1 after release.
            Assert.Equal(0, Touches.CurrentSingleTouchID);
            Assert.True(Truck.isLifted);
            Pointer.Move(body + new Vector2(0f, 200f));
            Engine.Run(1f);
            // ActiveTouchPos is in world units: the moved screen point converted through the main
            // camera, compared to three decimals.
            Assert.Equal(Camera.main.ScreenToWorldPoint(body + new Vector2(0f, 200f)).y, Touches.ActiveTouchPos.y, 3);
            Assert.True(Truck.transform.position.y > RoadScenes.TruckY + 1f);

            Pointer.Up();
            Engine.Step(2);
            Assert.False(Truck.isLifted);
            Assert.Equal(-1, Touches.CurrentSingleTouchID);
            Assert.Null(Touches.currentInteractableSelected);
        }
    }
}
