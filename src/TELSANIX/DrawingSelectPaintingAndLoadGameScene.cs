using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SVGImporter;
using JALRITO.Managers;
using ELLEDEX;
using UnityEngine.Events;

namespace TELSANIX
{
  /// <summary>
  /// <para> Script to load a new scene where you can paint.</para>
  /// <para> This is attached to buttons on the page.</para>
  /// </summary>
  public class DrawingSelectPaintingAndLoadGameScene : MonoBehaviour
  {
    #region Inspector

    /// <summary>
    /// The drawing this button represents. Initialize overwrites it, and both unlock checks read
    /// it.
    /// </summary>
    [Header("Drawing Element")]
    public DrawingElementData drawingElementData;

    [Header("UI")]
    public Button button;
    public SVGImage image;               // white drawing
    public SVGImage paperImage;          // background image
    public RectTransform maskForSavedDrawing;
    public RawImage savedDrawingRawImage;

    public float screenYSavedImage = 950f;
    public Color notAvailableBackgroundColor = Color.gray;

    public bool isDrawingOfTheWeek;
    #endregion

    #region Privates

    private SVGAsset drawingsSVGAsset;

    #endregion

    #region Methods
    /// <summary>
    /// Sets up the button for the given drawing and starts loading its asset.
    /// </summary>
    public void Initialize(DrawingElementData drawingElementData)
    {
      // Stored first because UpdateUIToSubscribed and AssignDrawingAsset read this field straight
      // after.
      this.drawingElementData = drawingElementData;

      if (button == null)
        button = GetComponent<Button>();

      if (image == null)
        image = GetComponent<SVGImage>();

      // Add Once
      button.onClick.AddListener(LoadMainGameOrOpenGetFullVersion);

      // Shows whatever asset the data already holds (possibly none) until SetDrawingTexture
      // replaces it with the addressable load result.
      image.vectorGraphics = drawingElementData.svgAsset;
      UpdateUIToSubscribed();
      StartCoroutine(AssignDrawingAsset());

      // Only one of the two is hidden: the mask when assigned, otherwise the raw image.
      if (maskForSavedDrawing)
        maskForSavedDrawing.gameObject.SetActive(false);
      else if (savedDrawingRawImage)
        savedDrawingRawImage.gameObject.SetActive(false);

      // Matched by the removal in OnDestroy, so the static event does not keep calling into a
      // destroyed button.
      IAPEvraLioWorld.OnSubscribed += UpdateUIToSubscribed;
    }

    private void OnDestroy()
    {
      IAPEvraLioWorld.OnSubscribed -= UpdateUIToSubscribed;
    }

    /// <summary>
    /// The id parameter lets this serve both as the OnSubscribed handler and as a direct call; it
    /// is not used.
    /// </summary>
    private void UpdateUIToSubscribed(string id = "")
    {
      // Same unlock rule as LoadMainGameOrOpenGetFullVersion; keep the two in step or the grey
      // tint and the click behaviour disagree.
      bool unlocked = drawingElementData.isFree || IAPEvraLioWorld.IsSubscribed;

      if (isDrawingOfTheWeek)
        unlocked = true;

      if (paperImage != null)
      {
        paperImage.color = unlocked ? Constants.Colors.White : notAvailableBackgroundColor;
      }
    }

    #region SetValues

    /// <summary>
    /// This method loads the SVG asset of the current drawing.
    /// </summary>
    /// <returns></returns>
    IEnumerator AssignDrawingAsset()
    {
      yield return drawingElementData.LoadSVGAssetFromAddressables(SetDrawingTexture);
    }

    /// <summary>
    /// Stores the loaded SVG asset and shows it on the image.
    /// </summary>
    private void SetDrawingTexture(SVGAsset svgAsset)
    {
      drawingsSVGAsset = svgAsset;
      // The load may finish after the image is gone, so it is checked before use.
      if (image != null)
      {
        image.vectorGraphics = drawingsSVGAsset;
      }
    }

    /// <summary>
    /// Logs that saved drawings are kept in local data.
    /// </summary>
    public IEnumerator AssignSavedDrawings()
    {
      ConsoleProDebug.LogToFilter("Drawings saved in local data!", "NotImplemented");
      yield break;
    }
    #endregion

    private void LoadMainGameOrOpenGetFullVersion()
    {
      // Stop load if loading saved drawings
      StopCoroutine(AssignSavedDrawings());

      bool unlocked = true;

      // Unlocked if free, subscribed or drawing of the week.
      unlocked = drawingElementData.isFree || IAPEvraLioWorld.IsSubscribed;

      if (isDrawingOfTheWeek)
        unlocked = true;

      if (unlocked)
      {
        // Save Current Drawing
        GameManagerAppDrawing.Instance.SelectedDrawing = drawingElementData;
        // SelectedDrawing is set before the scene load so the paint scene can read it.
        ScenesManager.Instance.FadeAndLoadSceneAddressable("CC_Drawing_Game");
      }
      else
        UIManager.GetFullVersionTools.Open(false, UIManager.CanvasTween.fromBottom);
    }
    #endregion
  }
}
