/*
 * Maps SceneName enum values to the scene name strings passed when loading scenes.
 */
namespace JALRITO.Constants
{
    public static class SceneNames
    {
        public enum SceneName
        {
            ManagersScene,
            TitleMenu,
            GameSelectionMenu
        }

        /// <summary>
        /// ManagersScene maps to the ScenesManager constant, and any value without its own case
        /// falls back to the TitleMenu scene name.
        /// </summary>
        public static string GetSceneFromEnum(SceneName sceneName)
        {
            switch (sceneName)
            {
                default:
                    return TitleMenu;
                case SceneName.ManagersScene:
                    return ScenesManager;
                case SceneName.TitleMenu:
                    return TitleMenu;
                case SceneName.GameSelectionMenu:
                    return GameSelectionMenu;
            }
        }

        //other scenes
        public const string ScenesManager = "JALRITO_Scenes_Manager";
        /// <summary>
        /// TitleMenu and GameSelectionMenu hold the same string, so both enum values load the same
        /// scene.
        /// </summary>
        public const string TitleMenu = "JALRITO_Game_Selection";
        public const string GameSelectionMenu = "JALRITO_Game_Selection";
    }
}
