/*
 * Checks the Underwater systems around the main game: session time, the old per-pack purchase
 * panel, the parents panel, objects shown by purchase state, the other-games icon, a colour
 * swatch, the debug grant and reset buttons, and local data clearing. Panels that the opened
 * scenes do not hold are built on the fly with Build, wired, stepped once and hidden, so that
 * later UI calls have something to open. Purchase state is read back from PlayerPrefs pack keys
 * and the IAPUnderwater flags. Private fields are read by name through Engine.Get, so renaming
 * them breaks these tests at run time rather than at compile time.
 */
using System.IO;
using DORVEVO;
using DORVEVO.IAP;
using DORVEVO.Manager;
using ELLEDEX;
using ELLEDEX.IAP;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Underwater app's session time, old pack panel, parents panel, pack-dependent objects and
    /// debug buttons (part H).
    /// </summary>
    public class UnderwaterPartHTests : UnderwaterTest
    {
        /// <summary>
        /// Session data lives as JSON in Data/session.data under the persistent data path. The
        /// tests read and write this file directly.
        /// </summary>
        static string SessionFile => Application.persistentDataPath + "/Data/session.data";

        // The old per-pack panel as its scene holds it; its wake registers it as the full-version panel.
        static GetFullVersionPanelCanvasUnderwaterOLD PackPanel()
        {
            var panel = Build.Wire(Build.Canvas("GetFullVersionCanvasOLD").gameObject.AddComponent<GetFullVersionPanelCanvasUnderwaterOLD>());
            panel.scrollRect = null;
            Engine.Step();
            // Hidden after its first step, so the tests can check that opening it shows it again.
            panel.gameObject.SetActive(false);
            return panel;
        }

        /// <summary>
        /// Reads the private m_winterUI entry by its field name.
        /// </summary>
        static GetFullVersionPanelCanvasUnderwaterOLD.PackMenu Winter(GetFullVersionPanelCanvasUnderwaterOLD panel) =>
            (GetFullVersionPanelCanvasUnderwaterOLD.PackMenu)Engine.Get(panel, "m_winterUI");

        /// <summary>
        /// Each call builds a new DebugCanvas with a button named after the component type. The
        /// component is added to the button, and one step runs before the button is returned for
        /// clicking.
        /// </summary>
        static Button Debug<T>() where T : Component
        {
            Button button = Build.Button(typeof(T).Name, Build.Canvas("DebugCanvas").transform);
            button.gameObject.AddComponent<T>();
            Engine.Step();
            return button;
        }

        // ---------------------------------------------------------------- H8

        [Fact]
        public void SessionTimeIsCountedByScreenAndSavedEvery30Seconds()
        {
            // Runs 31 seconds from the title so that the 30-second save has happened. The file
            // then holds about 30 seconds in total, at least 28 of them as menu time and none as
            // map time.
            OpenTitle();
            Engine.Run(31f);
            var saved = JsonUtility.FromJson<UserSessionInfoUnderwater>(File.ReadAllText(SessionFile));
            Assert.InRange(saved.SessionTimeTotal, 29f, 31f);
            Assert.InRange(saved.SessionTimeInMenus, 28f, saved.SessionTimeTotal);
            Assert.Equal(0f, saved.SessionTimeInMap);
        }

        [Fact]
        public void PreviousLongSessionIsReportedThenTheCountersStartAgain()
        {
            // Writes an earlier session of 40 seconds with 20 of them in maps. It should be
            // reported as total 40 and as a map ratio of 20 / 40 = 50 percent.
            Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
            File.WriteAllText(SessionFile, "{\"SessionTimeTotal\": 40, \"SessionTimeInMap\": 20}");
            StartGame();
            OpenUnderwater();
            // Session logging is switched on only after the app opens, and three steps let the
            // report and reset run.
            GAManagerUnderwater.Instance.logUserSession = true;
            Engine.Step(3);

            Assert.True(Logged("user_session_time_total_number_40"));
            Assert.True(Logged("user_session_time_maps_ratio_from_total_time_50"));
            // After reporting, the session is initialized and its counters restart near zero.
            Assert.True(GAManagerUnderwater.UserSession.IsInitialized);
            Assert.InRange(GAManagerUnderwater.UserSession.SessionTimeTotal, 0f, 0.1f);
            Assert.Equal(0f, GAManagerUnderwater.UserSession.SessionTimeInMap);
        }

        // ---------------------------------------------------------------- H9

        [Fact]
        public void LockedMapOpensTheOldPackPanelWhoseButtonsOnlyLog()
        {
            OpenTitle();
            var panel = PackPanel();
            // With nothing bought, clicking the winter button on the title opens the old pack
            // panel as the full-version screen.
            Assert.True(UIClick.Click(Find<MainMenuCanvas>().winterButton.button.gameObject));
            Engine.Run(1.2f);

            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(ScreenType.get_full_version_screen, GAManager.Instance.CurrentScreen);
            Assert.True(Logged("Start Event: iappanel"));
            // The test expects these exact texts for the winter price and the subtitle, with the
            // winter bought stars hidden and the full-version button scaled above 1 on x.
            Assert.Equal("***", Winter(panel).priceText.text);
            Assert.Equal("All three packs for $0.00", ((Text)Engine.Get(panel, "m_subtitlePriceText")).text);
            Assert.False(Winter(panel).boughtStars.gameObject.activeSelf);
            Assert.True(((Button)Engine.Get(panel, "m_getFullVersionButton")).targetGraphic.transform.localScale.x > 1f);

            // The winter buy button only logs its click: no purchase request reaches the store.
            Assert.True(UIClick.Click(Winter(panel).buyButton.gameObject));
            Assert.True(Logged("click_cs_winter_product"));
            Assert.Empty(StandInStore.RequestedPurchases);

            // Restore first shows the parents verification. A right answer logs RestorePurchases
            // but leaves the products unbought.
            Assert.True(UIClick.Click(((Button)Engine.Get(panel, "m_restorePurchasesButton")).gameObject));
            Engine.Run(1f);
            Assert.True(UIManager.Instance.ParentsVerificator.gameObject.activeSelf);
            Calculator.Answer(right: true);
            Assert.True(Logged("RestorePurchases"));
            Assert.False(IAPUnderwater.AllProductsBought);
        }

        // ---------------------------------------------------------------- H14, H9

        [Fact]
        public void GrantingAllPacksClosesTheArmedPanelAndMarksThePacksBought()
        {
            OpenTitle();
            var panel = PackPanel();
            // The panel is opened from the bottom and its full-version button clicked, so it is
            // open and waiting when the debug grant runs.
            UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
            Engine.Run(1f);
            Assert.True(UIClick.Click(((Button)Engine.Get(panel, "m_getFullVersionButton")).gameObject));

            // The grant sets each of the four pack keys to 1, which turns AllProductsBought on and
            // NoProductsBought off and logs a completed purchase. A second later the panel has
            // closed and logged its return.
            Assert.True(UIClick.Click(Debug<BuyAllUnderwaterTest>().gameObject));
            foreach (string pack in new[] { "cs_winter_product", "cs_night_product", "cs_alien_product", "cs_full_product" })
                Assert.Equal(1, PlayerPrefs.GetInt(pack));
            Assert.True(IAPUnderwater.AllProductsBought && !IAPUnderwater.NoProductsBought);
            Assert.True(Logged("purchase_completed_"));
            Engine.Run(1f);
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(Logged("Return Event: iappanel"));

            // When reopened, the winter entry shows its bought stars and its title sits at the
            // bought position. The check uses == rather than Assert.Null because a destroyed Unity
            // object compares equal to null only through Unity's own operator.
            UIManager.GetFullVersionTools.Open(false);
            Engine.Step(2);
            Assert.True(Winter(panel).boughtStars.gameObject.activeSelf);
            Assert.True(Winter(panel).buyButtonGroup == null);
            Assert.Equal(Winter(panel).titleBoughtPosition.position, Winter(panel).title.transform.position);
        }

        [Fact]
        public void GrantingAllPacksOutsideTheTitleNeedsNoListener()
        {
            // On the map nothing waits for the grant, and the debug button must still mark the
            // packs bought without raising errors.
            OpenSummerMap();
            Assert.True(UIClick.Click(Debug<BuyAllUnderwaterTest>().gameObject));
            Assert.True(IAPUnderwater.WinterProductBought);
            Assert.Empty(Engine.Errors);
        }

        // ---------------------------------------------------------------- H10

        [Fact]
        public void ParentsPanelFullVersionButtonSwapsItForThePaywall()
        {
            OpenTitle();
            // The parents panel is built with one full-version button wired to
            // OpenGetFullVersionCanvas, then stepped once and hidden, like the pack panel.
            var parents = Build.Wire(Build.Canvas("ForParentsUnderwater").gameObject.AddComponent<ForParentsUnderwater>());
            parents.scrollRect = null;
            Button fullVersion = Build.Button("GetFullVersion", parents.transform);
            fullVersion.onClick.AddListener(parents.OpenGetFullVersionCanvas);
            parents.getFullVersionButtons = new[] { fullVersion };
            Engine.Step();
            parents.gameObject.SetActive(false);

            // Opening the parents panel shows the parents check first, and the panel only shows
            // after a right answer.
            parents.Open(true);
            Engine.Run(1f);
            Calculator.Answer(right: true);
            Assert.True(parents.gameObject.activeSelf);

            // The screen type changes on the click itself. After 1.5 seconds the full-version
            // canvas is shown and the parents panel is hidden.
            Assert.True(UIClick.Click(fullVersion.gameObject));
            Assert.Equal(ScreenType.get_full_version_screen, GAManager.Instance.CurrentScreen);
            Engine.Run(1.5f);
            Assert.True(UIManager.GetFullVersionTools.gameObject.activeSelf);
            Assert.False(parents.gameObject.activeSelf);
        }

        // ---------------------------------------------------------------- H11

        [Fact]
        public void PackDependentObjectsShowOnlyForFullPackOwners()
        {
            OpenTitle();
            // The owner badge is inactive while its component is added and activateIfFullVersion
            // is set. Unity only enables the component on SetActive(true), so it sees the flag
            // when it first checks. With nothing bought, the owner badge hides and the other badge
            // stays.
            GameObject forOwners = Build.Object("FullVersionBadge");
            forOwners.SetActive(false);
            forOwners.AddComponent<ActivateDependingOfUserTypeUnderwater>().activateIfFullVersion = true;
            forOwners.SetActive(true);
            GameObject forOthers = Build.Object("BuyBadge");
            forOthers.AddComponent<ActivateDependingOfUserTypeUnderwater>();
            Assert.False(forOwners.activeSelf);
            Assert.True(forOthers.activeSelf);

            // After the grant, each badge is enabled again so its check runs anew. Now the owner
            // badge stays and the other badge hides itself.
            UIClick.Click(Debug<BuyAllUnderwaterTest>().gameObject);
            forOwners.SetActive(true);
            forOthers.SetActive(false);
            forOthers.SetActive(true);
            Assert.True(forOwners.activeSelf);
            Assert.False(forOthers.activeSelf);
        }

        // ---------------------------------------------------------------- H12

        [Fact]
        public void OtherGamesIconOnTheTitleShowsTheirPanel()
        {
            OpenTitle();
            var display = Find<DisplayOtherGames>();
            Assert.False(display.OtherGamePanel.activeSelf);
            Assert.NotNull(display.GetComponent<GATitleScreenOtherGamesLogCU>());

            // Clicking the icon shows the other-games panel and hides the icon's own object. The
            // click must not produce the not-logging note.
            Assert.True(UIClick.Click(display.IconButton.gameObject));
            Assert.True(display.OtherGamePanel.activeSelf);
            Assert.False(display.gameObject.activeSelf);
            Assert.False(Logged("not logging info"));
        }

        // ---------------------------------------------------------------- H13

        [Fact]
        public void SwatchIsTintedWithItsColour()
        {
            var swatch = Build.Object("Swatch");
            // The renderer is added after the collider is assigned but before Init, which tints it
            // with the pool colour.
            var pool = new CustomizationPool { collider2D = swatch.AddComponent<BoxCollider2D>(), color = Color.red };
            swatch.AddComponent<SpriteRenderer>();
            pool.Init();
            Assert.Equal(Color.red, swatch.GetComponent<SpriteRenderer>().color);
        }

        // ---------------------------------------------------------------- H15

        [Fact]
        public void ResetButtonPutsTheDefaultLookBackAndLocksTheItems()
        {
            // Seeds 2 stars and makes the diver and hat both bought and worn.
            PlayerPrefs.SetInt("stars", 2);
            PlayerPrefs.SetInt("costume_diver", 1);
            PlayerPrefs.SetInt("detail_hat", 1);
            PlayerPrefs.SetString("current_costume", "costume_diver");
            PlayerPrefs.SetString("current_detail", "detail_hat");
            OpenTitle();
            Engine.Step(2);
            PlayerCustomization look = PlayerController.Customization;
            Assert.Equal("costume_diver", look.bodyRenderer.sprite.name);

            // The reset sets the saved stars to 0, while the running count stays at 2. It locks
            // the diver, marks costume_default bought and empties the worn costume name. It also
            // puts the default costume back on the submarine with no sticker shown.
            Assert.True(UIClick.Click(Debug<DebugBuildResetProducts>().gameObject));
            Engine.Step(2);
            Assert.Equal(0, PlayerPrefs.GetInt("stars"));
            Assert.Equal(2, ScoreManager.Stars);
            Assert.Equal(0, PlayerPrefs.GetInt("costume_diver"));
            Assert.Equal(1, PlayerPrefs.GetInt("costume_default"));
            Assert.Equal("", PlayerPrefs.GetString("current_costume"));
            Assert.False(PlayerCustomizationData.Instance.customizationOrderToBuy[1].bought);
            Assert.Equal("detail_default", PlayerCustomizationData.Instance.currentDetail.name);
            Assert.Equal("costume_default", look.bodyRenderer.sprite.name);
            Assert.False(look.detailRenderer.gameObject.activeSelf);
        }

        // ---------------------------------------------------------------- H16

        [Fact]
        public void LocalDataClearsItsPathsAndTheUserAnswers()
        {
            StartGame();
            // After StartGame the path list is not empty, and the static clear empties it.
            Assert.NotEmpty(LocalDataManager.Instance.LocalFilePaths);
            LocalDataManager.ClearLocalPathsStatic();
            Assert.Empty(LocalDataManager.Instance.LocalFilePaths);

            // Clearing user data without touching PlayerPrefs also resets Answered to false.
            DataManager.UserInfo.Answered = true;
            LocalDataManager.ClearUserDataWithoutPlayerPrefsStatic();
            Assert.False(DataManager.UserInfo.Answered);
        }
    }
}
