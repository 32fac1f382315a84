/*
 * Holds the TELSANIX constants. It re-exposes the shared framework constant classes by subclassing
 * them, builds the screenshot folder path and names the scenes.
 */
using UnityEngine;
namespace TELSANIX
{
  public static class Constants
  {
    // The framework's shared values, under the names this namespace's files call them by.
    public class Apps : ELLEDEX.Constants.Apps { }
    public class Vectors : ELLEDEX.Constants.Vectors { }
    public class Colors : ELLEDEX.Constants.Colors { }
    public class LocalUrls : ELLEDEX.Constants.LocalUrls { }

    public static class Data
    {

      public static string ScreenshotFolderName { get { return "Screenshot"; } }
      /// <summary>
      /// In the editor, screenshots go under the project's Assets/Data folder, and in a build under
      /// persistentDataPath. Both paths end with a slash, so a file name can be added directly, as
      /// in persistentDataPath + "/Screenshot/" + file.
      /// </summary>
      public static string ScreenshotDataPath
      {
        get
        {
          if (Application.isEditor)
          {
            return Application.dataPath + "/Data/" + ScreenshotFolderName + "/";
          }
          else
          {
            return Application.persistentDataPath + "/" + ScreenshotFolderName + "/";
          }
        }
      }
    }

    public static class SceneNames
    {
      public const string TitleMenu = "JALRITO_Game_Selection";
      public const string SelectionMenu = "JALRITO_CC_Drawing_Selection_Menu";
      public const string Game = "CC_Drawing_Game";
    }
  }

}
