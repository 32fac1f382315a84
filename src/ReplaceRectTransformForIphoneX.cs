/*
 * When enabled on a screen with an aspect ratio of at least 2 and with a main camera present, it
 * moves this RectTransform and may resize it, then one frame later applies each listed component's
 * own override.
 */
using ELLEDEX.Functions;
using System.Collections;
using UnityEngine;

public class ReplaceRectTransformForIphoneX : MonoBehaviour
{
    public Vector3 anchoredPos;
    public Vector2 sizeDelta;
    public bool setWhenEnablingObject = true;
    public ReplaceRectTransformForIphoneX[] updateAfterThis;
    void OnEnable()
    {
        if (setWhenEnablingObject && Camera.main != null && ScreenInfo.GetAspectRatio() >= 2f)
        {
            SetValuesForIphoneX();
        }
    }
    public void SetValuesForIphoneX()
    {
        Debug.Log("Setting iphone!");
        RectTransform myRect = GetComponent<RectTransform>();
        if(myRect)
        {
            myRect.anchoredPosition = anchoredPos;
            // Both components must be nonzero, otherwise the current size is kept.
            if(sizeDelta.x != 0 && sizeDelta.y != 0)
            {
                myRect.sizeDelta = sizeDelta;
            }
        }
        if(updateAfterThis != null)
        {
            StartCoroutine(SetValuesForOthers());
        }
    }
    IEnumerator SetValuesForOthers()
    {
        yield return null;
        for (int i = 0; i < updateAfterThis.Length; i++)
        {
            // Clearing its list first stops each listed component from chaining further.
            updateAfterThis[i].updateAfterThis = null;
            updateAfterThis[i].SetValuesForIphoneX();
        }
    }
}
