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
    }
}
