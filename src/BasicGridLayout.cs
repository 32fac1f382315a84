/*
 * Lays out this object's RectTransform children with a fixed cell size and spacing, either one per
 * step along a column or row or in side-by-side pairs, and can then shift them all so the run is
 * centred. The two-argument PlaceChildElements does the work: it stores the passed flags, places
 * the children in one pass with the offset field as the running main-axis position, then
 * optionally runs a centring pass. The other overloads reuse the stored flags, and
 * ResizeAndPlaceChildElements sets this object's size first.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BasicGridLayout : MonoBehaviour
{
    public float startPadding = 15;
    public bool vertical;
    public bool centerLayout;
    public bool twoElementsInRow;

    public Vector2 cellSize;
    public Vector2 spacing;

    /// <summary>
    /// Main-axis position of the last placed row, carried between loop iterations of one layout
    /// pass.
    /// </summary>
    float offset;

    public void PlaceChildElements()
    {
        PlaceChildElements(twoElementsInRow, centerLayout);
    }

    public void ResizeAndPlaceChildElements(Vector3 size)
    {
        RectTransform rt = GetComponent<RectTransform>();

        rt.sizeDelta = size;

        PlaceChildElements();
    }

    public void PlaceChildElements(bool twoElementsInRow, bool centerLayout = false)
    {
        NotImplementedLogs.Log("this is new check if we need this!");
        RectTransform rt = GetComponent<RectTransform>();

        if (vertical)
            rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
        else
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0);

        this.twoElementsInRow = twoElementsInRow;
        this.centerLayout = centerLayout;

        // Vertical layouts grow downward, so they start one cell plus the padding below zero;
        // horizontal ones start at the padding.
        offset = vertical ? - cellSize.y - startPadding : startPadding;

        int childCount = transform.childCount;

        if (!vertical)
            rt.pivot = new Vector2(0, 0.5f);

        // Reused for every child; in single mode only the main-axis component is written, so the
        // cross component stays 0.
        Vector2 newPos = new Vector2();

        for (int i = 0; i < childCount; i++)
        {
            rt = transform.GetChild(i).GetComponent<RectTransform>();

            if (rt)
            {
                if (twoElementsInRow)
                {
                    if (vertical)
                    {
                        // Both members of a pair share a row; later pairs step down by one cell
                        // height plus the spacing.
                        newPos.y = (i == 0 || i == 1) ? offset + cellSize.y / 2f : offset - cellSize.y - spacing.y;

                        bool even = (i % 2) == 0;

                        // Even indices sit on the positive side and odd ones on the negative, each
                        // half a cell plus half the spacing from the centre line.
                        newPos.x = even ? (cellSize.x / 2f) + (spacing.x / 2f) : -(cellSize.x / 2f) - (spacing.x / 2f);
                    }
                    else
                    {
                        newPos.x = (i == 0 || i == 1) ? offset + cellSize.x / 2f : offset + cellSize.x + spacing.x;

                        bool even = (i % 2) == 0;

                        newPos.y = even ? (cellSize.y / 2f) + (spacing.y / 2f) : -(cellSize.y / 2f) - (spacing.y / 2f);
                    }
                }
                else
                {
                    rt.sizeDelta = cellSize;

                    if (vertical)
                    {
                        // With cellSize.y 100, startPadding 15 and spacing.y 10, the first three
                        // children get y values of -65, -175 and -285.
                        if (i == 0)
                            newPos.y = offset + cellSize.y / 2f;
                        else
                            newPos.y = offset - cellSize.y - spacing.y;
                    }
                    else
                    {
                        if (i == 0)
                            newPos.x = offset + cellSize.x / 2f;
                        else
                            newPos.x = offset + cellSize.x + spacing.x;
                    }
                }

                rt.sizeDelta = cellSize;

                rt.anchoredPosition = newPos;

                // Every child is anchored at the container's left-middle, so x is measured from
                // its left edge and y from its vertical centre.
                rt.anchorMin = new Vector2(0, 0.5f);
                rt.anchorMax = new Vector2(0, 0.5f);

                // The offset advances only after a single child or after the second of a pair,
                // which keeps pair members aligned.
                if ((twoElementsInRow && (i % 2) != 0) || !twoElementsInRow)
                    offset = vertical ? newPos.y : newPos.x;
            }
            else
                Debug.Log("rt not found");
        }

        // Distance along the main axis from the first child to the last; it needs at least one
        // child and is negative for vertical layouts.
        float widthBounds = vertical ? transform.GetChild(childCount - 1).GetComponent<RectTransform>().localPosition.y 
                                     - transform.GetChild(0).GetComponent<RectTransform>().localPosition.y 
                                     : transform.GetChild(childCount - 1).GetComponent<RectTransform>().localPosition.x 
                                     - transform.GetChild(0).GetComponent<RectTransform>().localPosition.x;

        if (centerLayout)
        {
            for (int i = 0; i < childCount; i++)
            {
                rt = transform.GetChild(i).GetComponent<RectTransform>();

                newPos = rt.localPosition;

                if (vertical)
                {
                    newPos.y -= -(cellSize.y / 2f) + (widthBounds / 2f);
                }
                else
                {
                    // Children at x 65, 175 and 285 (cellSize.x 100, padding 15) give a spread of
                    // 220, so each moves by -(50 + 110 + 15) = -175, to -110, 0 and 110.
                    newPos.x -= cellSize.x / 2f + (widthBounds / 2f);
                    newPos.x -= startPadding;
                }

                rt.localPosition = newPos;
            }
        }

        offset = 0;
    }
}
