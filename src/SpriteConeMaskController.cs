/*
 * Sets alpha and center on the base class's renderers. With usingDefaultMaterial, alpha goes into
 * the color of each object's SpriteRenderer or, failing that, its SVGRenderer, and center is
 * unused; otherwise both go into _Alpha and _Center.
 */
using UnityEngine;

public class SpriteConeMaskController : ShaderControllerBase
{
    public bool usingDefaultMaterial = false;

    #region params

    [Header("Shader Values")]

    [Range(0,1)] public float alpha = 1;
    [Range(0,1)] public float center = 0.5f;

    #endregion


    #region functions

    internal override void UpdateShaderInternal(GameObject go)
    {
        if(usingDefaultMaterial)
        {
            SpriteRenderer sprRend = go.GetComponent<SpriteRenderer>();

            if(sprRend)
            {
                Color color = sprRend.color;
                color.a = alpha;
                sprRend.color = color;
            }
            else
            {
                // Reached only when there is no SpriteRenderer; with neither component nothing
                // changes.
                var svgImportComponent = go.GetComponent<SVGImporter.SVGRenderer>();

                if(svgImportComponent)
                {
                    Color color = svgImportComponent.color;
                    color.a = alpha;
                    svgImportComponent.color = color;
                }
            }
        }
        else
        {
            mpb.SetFloat("_Alpha", alpha);
            mpb.SetFloat("_Center", center);
        }
    }

    public void SetAlpha( float alpha, bool nullifyMaterialPropertyBlock = true )
    {
        this.alpha = alpha;
        UpdateShader(nullifyMaterialPropertyBlock);
    }

    public void AnimateAlpha( float targetValue, float time, float delay )
    {
        // Intermediate steps keep the property block to avoid allocating one per frame; the final
        // SetAlpha with the default argument applies the exact target and then drops it.
        ELLEDEX.Tween.Launch(LeanTween.value(gameObject, alpha, targetValue, time).setDelay(delay).setOnUpdate((float value) => {
            SetAlpha(value, false);
        }), () => {
            SetAlpha(targetValue);
        });
    }
    #endregion
}
