using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The engine's part: registers what each scene the game loads by name holds, then opens the
    /// manager scene, as the player opens the first scene of the build.
    /// </summary>
    public static class GameHost
    {
        public const string ManagerScene = "JALRITO_Scenes_Manager";

        public static void Start(string playerFolder)
        {
            Engine.Reset(playerFolder);
            RegisterScenes();
            Engine.StartScene(ManagerScene);
        }

        public static void RegisterScenes()
        {
            Engine.RegisterScene(ManagerScene, ManagerSceneBuilder.Build);
            HubSceneBuilder.Register();
            DrawingScenes.Register();
            ABCScenes.Register();
            PuzzlesScenes.Register();
            GarageScenes.Register();
            UnderwaterScenes.Register();
            UnderwaterPaintshopScenes.Register();
            UnderwaterMinigameScenes.Register();
            RoadScenes.Register();

            // The welcome questions canvas DataManager opens; its own script is not part of this project.
            Assets.Register("Prefabs/Menus/StartQuestionsCanvas", Engine.Prefab("StartQuestionsCanvas", go => go.AddComponent<UnityEngine.Canvas>()));
        }
    }
}
