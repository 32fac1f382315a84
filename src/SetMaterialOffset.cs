using UnityEngine;

public class SetMaterialOffset : MonoBehaviour
{
    #region Serialized Values
    /// <summary>
    /// Shader texture property that every method here reads and writes.
    /// </summary>
    [SerializeField] private string m_textureName = default;
    #endregion

    private Renderer rend;

    void Awake()
    {
        // Accessing .material below gives this renderer its own material copy, so offsets set here
        // never reach other renderers sharing the original.
        rend = GetComponent<Renderer>();
    }

    /// <summary>
    /// Sets the offset value for the underlying material's texture
    /// </summary>
    public void SetOffset(Vector2 offset)
    {
        rend.material.SetTextureOffset(m_textureName, offset);
    }

    /// <summary>
    /// Sets the x value for the underlying material's texture offset
    /// </summary>
    public void SetXOffset(float xOffset)
    {
        Vector2 offset = rend.material.GetTextureOffset(m_textureName);
        rend.material.SetTextureOffset(m_textureName, new Vector2(xOffset, offset.y));
    }

    /// <summary>
    /// Sets the y value for the underlying material's texture offset
    /// </summary>
    public void SetYOffset(float yOffset)
    {
        Vector2 offset = rend.material.GetTextureOffset(m_textureName);
        rend.material.SetTextureOffset(m_textureName, new Vector2(offset.x, yOffset));
    }

    /// <summary>
    /// Tweens between the current value of the material's texture offset to an end value
    /// </summary>
    public void TweenOffset(Vector2 targetOffset, float time, float delay)
    {
        // No completion step snaps to the target here, unlike the single-axis tweens below.
        Vector2 startingOffset = rend.material.GetTextureOffset(m_textureName);

        // exmaple of a vec2 tween
        ELLEDEX.Tween.Launch( LeanTween.value(gameObject, startingOffset, targetOffset, time).setOnUpdate((Vector2 offset) => {
            rend.material.SetTextureOffset(m_textureName, offset);
        }, null).setDelay(delay).setEaseInOutSine(), null );
    }

    /// <summary>
    /// Tweens between the current value of the material's texture x offset to an end value
    /// </summary>
    public void TweenXOffset(float targetXOffset, float time, float delay)
    {
        // The y captured here is reapplied every frame, so y changes made elsewhere during the
        // tween are overwritten.
        Vector2 startingOffset = rend.material.GetTextureOffset(m_textureName);

        // exmaple of a float tween
        ELLEDEX.Tween.Launch( LeanTween.value(gameObject, startingOffset.x, targetXOffset, time).setOnUpdate((float offset) => {
            rend.material.SetTextureOffset(m_textureName, new Vector2(offset, startingOffset.y));
        }).setDelay(delay).setEaseInOutSine(), () => {
            // Snaps exactly to the target once the tween completes.
            rend.material.SetTextureOffset(m_textureName, new Vector2(targetXOffset, startingOffset.y));
        });
    }

    /// <summary>
    /// Tweens between the current value of the material's texture y offset to an end value
    /// </summary>
    public void TweenYOffset(float targetYOffset, float time, float delay)
    {
        // Same rule as the x tween: x stays as captured here for the whole tween.
        Vector2 startingOffset = rend.material.GetTextureOffset(m_textureName); 

        // exmaple of a float tween
        ELLEDEX.Tween.Launch( LeanTween.value(gameObject, startingOffset.y, targetYOffset, time).setOnUpdate((float offset) => {
            Debug.Log("value: " + offset);
            rend.material.SetTextureOffset(m_textureName, new Vector2(startingOffset.x, offset));
        }).setDelay(delay).setEaseInOutSine(), () => {
            rend.material.SetTextureOffset(m_textureName, new Vector2(startingOffset.x, targetYOffset));
        });
    }


    /// <summary>
    /// Overload of the TweenYOffset function to allow setting the starting value
    /// </summary>
    public void TweenYOffset(float startValue, float targetYOffset, float time, float delay)
    {
        Vector2 startingOffset = rend.material.GetTextureOffset(m_textureName);
        // Jumps to the start value at once, so it shows during the delay as well.
        rend.material.SetTextureOffset(m_textureName, new Vector2(startingOffset.x, startValue));
        
        // exmaple of a float tween
        ELLEDEX.Tween.Launch( LeanTween.value(gameObject, startValue, targetYOffset, time).setOnUpdate((float offset) => {
            rend.material.SetTextureOffset(m_textureName, new Vector2(startingOffset.x, offset));
        }).setDelay(delay).setEaseInOutSine(), () => {
            rend.material.SetTextureOffset(m_textureName, new Vector2(startingOffset.x, targetYOffset));
        });
    }


}
