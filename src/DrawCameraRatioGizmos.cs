/*
 * Draws editor gizmos outlining what the main camera shows at 4:3 and at 16:9, using the camera's
 * orthographic size as the half height for both. The 4:3 box is drawn whole in one colour. The
 * 16:9 pass reuses the 4:3 corners and draws only the extra side strips beyond that box, in the
 * second colour.
 */
using UnityEngine;

/// <summary>
/// Script to debug camera max visible area
/// </summary>
public class DrawCameraRatioGizmos : MonoBehaviour
{
    public Color iPadColor = Color.red;
    public Color galaxyColor = Color.yellow;

    void OnDrawGizmos()
    {
        //iPad

        Camera cam = Camera.main;

        Vector3 camPos = cam.transform.position;

        float aspectRatio = 1.33333f; // 4:3

        float halfCameraHeigth = cam.orthographicSize;

        // Half width is half height times the aspect ratio, e.g. orthographic size 5 gives about
        // 6.67 units on each side of the camera's x position.
        float halfCameraWidth = halfCameraHeigth * aspectRatio;

        float left = camPos.x - halfCameraWidth;
        float bottom = camPos.y - halfCameraHeigth;
        float right = camPos.x + halfCameraWidth;
        float top = camPos.y + halfCameraHeigth;

        Vector3 topLeft = new Vector3(left, top, 0);
        Vector3 topRight = new Vector3(right, top, 0);
        Vector3 bottomLeft = new Vector3(left, bottom, 0);
        Vector3 bottomRight = new Vector3(right, bottom, 0);

        Gizmos.color = iPadColor;

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(topRight, bottomRight);

        //GALAXY

        aspectRatio = 1.777777f; // 16:9

        halfCameraWidth = halfCameraHeigth * aspectRatio;

        left = camPos.x - halfCameraWidth;
        bottom = camPos.y - halfCameraHeigth;
        right = camPos.x + halfCameraWidth;
        top = camPos.y + halfCameraHeigth;

        Vector3 topLeftGalaxy = new Vector3(left, top, 0);
        Vector3 topRightGalaxy = new Vector3(right, top, 0);
        Vector3 bottomLeftGalaxy = new Vector3(left, bottom, 0);
        Vector3 bottomRightGalaxy = new Vector3(right, bottom, 0);

        Gizmos.color = galaxyColor;

        // The lines start from the 4:3 corners, so they extend the box outward to the 16:9 edges
        // without redrawing the shared middle of the top and bottom edges.
        Gizmos.DrawLine(topLeft, topLeftGalaxy);
        Gizmos.DrawLine(bottomLeft, bottomLeftGalaxy);
        Gizmos.DrawLine(topLeftGalaxy, bottomLeftGalaxy);
        Gizmos.DrawLine(topRight, topRightGalaxy);
        Gizmos.DrawLine(bottomRight, bottomRightGalaxy);
        Gizmos.DrawLine(topRightGalaxy, bottomRightGalaxy);



    }
}
