/*
 * Drives the paintshop scene through the garage. Each test opens the garage and stores the
 * vehicle, disguise and map flag in the shared DataRoadworks instance, then loads the paintshop,
 * which spawns its truck from those values. The tests then tap buckets, click the finish and back
 * buttons or tap the change-vehicle sign. They check what the controller, the truck and
 * DataRoadworks hold afterwards, and which scene loads next. Truck and Bucket look up scene
 * objects again on every call, so they also find a truck spawned after a vehicle change.
 */
using CR;
using CR.Managers;
using ELLEDEX;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class GaragePaintshopTests : GarageTest
    {
        /// <summary>
        /// Enters the paintshop with a vehicle, as a minigame house of the road loads it.
        /// </summary>
        PaintshopControllerCR OpenPaintshop(int carID, int disguiseID = 0, bool fromCity = false)
        {
            // Opening the garage first creates the DataRoadworks instance that the next lines
            // write to. No DataRoadworks exists in the hub, as MainMenuButtonGoesBackToTheHub
            // checks.
            OpenGarage();
            // These values are written before the load, and the paintshop reads them when it
            // starts. For example, OpenPaintshop(2, 3) gives a truck with carID 2 and Costume3
            // shown. fromCity true marks the map as the minigame city, which the change-vehicle
            // sign depends on.
            Data.isMinigameMap = fromCity;
            Data.carID = carID;
            Data.disguiseID = disguiseID;
            Data.disguiseIDtmp = disguiseID;
            ScenesManager.Instance.FadeAndLoadSceneAddressable(GarageScenes.Paintshop);
            // Waits up to 10 s for the paintshop to be active with no load or fade running. It
            // then steps five more times before looking up the controller.
            Assert.True(Engine.RunUntil(() => Settled(GarageScenes.Paintshop), 10f));
            Engine.Step(5);
            return Find<PaintshopControllerCR>();
        }

        /// <summary>
        /// Finds a bucket by its object name; for example, Bucket(3) looks for "Bucket3".
        /// </summary>
        static CarPainter Bucket(int disguiseID) => GameObject.Find("Bucket" + disguiseID).GetComponent<CarPainter>();

        /// <summary>
        /// Returns the first WheelJointCarMovement found, so it relies on the scene holding a
        /// single truck.
        /// </summary>
        static WheelJointCarMovement Truck() => Object.FindObjectOfType<WheelJointCarMovement>();

        [Fact]
        public void PaintshopSpawnsTheChosenTruckWithItsPaintAndToolInPlace()
        {
            PaintshopControllerCR paintshop = OpenPaintshop(2, 3);

            WheelJointCarMovement truck = Truck();
            Assert.Equal(2, truck.carID);
            // The truck is parented to carPosition and sits exactly on it.
            Assert.Equal(paintshop.carPosition, truck.transform.parent);
            Assert.Equal(paintshop.carPosition.position, truck.transform.position);
            // Lifting, interaction and player driving are all switched off while the truck is in
            // the paintshop.
            Assert.False(truck.allowLifting);
            Assert.False(truck.IsInteractable);
            Assert.False(truck.GetComponentInChildren<MoveCarInput>().allowCarMovement);
            Assert.Equal(3, paintshop.disguiseID);
            // The brush starts on the brush point of the bucket that matches the initial disguise.
            Assert.Equal(Bucket(3).brushPosition, paintshop.brush.parent);
            Assert.True(truck.transform.Find("Body/Costume3").gameObject.activeSelf);
            Assert.True(Logged("Start Minigame: minigame_paintshop"));
            // The tool reaches specialToolPos only after 2.2 s of running, so it is checked after
            // the entry movement.
            Engine.Run(2.2f);
            Assert.Equal(paintshop.specialToolPos.position, truck.toolTransform.position);
        }

        [Fact]
        public void PlainCarlStandsFiveSlotsFurtherAtUnitScale()
        {
            // carID -1 selects the plain truck. It is placed at screen-space x 40 and kept at unit
            // scale; the two extra steps come before that x is read.
            PaintshopControllerCR paintshop = OpenPaintshop(-1);
            Engine.Step(2);

            Assert.Equal(40f, paintshop.carPosition.GetComponent<PlaceObjectInScreenSpaceCR>().GetXPosition());
            Assert.Equal(Vector3.one, Truck().transform.localScale);
        }

        [Fact]
        public void PickingABucketPaintsTheTruck()
        {
            PaintshopControllerCR paintshop = OpenPaintshop(3);
            CarPainter bucket = Bucket(2);

            // The truck came in with disguise 0, so tapping bucket 2 is a real change of paint.
            Tap(bucket.transform.position);

            Assert.Equal(2, paintshop.disguiseID);
            // The tap writes disguiseIDtmp. Data.disguiseID is checked only after the finish
            // button, in the next test.
            Assert.Equal(2, Data.disguiseIDtmp);
            Assert.Equal(bucket, paintshop.selectedPainter);
            Assert.Equal(bucket.brushPosition, paintshop.brush.parent);
            Transform body = Truck().transform.Find("Body");
            Assert.True(body.Find("Costume2").gameObject.activeSelf);
            Assert.False(body.Find("Costume0").gameObject.activeSelf);
            // The colour comes through a MaterialPropertyBlock. Its _Color1 must equal the first
            // colour of palette 2 on the body's CarDisguise.
            var block = new MaterialPropertyBlock();
            body.GetComponent<SpriteRenderer>().GetPropertyBlock(block);
            Assert.Equal(body.GetComponent<CarDisguise>().palettes[2].colors[0], block.GetColor("_Color1"));
        }

        [Fact]
        public void FinishingDrivesTheTruckOffAndLoadsTheRoadWithThePaint()
        {
            OpenPaintshop(1);
            Tap(Bucket(4).transform.position);

            Assert.True(UIClick.Click(GameObject.Find("FinishButton")));

            // Finishing commits the tapped bucket 4 to Data.disguiseID and logs it as
            // paintshop_paint4.
            Assert.Equal(4, Data.disguiseID);
            Assert.True(Logged("Selected Object: paintshop_paint4"));
            Assert.True(Logged("End Minigame: minigame_paintshop MINIGAME_COMPLETED"));
            // The truck drives itself off before the road scene loads.
            Assert.True(Truck().autoMove);
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game"), 10f));
            // Checked again after the load, so the paint must survive the scene change.
            Assert.Equal(4, Data.disguiseID);
        }

        [Fact]
        public void BackButtonEndsTheMinigameAndLoadsTheRoad()
        {
            OpenPaintshop(0);

            Assert.True(UIClick.Click(GameObject.Find("BackButton")));

            // The back button logs the end with Return instead of MINIGAME_COMPLETED, and still
            // leads to the road scene.
            Assert.True(Logged("End Minigame: minigame_paintshop Return"));
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game"), 10f));
        }

        [Fact]
        public void ChangeVehicleSignCyclesToPlainCarlInTheCity()
        {
            // Starting from car 3 in the city, one tap on the sign must move to carID -1.
            OpenPaintshop(3, fromCity: true);
            var sign = Find<PaintshopChangeVehicleButton>();
            // The sign is tapped only after 1.2 s. The road test waits the same time, so the two
            // tests differ only in the map flag.
            Engine.Run(1.2f);

            Tap(sign.transform.position);

            Assert.Equal(-1, Data.carID);
            // The sign stops being interactable at once. The wait below covers the paintshop
            // reloading with the new truck.
            Assert.False(sign.IsInteractable);
            Assert.True(Engine.RunUntil(() => Settled(GarageScenes.Paintshop) && Truck() != null, 10f));
            Assert.Equal(-1, Truck().carID);
        }

        [Fact]
        public void ChangeVehicleSignIsHiddenAndDeafOnTheRoad()
        {
            OpenPaintshop(0);
            var sign = Find<PaintshopChangeVehicleButton>();
            Engine.Run(1.2f);

            Tap(sign.transform.position);

            // On the road the sign's renderer is off, and the tap leaves carID at 0.
            Assert.False(sign.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(0, Data.carID);
        }
    }
}
