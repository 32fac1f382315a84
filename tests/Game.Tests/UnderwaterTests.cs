/*
 * Drives the Underwater app end to end through xUnit facts that advance the engine frame by frame
 * and check what the player would see and hear. Each fact starts from the base class's helpers,
 * which chain: OpenSummerMap calls OpenTitle, which calls StartGame and OpenUnderwater. Input is
 * simulated with Pointer taps, holds and drags at world points turned into screen points by
 * ScreenOf, or with UIClick on buttons. Time then moves by frames (Engine.Step), by seconds
 * (Engine.Run) or until a condition holds within a timeout (Engine.RunUntil, always asserted
 * true). Scene builders, PlayerPrefs seeds and event callbacks are set before the scene that reads
 * them loads.
 */
using System.Linq;
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every fact opens the app afresh and reads state from singletons, static members and, through
    /// Engine.Get, private fields named as strings.
    /// </summary>
    public class UnderwaterTests : UnderwaterTest
    {
        [Fact]
        public void OpeningTheAppWakesItsManagerLoadsTheCustomizationAndFadesIn()
        {
            // The callback is set before StartGame, so the initialization that happens a few
            // frames after loading cannot be missed.
            bool initialized = false;
            GameManagerUnderwater.OnGameInitializedCallback = () => initialized = true;
            StartGame();
            OpenUnderwater();
            Transform manager = GameManagerUnderwater.Instance.transform;
            // The manager's first two children are named Global and Local; the next asserts show
            // that ScoreManager and SceneInfoSubmarine sit under Local.
            Assert.Equal("Global", manager.GetChild(0).name);
            Assert.Equal("Local", manager.GetChild(1).name);
            Assert.Equal(manager.GetChild(1), ScoreManager.Instance.transform.parent);
            Assert.Equal(manager.GetChild(1), SceneInfoSubmarine.Instance.transform.parent);
            Assert.Equal(Constants.Apps.Underwater, Constants.Apps.CurrentApp);
            // OpenUnderwater returns as soon as the scene has loaded, and initialization has not
            // run yet at that point; it finishes within the next 3 seconds.
            Assert.False(GameManagerUnderwater.GameInitalized);

            Assert.True(Engine.RunUntil(() => GameManagerUnderwater.GameInitalized, 3f));
            Assert.True(initialized);
            Assert.NotNull(GameManagerUnderwater.PlayerCustomization);
            Assert.Equal(-35, Physics2D.GetLayerCollisionMask(8));
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Assert.Equal("music_title_screen", SoundManager.Instance.transform.Find("Music").GetComponent<AudioSource>().clip.name);
            Assert.True(Engine.RunUntil(() => !ScenesManager.Instance.IsFading, 3f));
            // The fader's canvas group is private, so it is read by name; alpha 0 means the screen
            // has fully faded in.
            Assert.Equal(0f, ((CanvasGroup)Engine.Get(ScenesManager.Instance, "faderCanvasGroup")).alpha);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SummerButtonOpensTheMapWithTheSubmarineOnItsStart()
        {
            OpenTitle();
            MapButton summer = Find<MainMenuCanvas>().summerButton;
            Assert.True(UIClick.Click(summer.button.gameObject));
            // The click starts the button's secondary_action animation on track 0 at once, and the
            // title canvas stops taking input before the map loads.
            Assert.Equal("secondary_action", summer.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.False(summer.button.transform.root.GetComponent<CanvasGroup>().interactable);
            WaitForScene("Underwater_Summer_Map");

            Assert.True(PlayerController.GameObject.activeInHierarchy);
            // The submarine starts the map at the world origin, with touch movement allowed and
            // the player clamp type.
            Assert.Equal(Vector3.zero, PlayerController.Transform.position);
            Assert.True(PlayerController.Movement.AllowTouchMovement);
            Assert.Equal(ClamperTopBottomPositions.ClamperType.Player, PlayerController.Movement.clampPositions.Type);
            Assert.Equal(PlayerController.Transform, MainCamera.Instance.target);
            // The camera's private starting orthographic size is 12, and the camera begins at x 0,
            // compared to one decimal place.
            Assert.Equal(12f, (float)Engine.Get(MainCamera.Instance, "m_startingOrtographicSize"));
            Assert.Equal(0f, Camera.main.transform.position.x, 1);
            // Track 1 of the submarine's skeleton carries the propeller animation, which is
            // helice_off while it stands still.
            Assert.Equal("helice_off", PlayerController.Animation.spine.AnimationState.GetCurrent(1).Animation.Name);
            Assert.Equal("music_map_summer", SoundManager.Instance.transform.Find("Music").GetComponent<AudioSource>().clip.name);
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void ShortTapSendsTheSubmarineThereWithItsMotorAndTheCameraFollows()
        {
            OpenSummerMap();
            // A short tap at (-8, 3); five frames later the motor sound plays, the propeller
            // switches to helice_offtoon and touch movement is off for the automatic trip.
            Pointer.Tap(ScreenOf(-8f, 3f));
            Engine.Step(5);
            Assert.NotNull(Sound("SFX/sfx_ingame_submarine_walk"));
            Assert.Equal("helice_offtoon", PlayerController.Animation.spine.AnimationState.GetCurrent(1).Animation.Name);
            Assert.False(PlayerController.Movement.AllowTouchMovement);

            // Four seconds are enough to arrive within 0.05 of the tapped point, and the camera
            // follows past x -6 and settles at y 3.
            Engine.Run(4f);
            Assert.True(Vector3.Distance(new Vector3(-8f, 3f, 0f), PlayerController.Transform.position) < 0.05f);
            Assert.False(PlayerController.Movement.MovingCarl);
            Assert.True(Camera.main.transform.position.x < -6f);
            Assert.Equal(3f, Camera.main.transform.position.y, 0);
            Engine.Run(2f);
            // Sound looks for a SoundManager child named after the address, so null here means no
            // source by that name remains two seconds after arrival.
            Assert.Null(Sound("SFX/sfx_ingame_submarine_walk"));
        }

        [Fact]
        public void HeldTouchPullsTheSubmarineAndReleasingStopsIt()
        {
            OpenSummerMap();
            // The finger is held at world (9, 0) for 90 frames; each frame it moves up by 0 or 1
            // pixel in turn, so a move is reported while it stays in place.
            Vector2 finger = ScreenOf(9f, 0f);
            Pointer.Down(finger);
            for (int i = 0; i < 90; i++) { Pointer.Move(finger + Vector2.up * (i % 2)); Engine.Step(); }
            Assert.True(PlayerController.Transform.position.x > 1f);
            Assert.True(PlayerController.Movement.AllowTouchMovement);
            // While the submarine is pulled, the motor sound plays at pitch 1.
            Assert.Equal(1f, Sound("SFX/sfx_ingame_submarine_walk").pitch);
            Pointer.Up();
            Engine.Step(2);
            // Two frames after release the submarine is no longer moving on its own.
            Assert.False(PlayerController.Movement.MovingCarl);
            Engine.Run(1.5f);
            // Sampling x after 1.5 s and again 0.5 s later, equal to two decimals, shows that it
            // has come to rest rather than drifting on.
            float x = PlayerController.Transform.position.x;
            Engine.Run(0.5f);
            Assert.Equal(x, PlayerController.Transform.position.x, 2);
        }

        [Fact]
        public void TapAboveTheTopMarkerStopsTheSubmarineThereShowsTheWaveAndHoldsTheCamera()
        {
            OpenSummerMap();
            // A tap at y 11.5 is above the top marker; the submarine stops at y 10 (to three
            // decimals) and is flagged as in the top of the map.
            Pointer.Tap(ScreenOf(0f, 11.5f));
            Engine.Run(3f);
            Assert.Equal(10f, PlayerController.Transform.position.y, 3);
            Assert.True(PlayerController.Movement.IsInTopMap);
            // At the top, the wave's first child shows and its alpha controller sits at 0.8, while
            // the camera holds at y 4 instead of following to 10.
            Assert.True(Find<PlayerWave>().transform.GetChild(0).gameObject.activeInHierarchy);
            Assert.Equal(0.8f, Find<PlayerWave>().GetComponentInChildren<WaveAlphaController>().alpha, 2);
            Assert.Equal(4f, Camera.main.transform.position.y, 0);
        }
    
        [Fact]
        public void StarsLieOnTheMapSpotsAndATapCollectsOneOnce()
        {
            OpenSummerMap();
            // FirstTouch taps at (-3, -3) and waits until the top buttons take input, so the map
            // is in play before the stars are counted.
            FirstTouch(Find<MapUIMenuController>());
            ScoreAdder[] stars = Object.FindObjectsOfType<ScoreAdder>();
            Assert.InRange(stars.Length, 1, 4);
            // The map places between 1 and 4 stars, each on one of six spots: i from 0 to 5 gives
            // x = 8 + 2i, so (8, 6), (10, 6) up to (18, 6).
            foreach (ScoreAdder star in stars)
                Assert.Contains(star.transform.position, Enumerable.Range(0, 6).Select(i => new Vector3(8f + 2f * i, 6f, 0f)));
            int changed = 0;
            // The handler keeps the last score the event reports.
            ScoreManager.OnScoreChanged += score => changed = score;

            ScoreAdder tapped = stars[0];
            // Collection happens within the tap itself: with no frame stepped, the star is
            // consumed, both saved counters read 1 and the event reported 1.
            Pointer.Tap(ScreenOf(tapped.transform.position.x, tapped.transform.position.y));
            Assert.True(tapped.IsConsumed);
            Assert.Equal(1, PlayerPrefs.GetInt("score"));
            Assert.Equal(1, PlayerPrefs.GetInt("stars"));
            Assert.Equal(1, changed);
            Engine.Run(3f);
            Assert.False(tapped.gameObject.activeInHierarchy);
            // Three seconds later the tapped star is hidden and the score lies between 1 and the
            // number of stars found.
            Assert.InRange(ScoreManager.Score, 1, stars.Length);
            var meter = ScoreCanvasController.Instance;
            Assert.True(meter.unlockCanvasGroup.gameObject.activeSelf);
            // The meter's private unlocked-animation flag must clear within 8 s, and then its
            // unlock group hides within 1.2 s.
            Assert.True(Engine.RunUntil(() => !(bool)Engine.Get(meter, "m_playingUnlockedAnimation"), 8f));
            Assert.True(Engine.RunUntil(() => !meter.unlockCanvasGroup.gameObject.activeSelf, 1.2f));
        }
    
        [Fact]
        public void ThirdStarFillsTheMeterAndRevealsTheUnlockedCostume()
        {
            // Seeding the saved star count to 2 before the map loads puts the meter one star short
            // of its next unlock.
            PlayerPrefs.SetInt("stars", 2);
            OpenSummerMap();
            // The same first touch as FirstTouch, without waiting for the top buttons; 3 s lets
            // the meter settle.
            Pointer.Tap(ScreenOf(-3f, -3f));
            Engine.Run(3f);
            var meter = ScoreCanvasController.Instance;
            // With 2 stars seeded the meter is filled to 1 - 1/3, about 0.67, compared to two
            // decimals.
            Assert.Equal(1f - 1f / 3f, meter.filledImage.fillAmount, 2);

            // Collecting any star not yet consumed completes the meter: the star count falls back
            // to 0, costume_diver is saved as 1 and detail_hat becomes the next element to buy.
            ScoreAdder star = Object.FindObjectsOfType<ScoreAdder>().First(s => !s.IsConsumed);
            Pointer.Tap(ScreenOf(star.transform.position.x, star.transform.position.y));
            Assert.Equal(0, ScoreManager.Stars);
            Assert.Equal(1, PlayerPrefs.GetInt("costume_diver"));
            Assert.Equal("detail_hat", PlayerCustomizationData.Instance.currentElementToBuy.name);
            // The sprite is captured before the meter moves on, so the later checks can compare
            // the same object.
            Sprite diver = meter.imageCurrentProductToUnlock.sprite;
            Assert.True(Engine.RunUntil(() => Sound("Paintshop/sfx_customization_yes") != null, 4f));
            // After the confirmation sound the fill drains below 0.05, and the unlocked sprite is
            // stored as the last unlocked product and shown in the paintshop image.
            Assert.True(Engine.RunUntil(() => meter.filledImage.fillAmount < 0.05f, 3f));
            Assert.Same(diver, PlayerCustomizationData.Instance.LastProductUnlockedSprite);
            Assert.Same(diver, meter.paintshopMenuLastProductBoughtImage.sprite);
            Assert.True(meter.unlockedProductImage.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => !meter.unlockCanvasGroup.gameObject.activeSelf, 8f));
            // Once the unlock group hides, the unlocked image is cleared, and three frames later
            // the meter shows detail_hat as the next product.
            Assert.True(Engine.RunUntil(() => meter.unlockedProductImage.sprite == null, 4f));
            Engine.Step(3);
            Assert.Equal("detail_hat", meter.imageCurrentProductToUnlock.sprite.name);
        }
    
        [Fact]
        public void StayingByACreaturePlaysItsPrimaryAnimationThenBurstsStars()
        {
            OpenSummerMap();
            // The first creature found in the map is the one checked here.
            SpineAnimationBase octopus = Find<SpineAnimationBase>();
            // The first tap moves the submarine toward the creature; the second, at (25, 0),
            // brings it within reach so the primary animation starts.
            Pointer.Tap(ScreenOf(17f, 0f));
            Engine.Run(3f);
            Pointer.Tap(ScreenOf(25f, 0f));
            Assert.True(Engine.RunUntil(() => SpineAnimationBase.InPrimaryAnimation, 4f));
            // During the primary animation the camera aims at the creature's camera point and the
            // first child of the widescreen effect is shown.
            Assert.Equal(octopus.cameraPosition, MainCamera.Instance.target);
            Assert.True(MainCamera.Instance.WidescreenEffect.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => octopus.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name == "primary", 8f));
            // Once primary plays, the submarine has been placed within 0.3 of the creature's
            // submarine spot, the camera zooms out to size 15 and music ducks below 0.3.
            Assert.True(Vector3.Distance(octopus.carlPosition.position, PlayerController.Transform.position) < 0.3f);
            Assert.Equal(15f, Camera.main.orthographicSize, 0);
            Assert.True(SoundManager.GetMusicVolume() < 0.3f);
            // The star sprite stays fully transparent until the animation ends.
            Assert.Equal(0f, octopus.starAnimation.GetComponentInChildren<SpriteRenderer>().color.a, 2);

            // When the primary animation ends the creature plays idle_end and the camera and touch
            // control go back to the submarine.
            Assert.True(Engine.RunUntil(() => !SpineAnimationBase.InPrimaryAnimation, 3f));
            Assert.Equal("idle_end", octopus.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal(PlayerController.Transform, MainCamera.Instance.target);
            Assert.True(PlayerController.Movement.AllowTouchMovement);
            // After 1.5 s more the music is back at full volume and the widescreen effect is off.
            Engine.Run(1.5f);
            Assert.Equal(1f, SoundManager.GetMusicVolume(), 2);
            Assert.False(MainCamera.Instance.WidescreenEffect.transform.GetChild(0).gameObject.activeSelf);
            // The burst leaves 2 or 3 stars within 2.1 units of the creature's submarine spot.
            int burst = Object.FindObjectsOfType<ScoreAdder>().Count(s => Vector3.Distance(s.transform.position, octopus.carlPosition.position) < 2.1f);
            Assert.InRange(burst, 2, 3);
        }
    
        [Fact]
        public void TappingACreaturePlaysItsPassiveAnimationWithItsSoundAndAStarBurst()
        {
            OpenSummerMap();
            SpineAnimationBase octopus = Find<SpineAnimationBase>();
            // The first tap brings the submarine near; the tap at (30, -8) is expected to hit the
            // creature itself, which plays passive at once with its own sound.
            Pointer.Tap(ScreenOf(17f, -4f));
            Engine.Run(3f);
            Pointer.Tap(ScreenOf(30f, -8f));
            Assert.Equal("passive", octopus.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.NotNull(Sound("SFX/sfx_ingame_octopus"));
            Engine.Run(0.5f);
            // Half a second later 2 or 3 stars lie within 2.1 units of the creature, and after one
            // more second it is back on idle.
            int burst = Object.FindObjectsOfType<ScoreAdder>().Count(s => Vector3.Distance(s.transform.position, octopus.transform.position) < 2.1f);
            Assert.InRange(burst, 2, 3);
            Engine.Run(1f);
            Assert.Equal("idle", octopus.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
        }
    
        [Fact]
        public void TeleportPadShrinksTheSubmarineAndRegrowsItAtItsDestination()
        {
            OpenSummerMap();
            // A tap at (-20, -8) sends the submarine onto the pad; it appears at (-10, 5) within 6
            // s, with x scale 0 and touch movement off.
            Pointer.Tap(ScreenOf(-20f, -8f));
            Assert.True(Engine.RunUntil(() => PlayerController.Transform.position == new Vector3(-10f, 5f, 0f), 6f));
            Assert.Equal(0f, PlayerController.Transform.localScale.x, 3);
            Assert.False(PlayerController.Movement.AllowTouchMovement);
            // After 2.6 s more it is back at full scale and takes touches again.
            Engine.Run(2.6f);
            Assert.Equal(Vector3.one, PlayerController.Transform.localScale);
            Assert.True(PlayerController.Movement.AllowTouchMovement);
        }
    
        [Fact]
        public void MapMenuSlidesInWithTheCameraOnTheSubmarineAndGoBackReturnsToPlay()
        {
            OpenSummerMap();
            var menus = Find<MapUIMenuController>();
            // The top buttons stay hidden until the first touch on the map.
            Assert.False(menus.topButtonsCanvasGroup.gameObject.activeSelf);
            FirstTouch(menus);
            Engine.Run(3f);

            // Opening the map menu puts the UI in menu mode, stops touch movement, aims the camera
            // at the menu point and plays the open sound.
            Assert.True(UIClick.Click(menus.mapTopButton.gameObject));
            Assert.True(UIManager.Instance.InMenu);
            Assert.False(PlayerController.Movement.AllowTouchMovement);
            Assert.Equal(PlayerController.Movement.camPositionMenu, MainCamera.Instance.target);
            Assert.NotNull(Sound("UI/ingame_menus/ui_ingame_map_open"));
            Assert.False(menus.carlCurrentMapImage.gameObject.activeSelf);
            Engine.Run(1.5f);
            // After 1.5 s the map panel sits at anchored (0, 0), its go-back buttons are fully
            // visible, the top buttons ignore input and the camera size is 8.
            Assert.Equal(Vector2.zero, menus.mapCanvas.anchoredPosition);
            Assert.Equal(1f, menus.mapMenuGoBackButtons.alpha);
            Assert.False(menus.topButtonsCanvasGroup.interactable);
            Assert.Equal(8f, Camera.main.orthographicSize, 0);
            Engine.Run(1f);

            // The go-back button is the first child of the go-back group.
            Assert.True(UIClick.Click(menus.mapMenuGoBackButtons.transform.GetChild(0).gameObject));
            Engine.Run(0.6f);
            // Within 0.6 s play resumes with the camera on the submarine; 0.6 s later the panel is
            // hidden and parked at x 800, and the top buttons show again.
            Assert.False(UIManager.Instance.InMenu);
            Assert.True(PlayerController.Movement.AllowTouchMovement);
            Assert.Equal(PlayerController.Transform, MainCamera.Instance.target);
            Engine.Run(0.6f);
            Assert.False(menus.mapCanvas.gameObject.activeSelf);
            Assert.Equal(800f, menus.mapCanvas.anchoredPosition.x);
            Assert.True(menus.topButtonsCanvasGroup.gameObject.activeSelf);
        }

        [Fact]
        public void MinigamesMenuOpensTheFreeGameAndLockedOnesOfferTheFullVersion()
        {
            OpenSummerMap();
            // The full-version panel is made after the map loads, registered with UIManager and
            // left inactive, so it becomes active only if a locked item asks for it.
            CanvasTools fullVersion = FullVersionPanel();
            var menus = Find<MapUIMenuController>();
            FirstTouch(menus);
            Assert.True(UIClick.Click(menus.minigamesTopMenu.gameObject));
            Engine.Run(1.5f);
            var cooking = menus.minigamesCanvas.Find("Cooking").GetComponent<LoadSceneOnClickUnderwater>();
            // A locked minigame shows its lock image and a grey tint of 180 of 255 on each colour
            // channel.
            Assert.True(cooking.lockImage.gameObject.activeSelf);
            Assert.Equal((Color)new Color32(180, 180, 180, 255), cooking.GetComponent<UnityEngine.UI.Image>().color);

            // One frame after the click on a locked game the full-version panel is active and no
            // scene is loading.
            Assert.True(UIClick.Click(cooking.gameObject));
            Engine.Step();
            Assert.True(fullVersion.gameObject.activeSelf);
            Assert.False(ScenesManager.Instance.IsLoadingScene);

            // The unlocked game loads its scene, hides the submarine and records the summer map as
            // the map to return to.
            var connections = menus.minigamesCanvas.Find("Connections").GetComponent<LoadSceneOnClickUnderwater>();
            Assert.False(connections.lockImage.gameObject.activeSelf);
            Assert.True(UIClick.Click(connections.gameObject));
            WaitForScene("Underwater_Minigame_Connections");
            Assert.False(PlayerController.GameObject.activeSelf);
            Assert.Equal(DORVEVO.Constants.SceneNames.SceneName.SummerMap, SceneInfoSubmarine.Instance.lastMapScene);
        }

        [Fact]
        public void BackFromAMinigameReturnsToTheLastMap()
        {
            // The minigame scene is registered before it is loaded, built as a canvas with one
            // button that carries LoadLastMapScene.
            Engine.RegisterScene("Underwater_Minigame_Connections", () =>
                Host.Build.Button("GoBack", Host.Build.Canvas("MinigameCanvas").transform).gameObject.AddComponent<LoadLastMapScene>());
            OpenSummerMap();
            ScenesManager.Instance.FadeAndLoadSceneAddressable("Underwater_Minigame_Connections");
            WaitForScene("Underwater_Minigame_Connections");

            Assert.True(UIClick.Click(Find<LoadLastMapScene>().gameObject));
            // The return click plays its sound at once, then the summer map loads with the
            // submarine shown at the origin.
            Assert.NotNull(Sound("SFX/UI/UI_Return_02.wav"));
            WaitForScene("Underwater_Summer_Map");
            Assert.True(PlayerController.GameObject.activeSelf);
            Assert.Equal(Vector3.zero, PlayerController.Transform.position);
        }
    
        [Fact]
        public void TitleOpensOnlyTheSummerMapAndPulsesIt()
        {
            OpenTitle();
            var menu = Find<MainMenuCanvas>();
            // Only the summer button shows as available; the three locked buttons show the
            // not-available sprite and background and are scaled to 0.9.
            Assert.Equal("map_available", menu.summerButton.image.sprite.name);
            Assert.False(menu.summerButton.backgroundNotAvailable.gameObject.activeSelf);
            foreach (MapButton locked in new[] { menu.winterButton, menu.nightButton, menu.alienButton })
            {
                Assert.Equal("map_not_available", locked.image.sprite.name);
                Assert.True(locked.backgroundNotAvailable.gameObject.activeSelf);
                Assert.Equal(0.9f, locked.button.transform.localScale.x, 3);
            }
            // The extremes start outside the possible range (2 and 0), so the first sampled scale
            // replaces both.
            float smallest = 2f, largest = 0f, angle = 0f;
            for (int i = 0; i < 100; i++)
            {
                Engine.Step();
                smallest = Mathf.Min(smallest, menu.summerButton.image.transform.localScale.x);
                largest = Mathf.Max(largest, menu.summerButton.image.transform.localScale.x);
                // DeltaAngle maps the z angle from 0..360 into -180..180, so a tilt read as 351
                // counts as 9 degrees.
                angle = Mathf.Max(angle, Mathf.Abs(Mathf.DeltaAngle(0f, menu.winterButton.image.transform.eulerAngles.z)));
            }
            // Over 100 frames the summer image pulses between a scale of about 1 and 1.15, while
            // the winter image tilts up to 9 to 10 degrees either way.
            Assert.InRange(smallest, 1f, 1.01f);
            Assert.InRange(largest, 1.14f, 1.15f);
            Assert.InRange(angle, 9f, 10.01f);
            // On the title the submarine exists and is active, with a target speed of 7.
            Assert.Equal(7f, PlayerController.Movement.targetSpeed);
            Assert.True(PlayerController.GameObject.activeSelf);
        }

        [Fact]
        public void LockedMapOnTheTitleOffersTheFullVersionWithoutLoading()
        {
            OpenTitle();
            CanvasTools fullVersion = FullVersionPanel();
            Assert.True(UIClick.Click(Find<MainMenuCanvas>().winterButton.button.gameObject));
            // A locked map plays the locked-world sound and, within 1 s, shows the full-version
            // panel while the title stays loaded.
            Assert.NotNull(Sound("UI/title_screen/ui_title_screen_locked_world"));
            Engine.Run(1f);
            Assert.True(fullVersion.gameObject.activeSelf);
            Assert.Equal("JALRITO_Underwater_Main_Menu", ScenesManager.Instance.CurrentSceneName);
            Assert.False(ScenesManager.Instance.IsLoadingScene);
        }

        [Fact]
        public void SubscribingOpensTheWinterMapOnTheTitle()
        {
            OpenTitle();
            var menu = Find<MainMenuCanvas>();
            // The next store purchase is set to succeed before the calculator runs the monthly
            // subscription as its action.
            StandInStore.ApproveNextPurchase();
            UIManager.ParentsVerificationTools.OpenCalculator(JALRITO.Managers.IAPEvraLioWorld.Instance.BuySubscribeMonthly, null);
            Engine.Run(1f);
            // A right answer runs the purchase; the winter button then shows as available at full
            // scale and loads its map.
            Calculator.Answer(right: true);
            Assert.True(JALRITO.Managers.IAPEvraLioWorld.IsSubscribed);
            Assert.Equal("map_available", menu.winterButton.image.sprite.name);
            Assert.Equal(1f, menu.winterButton.button.transform.localScale.x);

            Assert.True(UIClick.Click(menu.winterButton.button.gameObject));
            WaitForScene("Underwater_Winter_Map");
        }
    
        [Fact]
        public void ForParentsOnTheTitleAsksTheCalculatorFirstAndRateUsOpensThePopup()
        {
            OpenTitle();
            // The parents menu is built and wired, then stepped once with no scroll rect before
            // being hidden, so the check below sees it open only after verification.
            var parents = Host.Build.Wire(Host.Build.Canvas("ForParentsCanvas").gameObject.AddComponent<ForParentsMultimenu>());
            parents.scrollRect = null;
            Engine.Step();
            parents.gameObject.SetActive(false);
            var menu = Find<MainMenuCanvas>();

            Assert.True(UIClick.Click(menu.forParentsButton.gameObject));
            Engine.Run(1f);
            // The for-parents button opens the verification calculator first, and the menu stays
            // hidden until it is answered right.
            Assert.True(UIManager.Instance.ParentsVerificator.gameObject.activeSelf);
            Assert.False(parents.gameObject.activeSelf);
            Calculator.Answer(right: true);
            Assert.True(parents.gameObject.activeSelf);
            Assert.Equal(1f, parents.canvasGroup.alpha);

            // The menu is closed before the rate-us button is tried, which opens the popup's
            // rate-us panel.
            UIManager.ForParentsTools.Close();
            Engine.Run(1f);
            Assert.True(UIClick.Click(menu.rateUsButton.gameObject));
            Engine.Run(1f);
            Assert.True(UIManager.Instance.PopupPanel.rateUsPanel.panel.activeInHierarchy);
        }
    
        [Fact]
        public void MinigameWinPopsRewardStarsThatAreCollectedOneByOne()
        {
            Engine.RegisterScene("Underwater_Minigame_Connections", () =>
            {
                // The minigame scene gets a score canvas, a popping point at (0, -2) and a reward
                // spawner whose private popping position is set to that point.
                Host.UnderwaterScenes.ScoreCanvas(false, Host.Build.Object("PaintshopButton").transform);
                Transform popping = Host.Build.Object("PoppingStars").transform;
                popping.position = new Vector3(0f, -2f, 0f);
                Host.Build.Add<MinigameRewardCoinsSpawner>(Host.Build.Object("RewardStars"), ("m_poppingStarsPosition", popping));
            });
            OpenSummerMap();
            ScenesManager.Instance.FadeAndLoadSceneAddressable("Underwater_Minigame_Connections");
            WaitForScene("Underwater_Minigame_Connections");

            Find<MinigameRewardCoinsSpawner>().SpawnRewardCoins();
            var spawner = Find<CoinSpawner>();
            // Spawning moves the coin spawner to the popping point, starts its particles and plays
            // the first collect sound.
            Assert.Equal(new Vector3(0f, -2f, 0f), spawner.transform.position);
            Assert.True(spawner.particles.isPlaying);
            Assert.NotNull(Sound("Paintshop/sfx_anim_star_collect_1"));
            Engine.Run(0.3f);
            ScoreAdder[] stars = Object.FindObjectsOfType<ScoreAdder>().Where(star => !star.IsConsumed).ToArray();
            Assert.InRange(stars.Length, 1, 4);
            // After 0.3 s there are 1 to 4 loose stars; with more than one each sits 2 units from
            // the spawner, and a single one sits on it.
            Assert.All(stars, star => Assert.Equal(stars.Length > 1 ? 2f : 0f, Vector3.Distance(star.transform.position, spawner.transform.position), 2));

            // The first star counts after 2.3 s, then one more each 0.35 s: with 3 stars, 1.05 s
            // more brings the score to 3.
            Engine.Run(2.3f);
            Assert.Equal(1, ScoreManager.Score);
            Engine.Run(0.35f * stars.Length);
            Assert.Equal(stars.Length, ScoreManager.Score);
            Assert.True(spawner.gameObject.activeSelf);
            // The spawner stays active after the last star and turns off within 1.5 s.
            Assert.True(Engine.RunUntil(() => !spawner.gameObject.activeSelf, 1.5f));
        }

        [Fact]
        public void BackWithNoMapVisitedGoesToTheTitle()
        {
            OpenTitle();
            // The paintshop is opened straight from the title, so no map has been recorded as the
            // last one.
            ScenesManager.Instance.FadeAndLoadSceneAddressable("Underwater_Paintshop");
            WaitForScene("Underwater_Paintshop");
            Assert.True(PlayerController.GameObject.activeSelf);
            // With no last map, going back loads the title, where the submarine's target speed is
            // 7 again.
            SceneInfoSubmarine.Instance.LoadLastMapScene();
            WaitForScene("JALRITO_Underwater_Main_Menu");
            Assert.Equal(7f, PlayerController.Movement.targetSpeed);
            // After the round trip there is still one submarine and one game manager.
            Assert.Single(Object.FindObjectsOfType<PlayerController>());
            Assert.Single(Object.FindObjectsOfType<GameManagerUnderwater>());
        }
    
        [Fact]
        public void PoolsHandOutPersistentPrefabsAtOnceAndMapOnlyOnesOnceAMapLoads()
        {
            OpenTitle();
            // On the title the pool already gives a star (an object with ScoreAdder), deactivates
            // it on release and hands out Number_5 for key 5.
            GameObject star = MapPoolableObjects.Instance.Get("coin");
            Assert.NotNull(star.GetComponent<ScoreAdder>());
            MapPoolableObjects.Instance.Release(star);
            Assert.False(star.activeSelf);
            Assert.Equal("Number_5", MapPoolableObjects.Instance.Get("5").name);
            // Sparks belong to maps only, so the pool returns null until a map has loaded.
            Assert.Null(MapPoolableObjects.Instance.Get("sparks"));

            Assert.True(UIClick.Click(Find<MainMenuCanvas>().summerButton.button.gameObject));
            WaitForScene("Underwater_Summer_Map");
            Assert.NotNull(MapPoolableObjects.Instance.Get<SparkParticles>("sparks"));
        }

        [Fact]
        public void TouchOnTheSubmarineDragsItAlongWithTheFinger()
        {
            OpenSummerMap();
            Vector2 from = ScreenOf(0f, 0f), to = ScreenOf(5f, -3f);
            // Pressing on the submarine itself enters drag mode within two frames.
            Pointer.Down(from);
            Engine.Step(2);
            Assert.True(PlayerController.Movement.InDragMode);
            // The finger moves in 30 equal steps; at i = 15 it is halfway, at world (2.5, -1.5),
            // and 20 more frames let the submarine catch up.
            for (int i = 1; i <= 30; i++) { Pointer.Move(from + (to - from) * (i / 30f)); Engine.Step(); }
            Engine.Step(20);
            // Heading right, the submarine keeps a margin behind the finger that grows with its distance from the camera.
            var finger = (Vector3)Engine.Get(PlayerController.Movement, "m_touchWorldPos");
            // The height matches the finger's private world point to the nearest unit, and x stays
            // between 3 and one unit behind the finger, for a finger at x 5 between 3 and 4.
            Assert.Equal(finger.y, PlayerController.Transform.position.y, 1);
            Assert.InRange(PlayerController.Transform.position.x, 3f, finger.x - 1f);
            Pointer.Up();
            // Lifting the finger ends drag mode within two frames.
            Engine.Step(2);
            Assert.False(PlayerController.Movement.InDragMode);
        }
    }
}
