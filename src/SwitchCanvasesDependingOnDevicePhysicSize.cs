using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.UI;

// This component is used to switch canvases depending on the physical screen size of the device.
public class SwitchCanvasesDependingOnDevicePhysicSize : MonoBehaviour
{
    [Header("References")]
    public RectTransform smartphoneCanvas;
    [Range(0, 1)]
    public float smartphoneScalerWidthHeight;
    public RectTransform tabletCanvas;
    [Range(0, 1)]
    public float tabletScalerWidthHeight;

    // Start is called before the first frame update
    void Start()
    {
        // The root object must have a CanvasScaler, since it is used without a null check.
        CanvasScaler scaler = transform.root.GetComponent<CanvasScaler>();
        scaler.matchWidthOrHeight = Device.IsTablet() ? tabletScalerWidthHeight : smartphoneScalerWidthHeight;
        // Control the activation of the correct canvas.
        if (smartphoneCanvas != null && tabletCanvas != null)
        {
            smartphoneCanvas.gameObject.SetActive(!Device.IsTablet());
            tabletCanvas.gameObject.SetActive(Device.IsTablet());
        }
    }
}
