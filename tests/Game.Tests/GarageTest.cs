/*
 * Base for the Roadworks menu tests. OpenGarage starts the game, marks Roadworks as the current
 * app, loads the garage and waits until it has settled. Tap and Screen turn a world position into
 * a screen tap through Camera.main, and Data gives the DataRoadworks instance that the tests read
 * and write.
 */
using CR.Managers;
using ELLEDEX;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Roadworks menus: opens the garage as the hub's loader does, and taps the world where an object
    /// stands.
    /// </summary>
    public abstract class GarageTest : GameTest
    {
        protected void OpenGarage()
        {
            StartGame();
            Constants.Apps.SetCurrentApp("Roadworks");
            ScenesManager.Instance.FadeAndLoadScene(GarageScenes.Garage, true, false, true, true);
            Xunit.Assert.True(Engine.RunUntil(() => Settled(GarageScenes.Garage), 10f));
            Engine.Step(10);
        }

        protected static bool Settled(string scene) =>
            SceneManager.GetActiveScene().name == scene && !ScenesManager.Instance.IsLoadingScene && !ScenesManager.Instance.IsFading;

        protected static void Tap(Vector3 world, int holdFrames = 3) => Pointer.Tap(Screen(world), holdFrames);

        protected static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        protected static DataRoadworks Data => DataRoadworks.Instance;
    }
}
