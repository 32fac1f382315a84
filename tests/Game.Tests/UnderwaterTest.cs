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
        /// Opens the summer map from the title's button and waits until it has faded in.
        /// </summary>
        protected void OpenSummerMap()
        {
            OpenTitle();
            Assert.True(UnityEngine.StandIn.UIClick.Click(UnityEngine.Object.FindObjectOfType<DORVEVO.MainMenuCanvas>().summerButton.button.gameObject));
            WaitForScene("Underwater_Summer_Map");
        }

        /// <summary>
        /// Shows the top buttons of a map as the first touch there does.
        /// </summary>
        protected void FirstTouch(DORVEVO.MapUIMenuController menus)
        {
            UnityEngine.StandIn.Pointer.Tap(ScreenOf(-3f, -3f));
            Assert.True(Engine.RunUntil(() => menus.topButtonsCanvasGroup.interactable, 4f));
        }

        /// <summary>
        /// The full-version panel the manager scene holds once the purchase screens are in (a plain one here).
        /// </summary>
        protected static CanvasTools FullVersionPanel()
        {
            var panel = Host.Build.Canvas("GetFullVersionCanvas").gameObject.AddComponent<CanvasTools>();
            panel.gameObject.SetActive(false);
            UIManager.Instance.SetGetFullVersionCanvas(panel);
            return panel;
        }

        /// <summary>
        /// The screen point of a world point, for touches.
        /// </summary>
        protected static UnityEngine.Vector2 ScreenOf(float x, float y) => UnityEngine.Camera.main.WorldToScreenPoint(new UnityEngine.Vector3(x, y, 0f));

        /// <summary>
        /// The source SoundManager plays an address on, while it plays.
        /// </summary>
        protected static UnityEngine.AudioSource Sound(string address)
        {
            foreach (UnityEngine.AudioSource source in SoundManager.Instance.GetComponentsInChildren<UnityEngine.AudioSource>())
                if (source.gameObject.name == address) return source;
            return null;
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
