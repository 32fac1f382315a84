/*
 * On enable, if there is a main camera, scales this transform by scaleMultiplier when the aspect
 * ratio is at least 2, and otherwise by 1.
 */
using MM.Constants;
using ELLEDEX.Functions;
using UnityEngine;

[ExecuteInEditMode]
public class UICanvasScaleIphoneXCorrector : MonoBehaviour
{
    public float scaleMultiplier = 1;

    private void OnEnable()
    {
        if (Camera.main != null)
            transform.localScale = ScreenInfo.GetAspectRatio() >= 2
                ? Vectors.One * scaleMultiplier
                : Vectors.One;
    }
}
