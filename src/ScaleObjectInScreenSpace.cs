using UnityEngine;
using ELLEDEX.Functions;
using SVGImporter;
using MM.Constants;

// This component is used to scale an object in the screen, so it occupies a certain
// proportion of it independently of the resolution.
// Works with SpriteRenderer object and MeshRenderer objects.
[ExecuteInEditMode]
public class ScaleObjectInScreenSpace : MonoBehaviour
{
    // Whether we are using a small ratio proportion, usually if X and Y == proportions are smaller than 50.
    public bool useSmallRatioProportion;

    // Whether the current component is in a sprite renderer or in a mesh.
    public bool isMeshRenderer;

    // Whether the values are going to be updated in game, useful to debug.
    public bool updateValuesInGame;

    // The x proportion the object will occupy in the screen, 50% of the screen in x by default.
    [Range(0, 150)]
    public float xProportion = 50;

    // The y proportion the object will occupy in the screen, 50% of the screen in y by default.
    [Range(0, 150)]
    public float yProportion = 50;

    // The x proportion the object will occupy in the screen in small ratios.
    [Range(0, 150)]
    public float smallRatioXProportion = 50;

    // The y proportion the object will occupy in the screen in small ratios.
    [Range(0, 150)]
    public float smallRatioYProportion = 50;

    // Whether to scale in axis X.
    public bool scaleX;

    // Whether to scale in axis Y.
    public bool scaleY;

    // Whether to set small proportion equal to default.
    public bool setSmallProportionEqualToDefaultProportion;

    // Whether to use a random range of plus minus the the proportions.
    public bool useRandomRange;

    // Plus minus range of the proportions.
    public float plusMinusRange = 5f;

    // Special scale multiplier.
    public bool useSpecialScaleMultiplier;
    public float specialScaleMultiplier = 1f;

    // Use custom sprite renderer.
    public bool useCustomSpriteRenderer;
    public SpriteRenderer customRenderer;

    bool lastXScale = false;
    bool lastYScale = false;

    float lastXProportion = 50f;
    float lastYProportion = 50f;

    private bool firstUpdateDone = false;

    // Try to get the reference n times until found or forced.
    private int triedTimes;

    // Called when the component is enabled.
    private void OnEnable()
    {
        // The first call to UpdateScale decides the ratio again, so this value is only a starting
        // guess.
        useSmallRatioProportion = ScreenInfo.GetAspectRatio() < 1.55;
        firstUpdateDone = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!firstUpdateDone)
        {
            lastYProportion = yProportion;
            lastYScale = scaleY;
            lastXProportion = xProportion;
            lastXScale = scaleX;

            // A failed attempt is retried on the next frames; the component disables itself only
            // once the first update is done.
            triedTimes++;
            firstUpdateDone = UpdateScale();

            // After more than ten attempts the first update is counted as done even if no bounds
            // were found.
            if (triedTimes > 10)
                firstUpdateDone = true;

            if (firstUpdateDone && !updateValuesInGame)
                enabled = false;
        }

        if (!scaleX && !scaleY)
            return;

