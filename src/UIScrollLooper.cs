using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The horizontal looping list of the app menus: the same list as the Roadworks one, with the call
/// forms the other apps use and a smooth scroll to an item.
/// </summary>
public class UIScrollLooper : CR.UIScrollLooperCR
{
    public void InitScroller(UnityAction onFinished)
    {
        InitScroller(true, onFinished);
    }

    public void ResetStartPositionValues()
    {
        ResetStartPositionValues(false);
    }

    /// <summary>
    /// Moves the content over time, easing out, until item index (in creation order) sits at the
    /// centre of the view. What the callers mean by the last two values is not known; they are
    /// accepted and not used.
    /// </summary>
    public void SmoothScrollToElement(int index, float time, bool option = true, float value = 0f)
    {
        if (scrollRect == null || index < 0 || index >= scrollRect.content.childCount)
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(SmoothScrollCR(scrollRect.content.GetChild(index) as RectTransform, time));
    }

    IEnumerator SmoothScrollCR(RectTransform item, float time)
    {
        RectTransform content = scrollRect.content;
        RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
        float start = content.anchoredPosition.x;
        float target = start - view.InverseTransformPoint(item.position).x + view.rect.center.x;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            float k = 1f - (1f - t / time) * (1f - t / time);
            SetContentX(Mathf.Lerp(start, target, k));
            yield return null;
        }
        SetContentX(target);
    }

    void SetContentX(float x)
    {
        scrollRect.content.anchoredPosition = new Vector2(x, scrollRect.content.anchoredPosition.y);
        scrollRect.onValueChanged.Invoke(scrollRect.normalizedPosition);
    }
}
