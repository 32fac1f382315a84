/*
 * Classifies the device as a tablet or a large screen from Screen dpi and resolution.
 */
using UnityEngine;

namespace ELLEDEX.Functions
{
public static class Device {
    //diagonal threshold
    private const float threshold = 6.5f;

    private static int largeScreenMinWidth = 1536;
    private static int largeScreenMinHeight = 1280;

    public static float DeviceDiagonalSizeInInches(){
        var dpi = Screen.dpi;
        if (dpi == 0)
        {
            // With an unknown dpi (0), dividing by 1 yields the diagonal in pixels; at 440 dpi, a
            // 1080x1920 screen gives about 5.0 inches, below the 6.5 threshold.
            dpi = 1;
        }
        var screenWidth = Screen.width / dpi;
        var screenHeight = Screen.height / dpi;
        var diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        return diagonalInches;
    }

    public static bool IsTablet(){
        return (DeviceDiagonalSizeInInches() > threshold);
    }

    public static bool isLargeScreen()
    {
        var res = Screen.currentResolution;
        // Both the display width and the display height must reach their minimums; 1536x2048
        // passes, 1280x2048 does not.
        if (res.width < largeScreenMinWidth)
        {
            return false;
        }
        if (res.height < largeScreenMinHeight)
        {
            return false;
        }
        return true;
    }
}
}
