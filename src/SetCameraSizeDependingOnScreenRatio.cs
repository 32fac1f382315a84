/*
 * Sets the camera's orthographic size once at play start from the screen aspect ratio. It either
 * picks one of two sizes or uses a value that ScreenInfo interpolates between them.
 */
using UnityEngine;
using ELLEDEX.Functions;

/// <summary>
/// Set camera zoom depending on screen ratio
/// </summary>
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class SetCameraSizeDependingOnScreenRatio : MonoBehaviour
{
    public bool usingSmallRatio;
    public bool useIphoneXRatio;
    public bool lerpBetweenRatios;

    public float ortographicSizeBigRatio = 12;
    public float ortographicSizeSmallRatio = 12;
    public float iphoneXRatio = 12;
    float ortographicSize;

    private Camera cam;
    void Start()
    {
        // ExecuteInEditMode makes Start run in the editor too; this return keeps the camera from
        // changing outside play mode.
        if (!Application.isPlaying)
            return;

        SetCameraSize();
    }

    void SetCameraSize()
    {
        if (cam == null)
            cam = GetComponent<Camera>();

        // Any ratio below 1.55 counts as small, e.g. 1.33 is small and 1.78 is big; the flag is
        // set even when lerping.
        usingSmallRatio = ScreenInfo.GetAspectRatio() < 1.55f;

        if (lerpBetweenRatios)
        {
            ortographicSize = (ScreenInfo.GetLerpedValueDependingOnRatio(ortographicSizeSmallRatio, ortographicSizeBigRatio));
        }
        else
        {
            ortographicSize = (usingSmallRatio ? ortographicSizeSmallRatio : ortographicSizeBigRatio);
        }


        cam.orthographicSize = ortographicSize;
    }
}
