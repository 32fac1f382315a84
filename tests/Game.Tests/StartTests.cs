using ELLEDEX;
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
            bool initializedCallback = false;
            GameManagerJALRITO.OnGameInitializedCallback = () => initializedCallback = true;
            string loaded = null;
            ScenesManager.OnSceneLoaded += name => loaded = name;

            StartGame();

            Assert.True(GameManagerJALRITO.GameInitalized);
            Assert.True(initializedCallback);
            Transform manager = GameManagerJALRITO.Instance.transform;
            Assert.Equal("Global", manager.GetChild(0).name);
            Assert.Equal("Local", manager.GetChild(1).name);
            Assert.Equal(manager.GetChild(1), JALRITO.Managers.IAPEvraLioWorld.Instance.transform.parent);
            Assert.Equal(manager.GetChild(0), DataManager.Instance.transform.parent);
            Assert.Equal("JALRITO_Game_Selection", SceneManager.GetActiveScene().name);
            Assert.Equal("JALRITO_Game_Selection", loaded);
            Assert.Equal(Constants.Apps.EvraLioWorld, Constants.Apps.CurrentApp);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Assert.Equal(ScreenType.main_menu_screen, GAManager.Instance.CurrentScreen);
            Assert.True(Logged("game initialized"));
            Engine.Run(1.5f);
            Assert.Null(Find<SplashscreenAnim>());
            Assert.Empty(Engine.Errors);
        }
    }
}
