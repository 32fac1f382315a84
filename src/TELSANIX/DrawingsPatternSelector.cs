using UnityEngine;
using UnityEngine.UI;

namespace TELSANIX
{
  /// <summary>
  /// This script handles pattern/eraser selection.
  /// </summary>
  public class DrawingsPatternSelector : MonoBehaviour
  {
    #region Inspector

    [Header("Main Params")]
    public LineRenderer lineRenderer;
    public SpriteRenderer spriteRendToInstantiate;
    public float patternLineWidth = 1f;
    public float eraserWidth;
    /// <summary>
    /// Only Tampon, Pattern and Eraser are accepted; Select rejects any other type.
    /// </summary>
    public DrawingBrushSelector.BrushType type = DrawingBrushSelector.BrushType.Tampon;

    [Header("Optional / Auto Params")]
    public Button button;
    public Sprite spriteForUI;
    public RectTransform selectedFeedbackRectTrans;
    #endregion

    #region Privates
    /// <summary>
    /// Guards Init so the click listener is added once, whether Start or Select runs first.
    /// </summary>
    private bool m_init;
    #endregion

    #region Methods
    /// <summary>
    /// On Start, get required components if they are null.
    /// </summary>
    void Start()
    {
      // Select may be called before Start, so both paths run Init.
      if (!m_init)
        Init();
    }

    private void Init()
    {
      if (button == null)
        button = GetComponent<Button>();

      // Falls back to the sprite of this object's own Image for the selected-brush icon.
      if (spriteForUI == null && GetComponent<Image>() != null)
        spriteForUI = GetComponent<Image>().sprite;

      // The first child is taken as the selection highlight.
      if (selectedFeedbackRectTrans == null && transform.childCount >= 1)
        selectedFeedbackRectTrans = transform.GetChild(0).GetComponent<RectTransform>();

      // Add Once
      if (button)
        button.onClick.AddListener(Select);

      // Every selector starts unhighlighted; Select turns the highlight on afterwards even when
      // Init ran inside it.
      Unselect();
      m_init = true;
    }

    /// <summary>
    /// This methos is set when user clicks on a pattern/eraser UI Button.
    /// </summary>
    public void Select()
    {
      if (!m_init)
        Init();

      if (type != DrawingBrushSelector.BrushType.Tampon && type != DrawingBrushSelector.BrushType.Pattern && type != DrawingBrushSelector.BrushType.Eraser)
      {
        Debug.LogError("Not a valid type!");
        return;
      }

      // Don't allow the same brush and patterns to work together because 
      // it's created on Update and Instantiate methods.
      DrawingBrushSelector activeBrush = Singleton<DrawingController>.Instance.selectedBrush;
      if (activeBrush != null)
      {
        if (activeBrush.brushType == DrawingBrushSelector.BrushType.Tampon || activeBrush.brushType == DrawingBrushSelector.BrushType.Pattern
                    || activeBrush.brushType == DrawingBrushSelector.BrushType.Eraser)
        {
          // Set Pattern trail renderer/spriteRend0 to instantiate
          if (activeBrush.brushType == DrawingBrushSelector.BrushType.Pattern || activeBrush.brushType == DrawingBrushSelector.BrushType.Tampon)
          {
            // Patterns and stamps hand their line renderer and stamp sprite to the active brush.
            activeBrush.SetBrushValues(lineRenderer, spriteRendToInstantiate);

            if (activeBrush.brushType == DrawingBrushSelector.BrushType.Pattern)
            {
              // Width is carried by widthMultiplier with start and end widths fixed at 1, so a
              // patternLineWidth of 0.5 draws a 0.5-wide line.
              activeBrush.lineWidth = patternLineWidth;
              activeBrush.lineRenderer.widthMultiplier = patternLineWidth;
              activeBrush.lineRenderer.startWidth = 1f;
              activeBrush.lineRenderer.endWidth = 1f;
            }
          }
          else
          {
            // An eraser brush takes eraserWidth, but only when it has a line renderer.
            if (activeBrush.lineRenderer != null)
              activeBrush.lineWidth = eraserWidth;
          }
          Singleton<DrawingController>.Instance.selectedBrush = activeBrush;
        }
      }

      // Set selected brush trail renderer/spriteRend0 to instantiate
      for (int i = 0; i < Singleton<DrawingController>.Instance.brushes.Length; i++)
      {
        // If this patter: go over all patterns to select/unselect
        if (type == DrawingBrushSelector.BrushType.Tampon)
        {
          // Every brush of the same type shows this selector's sprite as its icon.
          if (Singleton<DrawingController>.Instance.brushes[i].brushType == DrawingBrushSelector.BrushType.Tampon)
            Singleton<DrawingController>.Instance.brushes[i].imageToSetForSelectedBrushFeedback.sprite = spriteForUI;
        }
        // If is pattern it will update icon in main menu and unselect all
        else if (type == DrawingBrushSelector.BrushType.Pattern)
        {
          if (Singleton<DrawingController>.Instance.brushes[i].brushType == DrawingBrushSelector.BrushType.Pattern)
            Singleton<DrawingController>.Instance.brushes[i].imageToSetForSelectedBrushFeedback.sprite = spriteForUI;
        }
      }

      // Only one selector per type stays highlighted: the previous one is unselected before this
      // one replaces it.
      if (type == DrawingBrushSelector.BrushType.Pattern)
      {
        if (Singleton<DrawingController>.Instance.selectedPattern != null)
          Singleton<DrawingController>.Instance.selectedPattern.Unselect();

        Singleton<DrawingController>.Instance.selectedPattern = this;
      }
      else if (type == DrawingBrushSelector.BrushType.Tampon)
      {
        if (Singleton<DrawingController>.Instance.selectedTampon != null)
          Singleton<DrawingController>.Instance.selectedTampon.Unselect();

        Singleton<DrawingController>.Instance.selectedTampon = this;
      }
      // if eraser
      else if (type == DrawingBrushSelector.BrushType.Eraser)
      {
        if (Singleton<DrawingController>.Instance.selectedEraser != null)
          Singleton<DrawingController>.Instance.selectedEraser.Unselect();

        Singleton<DrawingController>.Instance.selectedEraser = this;
      }

      // Highlight comes last, so reselecting the current selector ends highlighted after its own
      // Unselect above.
      if (selectedFeedbackRectTrans)
        selectedFeedbackRectTrans.gameObject.SetActive(true);
    }

    /// <summary>
    /// This method is set when other pattern is selected and you want to unselect all of them
    /// so that they aren't colliding all together.
    /// </summary>
    public void Unselect()
    {
      if (selectedFeedbackRectTrans)
        selectedFeedbackRectTrans.gameObject.SetActive(false);
    }
    #endregion
  }
}
