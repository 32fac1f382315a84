using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a fresh engine, fresh game statics and an empty player data folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string PlayerFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            StaticState.Reset();
            Engine.Reset(PlayerFolder);
            GameHost.RegisterScenes();
        }

        /// <summary>
        /// Opens the manager scene as the player does and runs until the hub scene is loaded.
        /// </summary>
        protected void StartGame()
        {
            Engine.StartScene(GameHost.ManagerScene);
            Xunit.Assert.True(Engine.RunUntil(() => ELLEDEX.ScenesManager.Instance.CurrentSceneName == "JALRITO_Game_Selection" && !ELLEDEX.ScenesManager.Instance.IsLoadingScene && !ELLEDEX.ScenesManager.Instance.IsFading, 10f));
            // The hub fades in once more when its carousel is built.
            Engine.Step(3);
            Xunit.Assert.True(Engine.RunUntil(() => !ELLEDEX.ScenesManager.Instance.IsFading, 5f));
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        protected static bool Logged(string text) => Engine.Log.Any(line => line.Contains(text));

        public void Dispose()
        {
            try { Directory.Delete(PlayerFolder, true); } catch (IOException) { }
        }
    }
}
