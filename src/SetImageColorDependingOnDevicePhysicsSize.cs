/*
 * At start, it tints the required Image with bigDeviceColor when Device.IsTablet() is true and
 * with smallDeviceColor otherwise; both colors default to white.
 */
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SetImageColorDependingOnDevicePhysicsSize : MonoBehaviour
{
    public Color smallDeviceColor = Color.white;
    public Color bigDeviceColor = Color.white;

    private void Start()
    {
        Image img = GetComponent<Image>();
        if (img)
        {
            img.color = Device.IsTablet() ? bigDeviceColor : smallDeviceColor;
        }
    }
}
