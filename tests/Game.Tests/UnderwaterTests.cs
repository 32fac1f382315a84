using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class UnderwaterTests : UnderwaterTest
    {
        [Fact]
        public void OpeningTheAppWakesItsManagerLoadsTheCustomizationAndFadesIn()
        {
            StartGame();
            OpenUnderwater();
            Transform manager = GameManagerUnderwater.Instance.transform;
            Assert.Equal("Global", manager.GetChild(0).name);
            Assert.Equal("Local", manager.GetChild(1).name);
            Assert.Equal(manager.GetChild(1), ScoreManager.Instance.transform.parent);
            Assert.Equal(manager.GetChild(1), SceneInfoSubmarine.Instance.transform.parent);
            Assert.Equal(Constants.Apps.Underwater, Constants.Apps.CurrentApp);
            Assert.False(GameManagerUnderwater.GameInitalized);

            Assert.True(Engine.RunUntil(() => GameManagerUnderwater.GameInitalized, 3f));
            Assert.NotNull(GameManagerUnderwater.PlayerCustomization);
            Assert.True(Engine.RunUntil(() => !ScenesManager.Instance.IsFading, 3f));
            Assert.Equal(0f, ((CanvasGroup)Engine.Get(ScenesManager.Instance, "faderCanvasGroup")).alpha);
            foreach (var l in Engine.Errors) System.Console.WriteLine("ERR " + l);
            Assert.Empty(Engine.Errors);
        }
    }
}
