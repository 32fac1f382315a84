/*
 * Singleton that holds the drawing app's session state and drives its startup. OnAwake keeps the
 * screen awake, sets the current app and clears the selected category and drawing. It then invokes
 * LoadDrawingsData after 0.1 seconds, which loads the DrawingsData scriptable object through
 * addressables. The load callback marks the game initialized, stores the data on success, fires
 * OnGameInitializedCallback once and then shows the first screen, either through the splash
 * sequence or a plain fade. OnDestroy releases the current category's SVG addresses and clears
 * cached svgAsset references on the static data.
 */
using UnityEngine;
using ELLEDEX;

namespace TELSANIX
{
  public class GameManagerAppDrawing : Singleton<GameManagerAppDrawing>
  {
    #region Inspector
    public bool gameInitialized;

    /// <summary>
    /// This event is fired when all data is complete with success
    /// </summary>
    public static System.Action OnGameInitializedCallback;

    /// <summary>
    /// Current active category. Reset this property in the load new game scene.
    /// </summary>
    public CategoryDrawingData CurrentCategory;

    /// <summary>
    /// Current selected drawing. Reset this property in the painting scene.
    /// </summary>
    public DrawingElementData SelectedDrawing;

    public static DrawingsDataScriptableObject DrawingData;
    #endregion

    #region Properties
    public static bool GameInitalized
    {
      // Reads false until an instance exists and the load callback has run.
      get { return Instance != null && Instance.gameInitialized; }
    }
    #endregion

    #region Methods
    protected override void Awake()
    {
      Init(null);
      base.Awake();
    }

    protected override void OnAwake()
    {
      Screen.sleepTimeout = SleepTimeout.NeverSleep;

      Constants.Apps.SetCurrentApp(Constants.Apps.CurrentAppName.Drawings);

      CurrentCategory = null;
      SelectedDrawing = null;

      // Invoked by method name, so renaming LoadDrawingsData silently stops loading.
      Invoke("LoadDrawingsData", 0.1f);
    }

    private void OnDestroy()
    {
      if (CurrentCategory != null)
      {
        for (int i = 0; i < CurrentCategory.drawings.Length; i++)
        {
          // Releases each of the current category's drawings by its svgAssetAddress.
          AddressablesManager.ReleaseAsset(CurrentCategory.drawings[i].svgAssetAddress);
        }
      }

      if (DrawingData != null)
      {
        for (int i = 0; i < DrawingData.categories.Length; i++)
        {
          for (int j = 0; j < DrawingData.categories[i].drawings.Length; j++)
          {
            // DrawingData is static and outlives this instance, so cached SVG references are
            // cleared here.
            DrawingData.categories[i].drawings[j].svgAsset = null;
          }
        }
      }
    }
    #endregion

    #region GameManager Paitings

    private void LoadDrawingsData()
    {
      ScriptableObjectAddressable<DrawingsDataScriptableObject>.LoadInstance("DrawingsData", SetGameInitAfterAsyncOp);
    }

    private void SetGameInitAfterAsyncOp(DrawingsDataScriptableObject ddso, bool succeed)
    {
      // Set before checking success, so GameInitalized becomes true even when the load fails and
      // DrawingData is left unchanged (null on first run).
      gameInitialized = true;

      if (succeed)
      {
        DrawingData = ddso;
      }
      else
      {
        Debug.LogError("Could not retrieve DrawingsData addressable!");
      }

      // Invoke callback if !=null
      if (OnGameInitializedCallback != null)
      {
        OnGameInitializedCallback();
        // Cleared after firing so each subscriber runs once per load; handlers added afterwards
        // are not called.
        OnGameInitializedCallback = null;
      }

      OnGameLoaded();
    }

    private void OnGameLoaded()
    {
      // Show first screen after all is loaded
      if (ScenesManager.LoadedFromManagerScene)
        FirstSceneLoad();
      else
      {
        // Path taken when the scene was not entered from the manager scene: it fades over 1 second
        // and records main_menu_screen as the current screen.
        ScenesManager.Instance.FadeOut(1f);
        GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
      }
    }

    public void FirstSceneLoad()
    {
      // The listener is registered before FirstSceneLoad starts so the splash-finished
      // notification can't be missed.
      ScenesManager.Instance.AddOnSplashScreenFinishedListener(OnSplashScreenFinished);
      ScenesManager.Instance.FirstSceneLoad();
    }

    private void OnSplashScreenFinished()
    {
      GAManager.SetCurrentScreen(ScreenType.main_menu_screen);

      ScenesManager.Instance.LoadSceneAdditive("JALRITO_Game_Selection");
    }
    #endregion

    #region Methods
    /// <summary>
    /// This method create the sprite saved texture2d and saves it var. 
    /// </summary>
    public void CreateDrawingSavedSprite()
    {
      // Does nothing if no drawing is selected or it has no saved texture.
      if (Instance.SelectedDrawing != null)
      {
        // Save as sprite
        Texture2D tex = Instance.SelectedDrawing.savedDrawingTexture2D;

        if (tex != null)
        {
          // The rect covers the whole texture, for example Rect(0, 0, 512, 512) for a 512x512
          // texture, with pivot Constants.Vectors.Half2D and 100 pixels per unit.
          Instance.SelectedDrawing.savedDrawingSprite = Sprite.Create(Instance.SelectedDrawing.savedDrawingTexture2D,
                                          new Rect(0, 0, tex.width, tex.height), Constants.Vectors.Half2D, 100f);
        }
      }
    }
    #endregion
  }
}
