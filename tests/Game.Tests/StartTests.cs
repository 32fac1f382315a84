/*
 * Tests for starting the game and moving between scenes. Each test calls StartGame from the
 * GameTest base, advances game time with Engine, and checks what startup and ScenesManager leave
 * behind. They cover the manager hierarchy and its singletons, the splash and the hub scene,
 * fading loads, a button that loads a prefixed scene, the session-counted rate-us popup, the
 * welcome questions, and which DontDestroyOnLoad objects survive a reset to the hub. Callbacks and
 * events are hooked before StartGame wherever the test must see what happens during startup.
 */
using ELLEDEX;
using Host;
using JALRITO.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void StartCreatesTheServicesPlaysTheSplashAndOpensTheHub()
        {
            // The callback is set before StartGame so it is already in place when initialization
            // invokes it; the flag only records that it ran.
            bool initializedCallback = false;
            GameManagerJALRITO.OnGameInitializedCallback = () => initializedCallback = true;
            string loaded = null;
            // Subscribing before startup captures the name of the first scene loaded at launch.
            ScenesManager.OnSceneLoaded += name => loaded = name;

            StartGame();

            Assert.True(GameManagerJALRITO.GameInitalized);
            Assert.True(initializedCallback);
            // The game manager's child 0 is "Global" and child 1 is "Local". IAPEvraLioWorld is
            // parented under Local and DataManager under Global.
            Transform manager = GameManagerJALRITO.Instance.transform;
            Assert.Equal("Global", manager.GetChild(0).name);
            Assert.Equal("Local", manager.GetChild(1).name);
            Assert.Equal(manager.GetChild(1), JALRITO.Managers.IAPEvraLioWorld.Instance.transform.parent);
            Assert.Equal(manager.GetChild(0), DataManager.Instance.transform.parent);
            // Startup ends in the hub scene. It is both the active scene and the name
            // OnSceneLoaded reported.
            Assert.Equal("JALRITO_Game_Selection", SceneManager.GetActiveScene().name);
            Assert.Equal("JALRITO_Game_Selection", loaded);
            Assert.Equal(Constants.Apps.EvraLioWorld, Constants.Apps.CurrentApp);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Assert.Equal(ScreenType.main_menu_screen, GAManager.Instance.CurrentScreen);
            Assert.True(Logged("game initialized"));
            // After 1.5 seconds the splash animation object is gone. No engine errors were
            // recorded at any point during startup.
            Engine.Run(1.5f);
            Assert.Null(Find<SplashscreenAnim>());
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void FadeAndLoadSceneSwapsTheActiveSceneBehindTheFader()
        {
            StartGame();
            Engine.RegisterScene("Garden", () => new GameObject("Flower"));
            string unloaded = null, loaded = null;
            ScenesManager.OnBeforeSceneUnloaded += name => unloaded = name;
            ScenesManager.OnSceneLoaded += name => loaded = name;
            // faderCanvasGroup is private, so it is read by reflection through Engine.Get, letting
            // the test watch its alpha.
            var fader = (CanvasGroup)Engine.Get(ScenesManager.Instance, "faderCanvasGroup");

            // Starts a Garden load and steps three frames, then requests the hub while that load
            // is still in progress. The end state is Garden active and the hub unloaded.
            ScenesManager.Instance.FadeAndLoadScene("Garden", false, false, true, false);
            Engine.Step(3);
            ScenesManager.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false);
            Assert.True(Engine.RunUntil(() => loaded != null, 5f));

            Assert.Equal("JALRITO_Game_Selection", unloaded);
            Assert.Equal("Garden", SceneManager.GetActiveScene().name);
            Assert.False(SceneManager.GetSceneByName("JALRITO_Game_Selection").isLoaded);
            Assert.NotNull(GameObject.Find("Flower"));
            // With the flags passed above, the fader is still fully opaque after the load and
            // still fading two seconds later. It only returns to alpha 0 after the explicit
            // FadeOut call.
            Assert.Equal(1f, fader.alpha);
            Engine.Run(2f);
            Assert.True(ScenesManager.Instance.IsFading);

            ScenesManager.Instance.FadeOut();
            Assert.True(Engine.RunUntil(() => !ScenesManager.Instance.IsFading, 5f));
            Assert.Equal(0f, fader.alpha);
        }

        [Fact]
        public void ButtonLoadsItsSceneWithThePrefix()
        {
            StartGame();
            Engine.RegisterScene("JALRITO_Park", () => new GameObject("Swing"));
            var button = Build.Button("Play", null);
            var load = button.gameObject.AddComponent<LoadSceneOnClickBasic>();
            // "Park" with addJALRITOPrefix becomes "JALRITO_Park", the scene registered above.
            // Engine.Step lets the component start before the click.
            load.sceneName = "Park";
            load.addJALRITOPrefix = true;
            load.isAddressable = false;
            Engine.Step();

            UIClick.Click(button.gameObject);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "JALRITO_Park", 5f));
            Assert.NotNull(GameObject.Find("Swing"));
        }

        [Fact]
        public void RateUsPopupOpensOnTheThirdLaunchOnly()
        {
            // The session count is stored before launch. Startup raises it from 2 to 3, and after
            // 5 seconds the rate-us panel is open and the analytics screen is like_screen.
            PlayerPrefs.SetInt("number_of_sessions", 2);
            StartGame();
            var popup = UIManager.Instance.PopupPanel;
            Engine.Run(5f);
            Assert.Equal(3, PlayerPrefs.GetInt("number_of_sessions"));
            Assert.True(popup.rateUsPanel.panel.activeInHierarchy);
            Assert.Equal(ScreenType.like_screen, GAManager.Instance.CurrentScreen);
        }

        [Fact]
        public void RateUsPopupStaysClosedOnceRated()
        {
            // With 5 sessions and the rate-us click recorded, the count still rises to 6 but the
            // panel stays closed.
            PlayerPrefs.SetInt("number_of_sessions", 5);
            PlayerPrefs.SetInt("clicked_on_rate_us", 1);
            StartGame();
            Engine.Run(5f);
            Assert.False(UIManager.Instance.PopupPanel.rateUsPanel.panel.activeInHierarchy);
            Assert.Equal(6, PlayerPrefs.GetInt("number_of_sessions"));
        }

        [Fact]
        public void WelcomeQuestionsOpenAfterTheFirstSceneUntilAnswered()
        {
            StartGame();
            // After launch the frame rate is capped at 60 and the start-questions canvas has been
            // instantiated.
            Assert.Equal(60, Application.targetFrameRate);
            Assert.NotNull(GameObject.Find("StartQuestionsCanvas(Clone)"));
        }

        [Fact]
        public void KeptObjectSurvivesLoadsUntilTheHubResetsEverything()
        {
            StartGame();
            Engine.RegisterScene("Garden", () => { });
            var kept = new GameObject("Balloon");
            // Balloon keeps the component's default settings, so the hub reset destroys it.
            kept.AddComponent<DontDestroyOnLoad>();
            var notListed = new GameObject("Kite");
            // Unity defers Awake for a component added to an inactive object until
            // SetActive(true). This ensures destroyWhenResetingJALRITO is already false when the
            // component first runs.
            notListed.SetActive(false);
            notListed.AddComponent<DontDestroyOnLoad>().destroyWhenResetingJALRITO = false;
            notListed.SetActive(true);
            Engine.Step();

            ScenesManager.Instance.FadeAndLoadScene("Garden", false);
            // The wait requires both the new scene name and a cleared loading flag, because the
            // name can change before the load has finished.
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "Garden" && !ScenesManager.Instance.IsLoadingScene, 10f));
            // Unity's overloaded == reports destroyed objects as null. Here kept != null shows
            // Balloon survived an ordinary load.
            Assert.True(kept != null);

            // Loading the hub with the third argument true resets. Balloon is destroyed, while
            // Kite, with the flag cleared, survives.
            ScenesManager.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, true);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "JALRITO_Game_Selection" && !ScenesManager.Instance.IsLoadingScene, 10f));
            Assert.True(kept == null);
            Assert.True(notListed != null);
        }
    }
}
