/*
 * Sets this object's RectTransform anchored position and size from one of three serialized pairs,
 * chosen by the aspect ratio from ScreenInfo. UpdateSize runs at Start and whenever update is set.
 * Ratios of 2 or more use the iPhone X pair. Other ratios use the big or small pair, or values
 * computed between them when lerpBetweenValues is on.
 */
using ELLEDEX.Functions;
using UnityEngine;

[ExecuteInEditMode]
public class SetRectTransformSizeDependingOnScreenRatio : MonoBehaviour
{
    [Header("Big Ratio")]
    [SerializeField] Vector2 m_bigRatioPosition;
    [SerializeField] Vector2 m_bigRatioSize;
    [Header("Small Ratio")]
    [SerializeField] Vector2 m_smallRatioPosition;
    [SerializeField] Vector2 m_smallRatioSize;
    [Header("iPhone X Ratio")]
    [SerializeField] Vector2 m_iphoneXRatioPosition;
    [SerializeField] Vector2 m_iphoneXRatioSize;

    public bool update;

    public bool lerpBetweenValues;

    Vector2 lerpValue = new Vector2();

    private void Start()
    {
        UpdateSize();
    }

    // Update is called once per frame
    void Update()
    {
        if (update)
        {
            UpdateSize();

            // The flag is cleared only in play mode, so in edit mode the layout is recomputed
            // every frame.
            if (Application.isPlaying)
                update = false;
        }
    }

    public void UpdateSize()
    {
        RectTransform rect = GetComponent<RectTransform>();

        // iPhone X
        if(ScreenInfo.GetAspectRatio() >= 2)
        {
            rect.anchoredPosition = m_iphoneXRatioPosition;
            rect.sizeDelta = m_iphoneXRatioSize;
            // Returning here means any ratio of 2 or more skips both the lerp and the big/small
            // choice.
            return;
        }

        // Big ratio flag.
        bool bigRatio = ScreenInfo.GetAspectRatio() > 1.55f;

        // If we use lerp to set the position.
        if (lerpBetweenValues)
        {
            // Current aspect ratio.
            float ratio = ScreenInfo.GetAspectRatio();

            // Calculating the desired value
            float xAnchor = ELLEDEX.Functions.Math.TransformValueInNewRange(ratio, 1.33333f, 1.777777f, m_smallRatioPosition.x, m_bigRatioPosition.x);
            float yAnchor = ELLEDEX.Functions.Math.TransformValueInNewRange(ratio, 1.33333f, 1.777777f, m_smallRatioPosition.y, m_bigRatioPosition.y);

            // Set the xy anchored position values.
            lerpValue.x = xAnchor;
            lerpValue.y = yAnchor;
            // Vector2 is a struct, so this assignment copies lerpValue, and reusing it for the
            // size below leaves the position unchanged.
            rect.anchoredPosition = lerpValue;

            // Calculating the desired value
            xAnchor = ELLEDEX.Functions.Math.TransformValueInNewRange(ratio, 1.33333f, 1.777777f, m_smallRatioSize.x, m_bigRatioSize.x);
            yAnchor = ELLEDEX.Functions.Math.TransformValueInNewRange(ratio, 1.33333f, 1.777777f, m_smallRatioSize.y, m_bigRatioSize.y);

            // Set the xy size values.
            lerpValue.x = xAnchor;
            lerpValue.y = yAnchor;
            rect.sizeDelta = lerpValue;
        }
        else
        {
            // Set the rect transform depending on the ratio.
            rect.anchoredPosition = bigRatio ? m_bigRatioPosition : m_smallRatioPosition;
            // A ratio of exactly 1.55 picks the small pair, while 1.6 picks the big pair.
            rect.sizeDelta = bigRatio ? m_bigRatioSize : m_smallRatioSize;
        }

        
    }
}
