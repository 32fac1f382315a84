/*
 * Drives the Underwater game through its title, summer map and paintshop scenes to check how the
 * submarine's costume and sticker are stored, unlocked, previewed and confirmed. Each test seeds
 * PlayerPrefs keys before any scene opens: stars, current_costume, current_detail and a 1 under
 * each bought item's name. The assertions then expect the loaded look to follow those keys.
 * CollectAStar and OpenPaintshop give the usual route of collecting a star on the map and then
 * reaching the paintshop through the minigames menu. Assertions compare the player's renderers,
 * PlayerCustomizationData and PlayerPrefs separately, which is how a preview is told apart from a
 * saved choice.
 */
using System.Linq;
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UnderwaterPaintshopTests : UnderwaterTest
    {
        /// <summary>
        /// Both shortcuts are expression-bodied, so each use reads the singleton and the player's
        /// component again instead of keeping one from a scene that has since been replaced.
        /// </summary>
        static PlayerCustomizationData Data => PlayerCustomizationData.Instance;
        static PlayerCustomization Look => PlayerController.Customization;

        /// <summary>
        /// Writes the worn costume and sticker names and sets each bought name to 1. It never
        /// clears keys, so anything written earlier in the same test stays.
        /// </summary>
        static void Save(string costume, string sticker, params string[] bought)
        {
            PlayerPrefs.SetString("current_costume", costume);
            PlayerPrefs.SetString("current_detail", sticker);
            foreach (string item in bought) PlayerPrefs.SetInt(item, 1);
        }

        // Taps a star lying on the map.
        void CollectAStar()
        {
            // Taps a fixed map point and lets a second pass before looking for a star. First
            // throws if every ScoreAdder is already consumed, so a map without a free star fails
            // here.
            Pointer.Tap(ScreenOf(-3f, -3f));
            Engine.Run(1f);
            ScoreAdder star = Object.FindObjectsOfType<ScoreAdder>().First(s => !s.IsConsumed);
            Pointer.Tap(ScreenOf(star.transform.position.x, star.transform.position.y));
        }

        // From the summer map: the minigames menu, then its paintshop button.
        PaintshopController OpenPaintshop()
        {
            // Each click is asserted, so a missing or hidden button fails at that step rather than
            // later inside WaitForScene.
            var menus = Find<MapUIMenuController>();
            FirstTouch(menus);
            Assert.True(UIClick.Click(menus.minigamesTopMenu.gameObject));
            // Waits 1.5 seconds between opening the minigames menu and clicking its Paintshop
            // child, which is found by name under minigamesCanvas.
            Engine.Run(1.5f);
            Assert.True(UIClick.Click(menus.minigamesCanvas.Find("Paintshop").gameObject));
            WaitForScene("Underwater_Paintshop");
            return Find<PaintshopController>();
        }

        /// <summary>
        /// Single throws when no listed element has the name or when several do, so a duplicated
        /// entry fails the test.
        /// </summary>
        static PaintshopUICustomizationElement Item(string name) =>
            Object.FindObjectsOfType<PaintshopUICustomizationElement>().Single(item => item.name == name);

        // ---------------------------------------------------------------- H1

        [Fact]
        public void SavedLookIsWornByTheSubmarine()
        {
            // The worn costume and sticker are also saved as bought.
            Save("costume_diver", "detail_hat", "costume_diver", "detail_hat");
            OpenTitle();
            Engine.Step(2);

            // One costume drives several parts at once. The body sprite takes the full name, the
            // spine skin takes it without the costume_ prefix, and the door uses the _door suffix.
            // The sticker sits 1.5 units above the body, and while it shows, the door renderer is
            // off.
            Assert.Equal("costume_diver", Look.bodyRenderer.sprite.name);
            Assert.Equal("diver", PlayerController.Animation.spine.skeleton.Skin.name);
            Assert.Equal("costume_diver_door", Look.doorRenderer.sprite.name);
            Assert.Equal("detail_hat", Look.detailRenderer.sprite.name);
            Assert.Equal(new Vector3(0f, 1.5f, 0f), Look.detailRenderer.transform.localPosition);
            Assert.True(Look.detailRenderer.gameObject.activeSelf);
            Assert.False(Look.doorRenderer.gameObject.activeSelf);
        }

        [Fact]
        public void SavedCostumeWithNoStickerTakesTheDefaultSticker()
        {
            // The sticker name is empty and only the costume is bought, so the data falls back to
            // detail_default. That hides the sticker renderer and shows the door, the reverse of
            // the previous test.
            Save("costume_diver", "", "costume_diver");
            OpenTitle();
            Engine.Step(2);

            Assert.Equal("detail_default", Data.currentDetail.name);
            Assert.Equal("detail_default", Look.currentDetail.name);
            Assert.False(Look.detailRenderer.gameObject.activeSelf);
            Assert.True(Look.doorRenderer.gameObject.activeSelf);
        }

        // ---------------------------------------------------------------- H2

        [Fact]
        public void StarReachingThePriceUnlocksTheNextItemAndKeepsTheLook()
        {
            // Four saved stars plus the star collected below reach the point where the hat
            // unlocks. The count then drops back to 0, both in ScoreManager and in PlayerPrefs.
            PlayerPrefs.SetInt("stars", 4);
            Save("costume_default", "detail_default", "costume_diver");
            OpenSummerMap();
            PlayerCustomizationElement unlocked = null;
            // Subscribes to a static event and records the item it passes. The assertions show
            // that after the hat unlocks, the event passes costume_pirate, the item after the hat,
            // not the hat itself.
            PlayerCustomizationData.OnProductUnlocked += item => unlocked = item;

            CollectAStar();
            Assert.Equal(0, ScoreManager.Stars);
            Assert.Equal(0, PlayerPrefs.GetInt("stars"));
            Assert.Equal(1, PlayerPrefs.GetInt("detail_hat"));
            // customizationDetails[1] is the hat. It becomes bought and also justBought, the flag
            // that the paintshop tests later see cleared when the item is picked.
            PlayerCustomizationElement hat = Data.customizationDetails[1];
            Assert.True(hat.bought && hat.justBought);
            Assert.Equal("costume_pirate", unlocked.name);
            // Unlocking changes nothing that is worn: the saved costume and sticker stay the
            // defaults, and the sticker renderer stays hidden.
            Assert.Equal("costume_default", PlayerPrefs.GetString("current_costume"));
            Assert.Equal("detail_default", PlayerPrefs.GetString("current_detail"));
            Assert.False(Look.detailRenderer.gameObject.activeSelf);
        }

        [Fact]
        public void WithEverythingUnlockedAStarOnlyResetsTheCount()
        {
            PlayerPrefs.SetInt("stars", 1);
            // The worn names are empty and all three items are already bought. A single saved star
            // is enough to trigger the unlock check on the next star.
            Save("", "", "costume_diver", "detail_hat", "costume_pirate");
            OpenSummerMap();
            bool called = false;
            // unlocked starts as the current element to buy, so the Null check below only passes
            // if the event really fired with null. The called flag covers the case where it never
            // fired.
            PlayerCustomizationElement unlocked = Data.currentElementToBuy;
            PlayerCustomizationData.OnProductUnlocked += item => { called = true; unlocked = item; };

            CollectAStar();
            Assert.Equal(0, ScoreManager.Stars);
            Assert.True(called);
            Assert.Null(unlocked);
            Assert.Null(Data.currentElementToBuy);
        }

        // ---------------------------------------------------------------- H3, H7

        [Fact]
        public void PaintshopListsTheItemsWithTheirLocksAndScrollsToTheNewCostume()
        {
            // Two saved stars plus the collected one unlock the diver, which the paintshop must
            // then show as new.
            PlayerPrefs.SetInt("stars", 2);
            OpenSummerMap();
            CollectAStar();
            PaintshopController shop = OpenPaintshop();
            Assert.Equal(ScreenType.paintshop_screen, GAManager.Instance.CurrentScreen);
            Assert.True(Logged("Start Event: minigame_paintshop") && Logged("Return Event: map_summer"));

            Transform costumes = shop.costumesUIScrollLooper.scrollRect.content;
            // Costumes are listed in buying order with the default first, and the details list has
            // two entries.
            Assert.Equal(new[] { "costume_default", "costume_diver", "costume_pirate" }, Enumerable.Range(0, costumes.childCount).Select(i => costumes.GetChild(i).name));
            Assert.Equal(2, shop.detailsUIScrollLooper.scrollRect.content.childCount);
            PaintshopUICustomizationElement pirate = Item("costume_pirate"), diver = Item("costume_diver"), plain = Item("costume_default");
            // A locked item shows its own sprite, tinted with its not-bought element and button
            // colours, and has no new-item star.
            Assert.Equal("costume_pirate", pirate.imageRenderer.sprite.name);
            Assert.Equal(pirate.notBoughtElementColor, pirate.imageRenderer.color);
            Assert.Equal(pirate.notBoughtButtonColor, pirate.buttonImage.color);
            Assert.False(pirate.star.gameObject.activeSelf);
            // The just-unlocked diver is untinted and shows its star. The worn default holds the
            // selected button sprite and is dimmed, because Color.white * 0.3f scales every
            // channel, alpha included, to 0.3.
            Assert.Equal(Color.white, diver.imageRenderer.color);
            Assert.True(diver.star.gameObject.activeSelf);
            Assert.Equal(shop.selectedSprite, plain.buttonImage.sprite);
            Assert.Equal(Color.white * 0.3f, plain.imageRenderer.color);
            Assert.Equal(shop.notSelectedSprite, diver.buttonImage.sprite);
            Assert.True(shop.confirmButton.gameObject.activeSelf);
            Assert.True(shop.productSelectedParticles.isPlaying);
            // While the paintshop is open, the player can neither be moved by touch nor dragged.
            Assert.False(PlayerController.Movement.AllowTouchMovement);
            Assert.False(PlayerController.Movement.AllowDragMode);

            // After 1.2 seconds the costume list has scrolled so the diver lines up with the list
            // view on x. Precision 0 rounds both values to whole units before comparing. After
            // another 2.5 seconds its star has turned away from 0 degrees.
            Engine.Run(1.2f);
            RectTransform view = (RectTransform)shop.costumesUIScrollLooper.transform;
            Assert.Equal(view.position.x, diver.transform.position.x, 0);
            Engine.Run(2.5f);
            Assert.NotEqual(0f, diver.star.transform.localEulerAngles.z, 0);
        }

        // ---------------------------------------------------------------- H4, H5

        [Fact]
        public void PickingTheNewCostumeWearsItAndConfirmSavesItForTheMap()
        {
            PlayerPrefs.SetInt("stars", 2);
            OpenSummerMap();
            CollectAStar();
            PaintshopController shop = OpenPaintshop();
            PaintshopUICustomizationElement diver = Item("costume_diver");

            // Clicking a bought item wears it at once and makes it current in the data, but
            // PlayerPrefs keep costume_default until confirm is pressed.
            Assert.True(UIClick.Click(diver.gameObject));
            Engine.Step(2);
            Assert.Equal("costume_diver", Look.bodyRenderer.sprite.name);
            Assert.Equal("costume_diver", Data.currentCostume.name);
            Assert.Equal("costume_default", PlayerPrefs.GetString("current_costume"));
            Assert.NotNull(Sound("Paintshop/sfx_customization_diver"));
            // Picking the diver clears its star and the justBought flag on
            // customizationCostumes[1], and moves the selected button sprite from the default
            // entry to the diver.
            Assert.False(diver.star.gameObject.activeSelf);
            Assert.False(Data.customizationCostumes[1].justBought);
            Assert.True(shop.productBoughtParticles.isPlaying);
            Assert.Equal(shop.selectedSprite, diver.buttonImage.sprite);
            Assert.Equal(shop.notSelectedSprite, Item("costume_default").buttonImage.sprite);

            // Confirm writes both worn names, keeps the bought flag, and returns to the summer
            // map, where the submarine still wears the diver.
            Assert.True(UIClick.Click(shop.confirmButton.gameObject));
            Assert.NotNull(Sound("Paintshop/sfx_customization_confirm"));
            Assert.Equal("costume_diver", PlayerPrefs.GetString("current_costume"));
            Assert.Equal("detail_default", PlayerPrefs.GetString("current_detail"));
            Assert.Equal(1, PlayerPrefs.GetInt("costume_diver"));
            WaitForScene("Underwater_Summer_Map");
            Assert.Equal("costume_diver", Look.bodyRenderer.sprite.name);
        }

        // ---------------------------------------------------------------- H4, H6

        [Fact]
        public void LockedItemIsOnlyPreviewedAndBackPutsTheSavedLookBack()
        {
            PlayerPrefs.SetInt("stars", 2);
            OpenSummerMap();
            CollectAStar();
            PaintshopController shop = OpenPaintshop();
            // The diver's picture is kept so it can be compared with the last unlocked sprite
            // after returning to the map.
            Sprite diverPicture = Item("costume_diver").imageRenderer.sprite;

            // Only the diver was unlocked, so the hat is still locked. Clicking it shows the hat
            // on the renderer, but currentDetail stays detail_default, and the confirm button and
            // selected-item particles switch off.
            Assert.True(UIClick.Click(Item("detail_hat").gameObject));
            Engine.Step(2);
            Assert.Equal("detail_hat", Look.detailRenderer.sprite.name);
            Assert.True(Look.detailRenderer.gameObject.activeSelf);
            Assert.Equal("detail_default", Data.currentDetail.name);
            Assert.NotNull(Sound("Paintshop/sfx_customization_hat"));
            Assert.False(shop.confirmButton.gameObject.activeSelf);
            Assert.False(shop.productSelectedParticles.isPlaying);

            // Going back restores the saved look at once, before the map scene has finished
            // loading.
            Assert.True(UIClick.Click(shop.goBackButton.gameObject));
            Assert.False(Look.detailRenderer.gameObject.activeSelf);
            Assert.Equal("detail_default", Look.currentDetail.name);
            Assert.Equal("detail_default", PlayerPrefs.GetString("current_detail"));
            WaitForScene("Underwater_Summer_Map");
            // Assert.Same checks reference identity: the last unlocked sprite must be the very
            // sprite the diver entry showed.
            Assert.Same(diverPicture, Data.LastProductUnlockedSprite);
        }

        // ---------------------------------------------------------------- H7

        [Fact]
        public void MapScreenIsSetAndLoggedWhenTheMapLoads()
        {
            OpenSummerMap();
            // Loading the map sets the screen type and logs both the return from the title screen
            // and the start of map_summer, with no engine errors.
            Assert.Equal(ScreenType.map_screen, GAManager.Instance.CurrentScreen);
            Assert.True(Logged("Return Event: titlescreen"));
            Assert.True(Logged("Start Event: map_summer"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnalyticsWithoutATrackerOnlyLeaveANote()
        {
            // Called with no scene opened first, the call is expected only to log the
            // not-initialized note.
            GAManagerUnderwater.LogPaintshopEvent("click", "disguise_diver_all");
            Assert.True(Logged("Tracker or Instance not initialized, not logging info"));
        }
    }
}
