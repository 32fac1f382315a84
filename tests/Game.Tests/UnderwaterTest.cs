using ELLEDEX;
using Xunit;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Opens the Underwater app from the hub as the hub's loader does.
    /// </summary>
    public abstract class UnderwaterTest : GameTest
    {
        protected void OpenUnderwater()
        {
            Constants.Apps.SetCurrentApp(Constants.Apps.CurrentAppName.Underwater);
            ScenesManager.Instance.FadeAndLoadScene("JALRITO_Underwater_Main_Menu", true, false, true, false);
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == "JALRITO_Underwater_Main_Menu" && !ScenesManager.Instance.IsLoadingScene, 10f));
        }

        /// <summary>
        /// Opens the app and waits until its manager has started and the screen has faded in.
        /// </summary>
        protected void OpenTitle()
        {
            StartGame();
            OpenUnderwater();
            Assert.True(Engine.RunUntil(() => DORVEVO.Manager.GameManagerUnderwater.GameInitalized && !ScenesManager.Instance.IsFading, 5f));
        }

        /// <summary>
        /// Loads a scene of the app as its buttons do and waits until it has faded in.
        /// </summary>
        protected void WaitForScene(string scene)
        {
            Assert.True(Engine.RunUntil(() => ScenesManager.Instance.CurrentSceneName == scene && !ScenesManager.Instance.IsLoadingScene && !ScenesManager.Instance.IsFading, 10f));
        }
    }
}
