/*
 * If a main camera exists, on enable scales the object uniformly by scaleMultiplier at aspect
 * ratios of 2 or more, otherwise to one.
 */
using UnityEngine;
using ELLEDEX.Functions;
using MM.Constants;

public class SpriteCorrectorIphoneX : MonoBehaviour
{
    public float scaleMultiplier = 1f;

    private void OnEnable()
    {
        if (Camera.main != null)
        {
            transform.localScale = ScreenInfo.GetAspectRatio() >= 2f ? Vectors.One * scaleMultiplier : Vectors.One;
        }
    }
}