        // Only the normal proportions are watched, so changes to the small ratio proportions alone
        // do not rescale.
        if (lastXScale != scaleX || lastYScale != scaleY || lastXProportion != xProportion || lastYProportion != yProportion)
        {
            UpdateScale();

            lastXScale = scaleX;
            lastXProportion = xProportion;
            lastYScale = scaleY;
            lastYProportion = yProportion;
        }
    }

    public bool UpdateScale()
    {
        // Get whether we are in small ratio.
        useSmallRatioProportion = ScreenInfo.GetAspectRatio() < 1.55;

        // Set the local scale to one, so we can get the correct width and height.
        transform.localScale = Vectors.One;

        // Get the renderer.
        Bounds objectBounds = new Bounds(Vectors.Zero, Vectors.Zero);
        if (isMeshRenderer)
        {
            MeshRenderer renderer = GetComponent<MeshRenderer>();
            if (renderer)
            {
                // The mesh bounds.
                objectBounds = renderer.bounds;
            }
        }
        else
        {
            // Try to get the custom or the normal sprite renderer.
            SpriteRenderer renderer = useCustomSpriteRenderer && customRenderer != null ? customRenderer : GetComponent<SpriteRenderer>();
            if (renderer == null)
            {
                // If there is not sprite renderer, we try get the vector graphics of the svg data.
                SVGRenderer svgRenderer = GetComponent<SVGRenderer>();
                // If there is no sprite renderer, return false.
                if (svgRenderer && svgRenderer.vectorGraphics != null)
                {
                    // An SVGRenderer is used when there is no SpriteRenderer; with neither, the
                    // method returns false without setting a scale.
                    objectBounds = svgRenderer.vectorGraphics.bounds;
                }
                else
                    return false;
            }
            else
                // Get the sprite bounds.
                objectBounds = renderer.sprite.bounds;
        }

        // Zero-size bounds would make the division below infinite, so the method fails instead.
        if (objectBounds.size.Equals(Vectors.Zero))
        {
            if (Application.isEditor)
                Debug.Log("ATTENTION, OBJECT WITHOUT BOUNDS!", gameObject);
            return false;
        }

        float objXSize = objectBounds.size.x;
        float objYSize = objectBounds.size.y;

        // Get the height and the width of the screen.
        float height = 2f * Camera.main.orthographicSize;
        float width = height * Screen.width / Screen.height;
        // Get the scale multiplier for width and height of the screen.
        float xScreenScale = width / (objXSize);
        float yScreenScale = height / (objYSize);

        float xProp = useSmallRatioProportion ? smallRatioXProportion : xProportion;
        float yProp = useSmallRatioProportion ? smallRatioYProportion : yProportion;

        // If we have to use a random range component.
        if (useRandomRange)
        {
            // Get the proportion.
            float proportion = scaleX ?
                Random.Range(xProp - plusMinusRange, xProp + plusMinusRange) :
                Random.Range(yProp - plusMinusRange, yProp + plusMinusRange);

            // Calculate the multiplier to apply.
            float xMultiplier = scaleX ? xScreenScale * (proportion / 100) : yScreenScale * (proportion / 100);
            // With the random range, one random proportion is drawn from the X or the Y range and
            // shared by both axes, so the object keeps its ratio between them.
            float yMultiplier = scaleY ? yScreenScale * (proportion / 100) : xMultiplier;
            transform.localScale = new Vector3(xMultiplier, yMultiplier, 1f);
        }
        // If not, use the x and y proportions.
        else
        {
            // Calculate the masked image multiplier
            float xMultiplier = scaleX ? xScreenScale * (xProp / 100) : yScreenScale * (yProp / 100);
            float yMultiplier = scaleY ? yScreenScale * (yProp / 100) : xMultiplier;
            transform.localScale = new Vector3(xMultiplier, yMultiplier, 1f);
        }

        // Special case if it has to scale more.
        if (useSpecialScaleMultiplier)
        {
            // The axis that follows the scaled one is multiplied.
            if (scaleX && !scaleY)
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * specialScaleMultiplier, transform.localScale.z);
            else if (scaleY && !scaleX)
                transform.localScale = new Vector3(transform.localScale.x * specialScaleMultiplier, transform.localScale.y, transform.localScale.z);
        }

        // If we succeeded.
        return true;
    }

    public void SetXProportion(float value)
    {
        xProportion = value;
        smallRatioXProportion = value;
    }

    public void SetYProportion(float value)
    {
        yProportion = value;
        smallRatioYProportion = value;
    }

    public float GetXProportion()
    {
        return useSmallRatioProportion ? smallRatioXProportion : xProportion;
    }

    public float GetYProportion()
    {
        return useSmallRatioProportion ? smallRatioYProportion : yProportion;
    }
}
