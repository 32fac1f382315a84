using UnityEngine;
using ELLEDEX;

/// <summary>
/// <para> This script scales the canvas in the Drawing App.</para>
/// <para> The scale multiplier is applied when the device aspect ratio is below 1.55 (e.g. iPad).</para>
/// </summary>
[ExecuteInEditMode]
public class ScaleCanvasIfIpadRatio : MonoBehaviour
{
  /// <summary>
  /// Applied below a 1.55 aspect ratio: 4:3 (1.33) gets it, 16:9 (1.78) keeps scale 1.
  /// </summary>
  public float scaleMultiplier = 1f;

  void Start()
  {
    if (Application.isPlaying)
    {
      Scale();
      // In play mode it scales once and then disables itself, so later resolution changes are not
      // reapplied.
      enabled = false;
    }
  }

  void Update()
  {
    // In the editor it rescales every frame for preview.
    if (!Application.isPlaying)
      Scale();
  }

  void Scale()
  {
    if (ELLEDEX.Functions.ScreenInfo.GetAspectRatio() >= 1.55f)
      transform.localScale = Constants.Vectors.One;
    else
      transform.localScale = Constants.Vectors.One * scaleMultiplier;
  }
}
