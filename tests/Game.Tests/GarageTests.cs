/*
 * Tests the Roadworks garage menu run by SecondMenuCarSelector. It covers which vehicles start
 * unlocked and how PlayerPrefs keys and a subscription change that. It checks how choosing a
 * vehicle lowers its panel and brings the televisions in. It also checks how a television, the
 * city button, the plain-truck button or the main-menu button leads to another scene. Each test
 * opens the garage fresh and reads the choice back from DataRoadworks. ChooseCrane taps the p_grue
 * panel and waits out its animation, giving the starting point for the television and go-back
 * tests.
 */
using CR;
using CR.Managers;
using ELLEDEX;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class GarageTests : GarageTest
    {
        [Fact]
        public void GarageOpensWithTheFreeCraneUnlockedAndTheTelevisionsOffScreen()
        {
            OpenGarage();

            var selector = Find<SecondMenuCarSelector>();
            // Nothing is selected yet: pnjIndex starts at -1. Only p_grue is available, matching
            // gameMode_grue in the saved data.
            Assert.Equal(-1, Data.pnjIndex);
            Assert.True(selector.p_grue.gameModeAvailable);
            Assert.False(selector.p_foreuse.gameModeAvailable);
            Assert.False(selector.p_bulldozer.gameModeAvailable);
            Assert.False(selector.p_pelleteuse.gameModeAvailable);
            Assert.True(Data.data.gameMode_grue);
            Assert.False(Data.data.gameMode_bulldozer);
            Assert.True(selector.p_foreuse.lockedSign.activeSelf);
            // The available panel stands in the first slot. The televisions wait 15 units above
            // their start with their screen-space placer off.
            Assert.Equal(selector.panelsPositions[0].position, selector.p_grue.panel.transform.position);
            Assert.Equal(selector.televisionMiddle.startPos + Vector3.up * 15f, selector.televisionMiddle.television.transform.position);
            Assert.False(selector.televisionMiddle.television.GetComponent<PlaceObjectInScreenSpaceCR>().enabled);
            // Start-up must record no engine errors.
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void ChoosingTheCraneAndAMapLiftsCarlAndLoadsTheRoadWithTheChoiceKept()
        {
            OpenGarage();
            var selector = Find<SecondMenuCarSelector>();

            // Tapping the p_grue panel stores car 3 as both the current car and the last car.
            Tap(selector.p_grue.panel.transform.position);

            Assert.Equal(3, Data.carID);
            Assert.Equal(3, Data.lastCarID);
            Assert.Equal("Grue", selector.panelSelectedName);
            // After 3 s the panel has dropped to local y -6. The middle television sits at its
            // start, showing the Map1Grue screen.
            Engine.Run(3f);
            Assert.Equal(-6f, selector.p_grue.panel.transform.localPosition.y, 2);
            Assert.Equal(selector.televisionMiddle.startPos, selector.televisionMiddle.television.transform.position);
            Assert.Equal("Map1Grue", selector.televisionMiddle.screenSpriteRenderer.sprite.name);

            // Tapping the middle television picks map 1 and logs level_grue_1. The left one gives
            // map 0, as QuickTapsAfterTheChoiceSkipTheIntro checks.
            Tap(selector.televisionMiddle.startPos);

            Assert.Equal(1, Data.mapID);
            Assert.Equal("city", FirebaseAnalytics.currentFirebaseScreen);
            Assert.True(Logged("Start Road Level: level_grue_1"));
            Engine.Run(6f);
            // The vehicle is shown as assigned, in place of the default one, while the road loads.
            Assert.True(selector.p_grue.carAssigned.activeSelf);
            Assert.False(selector.defaultVehicle.activeSelf);
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game"), 20f));
            // The road scene keeps car 3 and map 1, and the disguise is 0.
            Assert.Equal(3, Data.carID);
            Assert.Equal(1, Data.mapID);
            Assert.Equal(0, Data.disguiseID);
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void StoredKeysMoveTheFreeVehicleToTheFirstSlotAndUnlockBoughtOnes()
        {
            // The keys are written before the garage opens so the selector sees them at start-up.
            // foreuse becomes the free vehicle and takes slot 0, and the stored bulldozer product
            // unlocks p_bulldozer, leaving p_grue locked.
            PlayerPrefs.SetString("free_vehicle", "foreuse");
            PlayerPrefs.SetInt("cr_bulldozer_product", 1);

            OpenGarage();

            var selector = Find<SecondMenuCarSelector>();
            Assert.Equal(selector.panelsPositions[0].position, selector.p_foreuse.panel.transform.position);
            Assert.Equal(selector.postPositions[0].position, selector.p_foreuse.post.position);
            Assert.True(selector.p_foreuse.gameModeAvailable);
            Assert.True(selector.p_bulldozer.gameModeAvailable);
            Assert.False(selector.p_grue.gameModeAvailable);
            Assert.False(selector.p_pelleteuse.gameModeAvailable);
        }

        [Fact]
        public void BackdropLaysItsBlocksEndToEndDrivesTheTruckAndRecyclesBlocksLeftBehind()
        {
            OpenGarage();
            var map = Find<MenuMapGenerator>();
            var truck = GameObject.Find("MenuCarl").GetComponent<WheelJointCarMovement>();
            float startX = truck.transform.position.x;

            // There are four blocks 50 units apart starting at x -20, so at -20, 30, 80 and 130.
            // Each has generated ground.
            Assert.Equal(4, map.transform.childCount);
            for (int i = 0; i < 4; i++)
            {
                Transform block = map.transform.GetChild(i);
                Assert.Equal(-20f + 50f * i, block.position.x, 3);
                Assert.True(block.GetComponentInChildren<ZippyTerrain2D>().GroundsCreated > 0);
            }
            // The menu truck drives itself at moveDir 0.6 with no MoveCarInput. It must move more
            // than 3 units in 2 s.
            Assert.True(truck.autoMove);
            Assert.Equal(0.6f, truck.moveDir);
            Assert.Null(truck.GetComponentInChildren<MoveCarInput>());
            Engine.Run(2f);
            Assert.True(truck.transform.position.x > startX + 3f);

            // With the truck at x 300, past every block, child 0 is expected at 180. That is 50
            // past the last block's 130.
            truck.transform.position = new Vector3(300f, -8f, 0f);
            Engine.Run(3.2f);
            Assert.Equal(180f, map.transform.GetChild(0).position.x, 3);
        }

        [Fact]
        public void LockedVehicleOpensTheOfferAndTapsBehindItAreIgnored()
        {
            OpenGarage();
            var selector = Find<SecondMenuCarSelector>();

            // A locked vehicle opens the full-version offer and logs it, and no panel becomes
            // selected.
            Tap(selector.p_foreuse.panel.transform.position);
            Engine.Run(1f);

            CanvasGroup offer = UIManager.GetFullVersionTools.canvasGroup;
            Assert.True(offer.gameObject.activeInHierarchy && offer.alpha > 0f);
            Assert.Equal("null", selector.panelSelectedName);
            Assert.True(Logged("click_getFullVersion_secondMenu_open"));
            // While the offer is open, a tap on the free p_grue panel is ignored.
            Tap(selector.p_grue.panel.transform.position);
            Assert.Equal("null", selector.panelSelectedName);
        }

        [Fact]
        public void AnOpenPopupBlocksTheSignpostsAndAClosedOneNoLonger()
        {
            OpenGarage();
            var selector = Find<SecondMenuCarSelector>();
            // While the product-not-bought popup is open, taps on the signposts are ignored. After
            // its short button closes it, the same tap selects Grue.
            UIManager.PopupTools.OpenProductNotBoughtPanel();
            Engine.Run(1.2f);

            Tap(selector.p_grue.panel.transform.position);
            Assert.Equal("null", selector.panelSelectedName);
            UIClick.Click(UIManager.Instance.PopupPanel.imagePlusTextPanel.shortButton.gameObject);
            Engine.Run(1f);
            Tap(selector.p_grue.panel.transform.position);
            Assert.Equal("Grue", selector.panelSelectedName);
        }

        [Fact]
        public void SubscribingUnlocksEveryVehicle()
        {
            OpenGarage();
            var selector = Find<SecondMenuCarSelector>();

            StandInStore.ApproveNextPurchase();
            JALRITO.Managers.IAPEvraLioWorld.Instance.BuySubscribeLifetime();
            Engine.Run(1f);

            Assert.True(selector.p_foreuse.gameModeAvailable);
            Assert.True(selector.p_pelleteuse.gameModeAvailable);
            Assert.False(selector.p_pelleteuse.lockedSign.activeSelf);
        }
    
        [Fact]
        public void SubscribingMidPulseKeepsTheFreeSignpostsOwnSize()
        {
            OpenGarage();
            var selector = Find<SecondMenuCarSelector>();
            // Waits until the p_grue pulse has shrunk it below 0.9, then subscribes. The recorded
            // startingScale must stay one, not the shrunk size.
            Assert.True(Engine.RunUntil(() => selector.p_grue.animator.transform.localScale.x < 0.9f, 2f));

            StandInStore.ApproveNextPurchase();
            JALRITO.Managers.IAPEvraLioWorld.Instance.BuySubscribeLifetime();
            Engine.Run(1f);

            Assert.Equal(Vector3.one, selector.p_grue.animator.startingScale);
        }
    
        SecondMenuCarSelector ChooseCrane()
        {
            var selector = Find<SecondMenuCarSelector>();
            Tap(selector.p_grue.panel.transform.position);
            // 3 s lets the panel drop and the televisions arrive before the caller taps them.
            Engine.Run(3f);
            return selector;
        }

        [Fact]
        public void QuickTapsAfterTheChoiceSkipTheIntro()
        {
            OpenGarage();
            var selector = ChooseCrane();
            // The left television is chosen, then five taps at (4, -2) skip the intro. The road
            // must load within 3 s with map 0.
            Tap(selector.televisionLeft.startPos);
            Engine.Run(1.2f);

            for (int i = 0; i < 5; i++)
                Tap(new Vector3(4f, -2f, 0f));

            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Roadworks_Game", 3f));
            Assert.Equal(0, Data.mapID);
        }

        [Fact]
        public void GoingBackBringsThePanelsUpAndSendsTheTelevisionsAway()
        {
            OpenGarage();
            var selector = ChooseCrane();

            // Going back restores panel and post heights and sends the right television to
            // outsidePos. It also swaps which buttons are interactable and lets a panel be picked
            // again.
            Assert.True(UIClick.Click(selector.goBackButton.gameObject));
            Engine.Run(4f);

            Assert.Equal(selector.p_grue.startLocalPosition.y, selector.p_grue.panel.transform.localPosition.y, 2);
            Assert.Equal(selector.p_foreuse.startLocalPosition.y, selector.p_foreuse.post.localPosition.y, 2);
            Assert.Equal(selector.televisionRight.outsidePos, selector.televisionRight.television.transform.position);
            Assert.True(selector.mainMenuButton.GetComponent<Button>().interactable);
            Assert.False(selector.goBackButton.GetComponent<Button>().interactable);
            Assert.True(selector.cityButton.GetComponent<Button>().interactable);
            Tap(selector.p_grue.panel.transform.position);
            Assert.Equal("Grue", selector.panelSelectedName);
        }

        [Fact]
        public void CityButtonLeavesForTheMinigameCity()
        {
            OpenGarage();
            // A car chosen earlier is cleared, because the city mode uses carID -1 and mapID -1.
            Data.carID = 2;

            Assert.True(UIClick.Click(Find<SecondMenuCarSelector>().cityButton.gameObject));

            Assert.Equal(-1, Data.carID);
            Assert.Equal(-1, Data.mapID);
            Assert.True(Logged("Start Road Mode: city"));
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game"), 10f));
        }

        [Fact]
        public void PlainCarlButtonLiftsThePlatformToTheRoad()
        {
            OpenGarage();
            Button button = GameObject.Find("PlayCarlButton").GetComponent<Button>();

            // The plain-truck button disables itself and sets carID -1 with disguise 0. The road
            // then loads with mapID -1.
            Assert.True(UIClick.Click(button.gameObject));

            Assert.False(button.interactable);
            Assert.Equal(-1, Data.carID);
            Assert.Equal(0, Data.disguiseID);
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game"), 10f));
            Assert.Equal(-1, Data.mapID);
        }

        [Fact]
        public void LiftCarlSignNeverReacts()
        {
            OpenGarage();
            var selector = ChooseCrane();
            var sign = Find<SecondMenuButton>();

            // After a tap and 2 s, carl stays at (0, -3) and the sign still has no sprite.
            Tap(sign.transform.position);
            Engine.Run(2f);

            Assert.Equal(0f, selector.carl.transform.position.x, 3);
            Assert.Equal(-3f, selector.carl.transform.position.y, 3);
            Assert.Null(sign.buttonRenderer.sprite);
        }

        [Fact]
        public void MainMenuButtonGoesBackToTheHub()
        {
            OpenGarage();

            Assert.True(UIClick.Click(Find<SecondMenuCarSelector>().mainMenuButton.gameObject));

            // Leaving for the hub logs the menu screen, and no DataRoadworks remains there.
            Assert.True(Logged("Current Screen: menu (Menu)"));
            Assert.True(Engine.RunUntil(() => Settled("JALRITO_Game_Selection"), 10f));
            Assert.Null(Find<DataRoadworks>());
        }
    }
}
