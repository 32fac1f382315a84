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

        [Fact]
        public void SummerButtonOpensTheMapWithTheSubmarineOnItsStart()
        {
            OpenTitle();
            MapButton summer = Find<MainMenuCanvas>().summerButton;
            Assert.True(UIClick.Click(summer.button.gameObject));
            Assert.Equal("secondary_action", summer.skeletonAnimation.AnimationState.GetCurrent(0).Animation.Name);
            Assert.False(summer.button.transform.root.GetComponent<CanvasGroup>().interactable);
            WaitForScene("Underwater_Summer_Map");

            Assert.True(PlayerController.GameObject.activeInHierarchy);
            Assert.Equal("DontDestroyOnLoad", PlayerController.GameObject.scene.name);
            Assert.Equal(Vector3.zero, PlayerController.Transform.position);
            Assert.True(PlayerController.Movement.AllowTouchMovement);
            Assert.Equal(ClamperTopBottomPositions.ClamperType.Player, PlayerController.Movement.clampPositions.Type);
            Assert.Equal(PlayerController.Transform, MainCamera.Instance.target);
            Assert.Equal(12f, (float)Engine.Get(MainCamera.Instance, "m_startingOrtographicSize"));
            Assert.Equal(0f, Camera.main.transform.position.x, 1);
            Assert.Equal("helice_off", PlayerController.Animation.spine.AnimationState.GetCurrent(1).Animation.Name);
            Assert.Empty(Engine.Errors);
        }
    }
}
