/*
 * Sets this RectTransform's height from the active children of the layout group, on enable and
 * whenever UpdateHeight is called.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class UISetHeightDependingOnActivePanels : MonoBehaviour
{
    public VerticalLayoutGroup verticalGroup;
 
    RectTransform rect;

    public float heightOffset= 10;

    void OnEnable()
    {
        rect = GetComponent<RectTransform>();

        UpdateHeight();
    }

    public void UpdateHeight()
    {
        if (rect == null)
            rect = GetComponent<RectTransform>();
     
        if (verticalGroup == null)
            return;

        float newHeight = 0;

        for (int i = 0; i < verticalGroup.transform.childCount; i++)
            if (verticalGroup.transform.GetChild(i).gameObject.activeInHierarchy)
            {
                // Spacing is added once per active child, so three active children 40 high with
                // spacing 5 and heightOffset 10 give 3 × 45 + 10 = 145.
                newHeight += verticalGroup.spacing;
                newHeight += verticalGroup.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
            }

        newHeight += heightOffset;

        rect.sizeDelta = new Vector2(rect.sizeDelta.x, newHeight);
    }
}
