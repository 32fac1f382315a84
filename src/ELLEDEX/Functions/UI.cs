/*
 * Tests whether a RectTransform's world corners fall inside the screen's pixel rectangle, and
 * builds axis-aligned Bounds from rect sizes. Corners are compared directly against pixel
 * coordinates, which matches canvases whose world space is measured in pixels.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

namespace ELLEDEX.Functions
{
public static class UI {
    public static bool IsFullyInsideScreen(this RectTransform rt)
    {
        Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
        var v = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, in that order.
        rt.GetWorldCorners(v);

        for (int i = 0; i < 4; ++i)
        {
            if (!screenRect.Contains(v[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static bool IsInsideScreen(this RectTransform rt, float overMarginXExtraVerificationCornersSeparation = 0){
        Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
        var v = new Vector3[4];
        rt.GetWorldCorners(v);

        var extraV = (Vector3[])v.Clone();
        // Left corners move left and right corners move right by the margin, widening the rect;
        // the result is true if any original or widened corner lies on screen, e.g. a rect
        // spanning x -50 to -10 with margin 20 counts once its right corners reach 10.
        v[0].x -= overMarginXExtraVerificationCornersSeparation;
        v[1].x -= overMarginXExtraVerificationCornersSeparation;
        v[2].x += overMarginXExtraVerificationCornersSeparation;
        v[3].x += overMarginXExtraVerificationCornersSeparation;

        Debug.DrawLine(v[0],v[1],Color.red);
        Debug.DrawLine(v[2], v[3], Color.blue);
        Debug.DrawLine(v[0], v[3], Color.green);
        bool overlap = false;
        for (int i = 0; i < 4; ++i)
        {
            if (screenRect.Contains(v[i]))
            {
                overlap = true;
            }

            if (screenRect.Contains(extraV[i]))
            {
                overlap = true;
            }
        }

        return overlap;
    }

    public static Bounds CalculateBounds(this RectTransform rt, float uiScaleFactor, bool includeChildren)
    {
        // Centered on rt.position, the pivot's world position, with the rect size scaled by
        // uiScaleFactor; only direct children are added, and each must be a RectTransform for the
        // foreach cast to succeed.
        var bounds = new Bounds(rt.position, new Vector3(rt.rect.width, rt.rect.height, 0) * uiScaleFactor);

        if (includeChildren && rt.childCount > 0)
        {
            foreach (RectTransform child in rt)
            {   //Iterate all children
                Bounds childBounds = new Bounds(child.position, new Vector3(child.rect.width, child.rect.height, 0) * uiScaleFactor);
                bounds.Encapsulate(childBounds); //Expand Bounds as necessary
            }
        }

        return bounds;
    }
}
}
