/*
 * In Start, either destroys the GameObject or sets its active state, depending on whether the
 * platform is Android or one of the Apple players (macOS, iOS, tvOS) and on the per-platform
 * flags.
 */
using UnityEngine;

/// <summary>
/// Chek si estamos en ios o android y si tenemos que eliminar el gameobject o no
/// </summary>
public class SetActiveDependingOnDevice : MonoBehaviour
{
    public bool destroyGameobject;
    public bool activeOnIosDevice = true;
    public bool activeOnAndroidDevice = true;

    // Start is called before the first frame update
    void Start()
    {
        // In destroy mode, an allowed platform or any other platform activates the object, and
        // this component stays on it.
        if (destroyGameobject)
        {
            if (Application.platform == RuntimePlatform.Android
                && !activeOnAndroidDevice)
            {
                Destroy(gameObject);
            }
            else if (!activeOnIosDevice
            && (Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.tvOS))
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            // In toggle mode, platforms other than Android and the Apple players keep their
            // current active state; the component removes itself either way.
            if (Application.platform == RuntimePlatform.Android)
            {
                gameObject.SetActive(activeOnAndroidDevice);
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer
                || Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.tvOS)
            {
                gameObject.SetActive(activeOnIosDevice);
            }

            Destroy(this);
        }
    }
}
