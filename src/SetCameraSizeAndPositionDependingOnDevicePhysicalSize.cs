using ELLEDEX.Functions;
using UnityEngine;

// This component is used to set the camera size depending on the device physical size.
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class SetCameraSizeAndPositionDependingOnDevicePhysicalSize : MonoBehaviour
{

    public CR.PlaceObjectInScreenSpaceCR[] placers;
    public ScaleObjectInScreenSpace[] scalers;

    [Header("Values")]
    // In smartphone.
    public float smartphoneSize = 1f;
    public Vector3 smartphonePosition = Vector3.zero;

    // In tablet.
    public float tabletSize = 1f;
    public Vector3 tabletPosition = Vector3.zero;

    // Number of updates, so we can disable the component.
    int numberOfUpdates = 0;

    private void OnEnable()
    {

        // Only if we are playing.
        if (Application.isPlaying)
        {
            // In play mode the camera is set on enable, so placers that read Camera.main in the
            // same frame see the device size.
            GetComponent<Camera>().orthographicSize = Device.IsTablet() ? tabletSize : smartphoneSize;
            transform.position = Device.IsTablet() ? tabletPosition : smartphonePosition;
        }
    }

    /// <summary>
    /// The placers and scalers are enabled again and run at once, because they may have disabled
    /// themselves after their first pass.
    /// </summary>
    private void PlaceAndScaleDependingOnScreenSizeRoadworks()
    {
        // If there are placers to reposition.
        if (placers != null)
        {
            for (int i = 0; i < placers.Length; i++)
            {
                if (placers[i] != null)
                {
                    placers[i].enabled = true;
                    placers[i].UpdatePosition();
                }
            }
        }

        // If there are scalers to resize.
        if (scalers != null)
        {
            for (int i = 0; i < scalers.Length; i++)
            {
                if (scalers[i] != null)
                {
                    scalers[i].enabled = true;
                    scalers[i].UpdateScale();
                }
            }
        } 
    }

    // Update is called once per frame
    void Update()
    {
        // Only if we are playing.
        if (!Application.isPlaying)
            return;

        // Check whether the device is a tablet.
        GetComponent<Camera>().orthographicSize = Device.IsTablet() ? tabletSize : smartphoneSize;
        transform.position = Device.IsTablet() ? tabletPosition : smartphonePosition;

        // The screen info is refreshed before the placers and scalers run, so they read the
        // current aspect ratio.
        ScreenInfo.Calculate();
        PlaceAndScaleDependingOnScreenSizeRoadworks();
        numberOfUpdates += 1;

        // The camera is reapplied for six frames, which lets the screen size settle, and then the
        // component stops.
        if (numberOfUpdates > 5)
            enabled = false;
    }
}
