/*
 * Tests the pieces Roadworks places on the road in the city map: the garage button and the
 * minigame houses. DriveToTheCity reaches the city from the garage and parks the truck at a known
 * spot. GarageButton and House then build the pieces by hand from plain objects, so each test
 * watches them start up inside that city. The checks cover the return to the garage, a locked
 * house opening the parents check, and an unlocked house loading the paintshop.
 */
using CR;
using CR.Constants;
using ELLEDEX;
using Host;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Roadworks menu pieces that stand on the road: the garage button and the minigame houses.
    /// </summary>
    public class GarageRoadTests : GarageTest
    {
        /// <summary>
        /// Leaves the garage for the city and waits for its truck, placed by these pieces.
        /// </summary>
        void DriveToTheCity()
        {
            // The city button is clicked, then the test waits until the road scene has settled and
            // DataRoadworks has a car.
            OpenGarage();
            UIClick.Click(Find<SecondMenuCarSelector>().cityButton.gameObject);
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game") && CR.Managers.DataRoadworks.GetCar() != null, 10f));
            Assert.True(Data.isMinigameMap);
            // The truck is moved to (-3, -2) and given 3 s, so a saved car position can later be
            // compared against a known start.
            CR.Managers.DataRoadworks.GetCar().transform.position = new Vector3(-3f, -2f, 0f);
            Engine.Run(3f);
        }

        GarageUIButton GarageButton(bool isCityButton)
        {
            // Each call makes its own canvas and button. isCityButton is set right after
            // AddComponent, before the next engine step runs.
            Button button = Build.Button("GarageButton", Build.Canvas("RoadCanvas").transform);
            var garage = button.gameObject.AddComponent<GarageUIButton>();
            garage.isCityButton = isCityButton;
            return garage;
        }

        LoadSceneOnClickCR House()
        {
            // The house sits on the InteractableObject layer with a 2×2 collider so taps can reach
            // it. The Spine child carries only a MeshRenderer, whose material colour
            // LockMinigameHouse sets.
            GameObject house = new GameObject("PaintshopHouse") { layer = Layers.InteractableObject };
            house.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            GameObject spine = Build.Object("Spine", house.transform);
            spine.AddComponent<MeshRenderer>();
            var entrance = house.AddComponent<LoadSceneOnClickCR>();
            entrance.sceneName = Scenes.ScenesNames.Paintshop;
            var lockHouse = house.AddComponent<LockMinigameHouse>();
            lockHouse.spineTransform = spine.transform;
            lockHouse.lockedColor = new Color32(90, 90, 90, 255);
            lockHouse.lockSprite = Build.Object("Lock", house.transform).AddComponent<SpriteRenderer>();
            lockHouse.triggerAnimation = Build.Object("Trigger", house.transform).AddComponent<CircleCollider2D>();
            // Two steps let the new components start up and set the lock state before the house is
            // returned.
            Engine.Step(2);
            return entrance;
        }

        [Fact]
        public void CityGarageButtonEndsTheModeAndReturnsToTheGarage()
        {
            DriveToTheCity();
            // Both kinds of button exist together. In the city the city button's image shows, and
            // the road button's Button is disabled.
            GarageUIButton city = GarageButton(true), road = GarageButton(false);
            Engine.Step();
            Assert.True(city.GetComponent<Image>().enabled);
            Assert.False(road.GetComponent<Button>().enabled);
            // A non-zero disguise and car position are planted so the reset done by the click can
            // be seen.
            Data.disguiseID = 2;
            Data.carPos = new Vector3(40f, 1f, 0f);

            Assert.True(UIClick.Click(city.gameObject));

            // The click disables the button, resets disguise and car position, sets the analytics
            // screen to secondMenu and logs the end of the city mode.
            Assert.False(city.GetComponent<Button>().interactable);
            Assert.Equal(0, Data.disguiseID);
            Assert.Equal(Vector3.zero, Data.carPos);
            Assert.Equal("secondMenu", FirebaseAnalytics.currentFirebaseScreen);
            Assert.True(Logged("End Road Mode: city Return"));
            Assert.True(Engine.RunUntil(() => Settled(GarageScenes.Garage), 10f));
            // After the return to the garage, exactly one DataRoadworks exists.
            Assert.Single(Object.FindObjectsOfType<CR.Managers.DataRoadworks>());
        }

        [Fact]
        public void HousesStayLockedAndOpenTheOfferUntilSubscribed()
        {
            DriveToTheCity();
            LoadSceneOnClickCR house = House();
            LockMinigameHouse lockHouse = house.GetComponent<LockMinigameHouse>();

            // Without a subscription the house checks the in-app state before loading. The lock
            // sprite is on, the trigger collider is off and the Spine material is tinted to
            // lockedColor.
            Assert.True(house.checkInapForPopup);
            Assert.True(lockHouse.lockSprite.enabled);
            Assert.False(lockHouse.triggerAnimation.enabled);
            Assert.Equal((Color)lockHouse.lockedColor, lockHouse.spineTransform.GetComponent<MeshRenderer>().material.GetColor("_Color"));
            Assert.False(UIManager.Instance.ParentsVerificator.gameObject.activeInHierarchy);
            // The tap is offset by 0.8 in x and y. That is still inside the 2×2 box, whose
            // half-size is 1.
            Tap(house.transform.position + new Vector3(0.8f, 0.8f, 0f));
            Engine.Run(1f);
            // The tap shows the ParentsVerificator instead of loading, and the road scene stays
            // active.
            Assert.True(UIManager.Instance.ParentsVerificator.gameObject.activeInHierarchy);
            Assert.Equal("Roadworks_Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SubscribedHouseLoadsItsMinigameKeepingTheTruckPlace()
        {
            DriveToTheCity();
            LoadSceneOnClickCR house = House();
            StandInStore.ApproveNextPurchase();
            IAPEvraLioWorld.Instance.BuySubscribeLifetime();
            Engine.Run(1f);
            LockMinigameHouse lockHouse = house.GetComponent<LockMinigameHouse>();
            Assert.False(house.checkInapForPopup);
            Assert.False(lockHouse.lockSprite.enabled);
            Assert.True(lockHouse.triggerAnimation.enabled);

            Tap(house.transform.position + new Vector3(0.8f, 0.8f, 0f));

            // Entering marks the first minigame visit and stores the car position (-3, -1). That
            // is one unit above the (-3, -2) where DriveToTheCity placed the truck.
            Assert.True(Data.firstEnteredMinigame);
            Assert.Equal(new Vector3(-3f, -1f, 0f), Data.carPos);
            Assert.True(Engine.RunUntil(() => Settled(GarageScenes.Paintshop), 10f));
        }
    }
}
