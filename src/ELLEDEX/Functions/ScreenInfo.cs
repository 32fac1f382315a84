/*
 * Keeps the main orthographic camera's visible world size and edges in shared static fields, and
 * uses them for on-screen tests and for converting between world positions and screen percentages.
 * Calculate refreshes those fields from Camera.main on every call, FirstCalculate only on its
 * first call, and GetAspectRatio rewrites width and height as a side effect. The bound tests read
 * the cached edges, so passing recalculateScreen false relies on an earlier call having filled
 * them.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
public static class ScreenInfo {

    /// <summary>
    /// World-unit size and edges of the camera view. They are written by Calculate and
    /// FirstCalculate, and width and height also by GetAspectRatio; until one of those runs they
    /// stay 0.
    /// </summary>
    public static float width = 0;
    public static float height = 0;
    public static float vertExtent;
    public static float horzExtent;
    public static float minX;
    public static float minY;
    public static float maxX;
    public static float maxY;

    public const float kRatioChangeSizeValue = 1.55f;
    /// <summary>
    /// Aspect ratios of 16:9 and 4:3, the endpoints used by GetLerpedValueDependingOnRatio.
    /// </summary>
    public const float kBigRatioReferenceSize = 1.777777f;
    public const float kSmallRatioReferenceSize = 1.33333f;

    /// <summary>
    /// Set on the first FirstCalculate call and never reset, so every later call returns
    /// immediately.
    /// </summary>
    private static bool m_firstCalculationDone = false;

    public static float DeviceDiagonalSizeInInches(){
        var dpi = Screen.dpi;
        if (dpi == 0)
        {
            dpi = 1;
        }
        var screenWidth = Screen.width / dpi;
        var screenHeight = Screen.height / dpi;
        var diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        return diagonalInches;
    }

    public static bool IsTablet(){
        float threshold = 6.5f;
        return (DeviceDiagonalSizeInInches() > threshold);
    }

    public static void Calculate()
    {
        // With orthographicSize 5 on a 1920x1080 screen, height is 10, width about 17.78 and
        // horzExtent about 8.89; with the camera at the origin, the edges span x from -8.89 to
        // 8.89 and y from -5 to 5.
        height = (Camera.main.orthographicSize * 2);
        width = height * Screen.width / Screen.height;

        vertExtent = Camera.main.orthographicSize;
        //This is no longer the simplified version, but is needed for non 16:9 resolutions.
        horzExtent = vertExtent * Screen.width / Screen.height;

        // Calculations assume map is position at the origin
        minX = Camera.main.transform.position.x - horzExtent;
        minY = Camera.main.transform.position.y - vertExtent;
        maxX = Camera.main.transform.position.x + horzExtent;
        maxY = Camera.main.transform.position.y + vertExtent;
    }

    public static void FirstCalculate(){
        
        if (m_firstCalculationDone)
            return;
        
        m_firstCalculationDone = true;
        
        height = (Camera.main.orthographicSize * 2);
        width = height * Screen.width / Screen.height;

        vertExtent = Camera.main.orthographicSize;
        //This is no longer the simplified version, but is needed for non 16:9 resolutions.
        horzExtent = vertExtent * Screen.width / Screen.height;

        // Calculations assume map is position at the origin
        minX = Camera.main.transform.position.x - horzExtent;
        minY = Camera.main.transform.position.y - vertExtent;
        maxX = Camera.main.transform.position.x + horzExtent;
        maxY = Camera.main.transform.position.y + vertExtent;
    }

    public static float GetAspectRatio(){
        if (Camera.main == null)
        {
            // Without a main camera, 16:9 is assumed; otherwise the result reduces to Screen.width
            // / Screen.height.
            return 16.0f / 9.0f;
        }
        else
        {
            height = (Camera.main.orthographicSize * 2);
            width = height * Screen.width / Screen.height;

            return (width / height);
        }
    }

    /// <summary>
    /// Gets value lerped considering device resolution, using min and max values given.
    /// Min must be the value when screen is 4:3 and max when it is 16:9
    /// </summary>
    public static float GetLerpedValueDependingOnRatio(float minValue, float maxValue){
        // The ratio is not clamped, so screens wider than 16:9 extrapolate: at aspect 2.0 with min
        // 10 and max 20, the result is 25.
        return Math.TransformValueInNewRange(GetAspectRatio(), kSmallRatioReferenceSize, kBigRatioReferenceSize, minValue, maxValue);
    }

    public static bool IsInsideScreen(this Transform transform, Bounds bounds, bool recalculateScreen = true){
		if (recalculateScreen)
		{
        	Calculate();
		}
		// True when any part of a box with half-size bounds.extents, centered on
		// transform.position, overlaps the view; bounds.center is not used.
		return (transform.position.x + bounds.extents.x > minX) &&
            (transform.position.x - bounds.extents.x < maxX) &&
            (transform.position.y + bounds.extents.y > minY) &&
            (transform.position.y - bounds.extents.y < maxY);
    }

    public static bool OutsideScreenForward(this Transform transform, Bounds bounds,bool recalculateScreen = true){
        if (recalculateScreen)
        {
            Calculate();
        }
        // True only when the object's left edge lies past the right edge of the view, so it is
        // completely out to the right.
        return transform.position.x - bounds.extents.x > maxX;
    }

    public static bool OutsideScreenBackwards(this Transform transform, Bounds bounds, bool recalculateScreen = true){
        if (recalculateScreen)
        {
            Calculate();
        }
        return transform.position.x + bounds.extents.x < minX;
    }

    public static bool OutsideScreenFromOneSide(this Transform transform, Bounds bounds, bool forward, bool recalculateScreen = true){
        if (recalculateScreen)
        {
            Calculate();
        }

        // Lying wholly below the bottom edge counts as outside in either direction; otherwise
        // forward checks the right edge and backward checks the left edge.
        if (transform.position.y + bounds.extents.y < minY)
        {
            return true;
        }

        if (forward)
        {
            return transform.position.x - bounds.extents.x > maxX;
        }
        else
        {
            return transform.position.x + bounds.extents.x < minX;
        }
    }

    public static float GetVectorXScreenPositionInPorcentage(Vector3 vector, bool roundToInt = false){
        var screenPos = Camera.main.WorldToScreenPoint(vector);

        // Maps screen pixels to 0..100 of the camera's pixel width, e.g. x 960 of 1920 gives 50;
        // points off screen give values below 0 or above 100.
        var returnValue = Math.TransformValueInNewRange(screenPos.x, 0, Camera.main.pixelWidth, 0, 100);

        if (roundToInt)
            returnValue = Mathf.Round(returnValue);

        return returnValue;
    }

    public static float GetXScreenPositionInPorcentage(this Transform transform, bool roundToInt = false){
        var screenPos = Camera.main.WorldToScreenPoint(transform.position);

        var returnValue = Math.TransformValueInNewRange(screenPos.x, 0, Camera.main.pixelWidth, 0, 100);

        if (roundToInt)
            returnValue = Mathf.Round(returnValue);

        return returnValue;
    }

    public static float GetXScreenPositionInPorcentage(this Vector3 vector3, bool roundToInt = false){
        var screenPos = Camera.main.WorldToScreenPoint(vector3);

        var returnValue = Math.TransformValueInNewRange(screenPos.x, 0, Camera.main.pixelWidth, 0, 100);

        if (roundToInt)
            returnValue = Mathf.Round(returnValue);

        return returnValue;
    }

    public static Vector3 GetScreenPositionInPorcentage(this Transform transform, bool roundToInt = false){
        var screenPos = Camera.main.WorldToScreenPoint(transform.position);

        var returnValue = new Vector3(Math.TransformValueInNewRange(screenPos.x, 0, Camera.main.pixelWidth, 0, 100), Math.TransformValueInNewRange(screenPos.y, 0, Camera.main.pixelHeight, 0, 100),0);

        if (roundToInt)
        {
            returnValue.x = Mathf.Round(returnValue.x);
            returnValue.y = Mathf.Round(returnValue.y);
        }

        return returnValue;
    }


    public static Vector3 GetScreenPositionInPorcentage(this Vector3 vector, bool inWorldSpace = true, bool roundToInt = false)
    {
        // With inWorldSpace false, the vector is taken as screen pixels already and is only
        // rescaled.
        var screenPos = inWorldSpace ? Camera.main.WorldToScreenPoint(vector) : vector;

        var returnValue = new Vector3(Math.TransformValueInNewRange(screenPos.x, 0, Camera.main.pixelWidth, 0, 100), Math.TransformValueInNewRange(screenPos.y, 0, Camera.main.pixelHeight, 0, 100), 0);

        if (roundToInt)
        {
            returnValue.x = Mathf.Round(returnValue.x);
            returnValue.y = Mathf.Round(returnValue.y);
        }

        return returnValue;
    }

    public static Vector3 SetScreenPositionInPorcentage(float xPos, float yPos, float zWorldPos = 0){
        // Inverse of the percentage getters: 50, 50 maps to the center pixel, which is converted
        // to world space at screen depth 0 before z is replaced by zWorldPos.
        var screenPos = new Vector3(Math.TransformValueInNewRange(xPos, 0, 100, 0, Camera.main.pixelWidth), Math.TransformValueInNewRange(yPos, 0, 100, 0, Camera.main.pixelHeight), 0);

        var worldPos = Camera.main.ScreenToWorldPoint(screenPos);
        worldPos.z = zWorldPos;

        return worldPos;
    }

    /// <summary>
    /// Names the point of the bounds that the requested screen position should land on; the
    /// returned position is the bounds center, shifted by the extents.
    /// </summary>
    public enum BoundPosition
    {
        center,
        downCenter,
        topCenter,
        leftCenter,
        rightCenter
    }
    
    public static Vector3 SetScreenPositionInPorcentage(float xPos, float yPos, Bounds bounds, ScreenInfo.BoundPosition pivot, float zWorldPos = 0){
        var screenPos = new Vector3(Math.TransformValueInNewRange(xPos, 0, 100, 0, Camera.main.pixelWidth), Math.TransformValueInNewRange(yPos, 0, 100, 0, Camera.main.pixelHeight), 0);

        var worldPos = Camera.main.ScreenToWorldPoint(screenPos);
        worldPos.z = zWorldPos;

		switch (pivot)
		{
			case BoundPosition.center:
				break;
			case BoundPosition.downCenter:
                // The target point is meant for the bottom edge, so the center is raised by
                // extents.y; with extents.y 1, the center ends one unit above the target.
                worldPos.y += bounds.extents.y;
                break;
            case BoundPosition.topCenter:
                worldPos.y -= bounds.extents.y;
                break;
            case BoundPosition.leftCenter:
                worldPos.x += bounds.extents.x;
                break;
			case BoundPosition.rightCenter:
				worldPos.x -= bounds.extents.x;
				break;
		}

        return worldPos;
    }
}
}
