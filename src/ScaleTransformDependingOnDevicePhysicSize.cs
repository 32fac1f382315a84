using MM.Constants;
using ELLEDEX.Functions;
using UnityEngine;

// This component is used to set the transform scale depending on the device physical size.
[ExecuteInEditMode]
public class ScaleTransformDependingOnDevicePhysicSize : MonoBehaviour
{
    [Header("Values")]
    // In smartphone.
    public float smartphoneScale = 1f;

    // In tablet.
    public float tabletScale = 1f;

    private void OnEnable()
    {
        // Only if we are playing.
        if (Application.isPlaying)
        {
            // In play mode the scale is applied on enable; Update applies it once more and then
            // disables the component.
            if(Device.IsTablet())
                transform.localScale = Vectors.One * tabletScale;
            else
                transform.localScale = Vectors.One * smartphoneScale;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only if we are playing.
        if (!Application.isPlaying)
            return;

        // Check whether the device is a tablet.
        if(Device.IsTablet())
            transform.localScale = Vectors.One * tabletScale;
        else
            transform.localScale = Vectors.One * smartphoneScale;
        // The scale is applied once per enable and not updated after that.
        enabled = false;
    }
}
