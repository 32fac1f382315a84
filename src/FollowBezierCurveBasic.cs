/*
 * Every frame, also in edit mode, places this object at the normalized point on the Bezier curve
 * and, if enabled, turns it along the curve with world up as reference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowBezierCurveBasic : MonoBehaviour
{
    public BezierCurves.BezierCurve3D bezier;
    [Range(0.001f, 0.999f)]
    public float position = 0.001f;
    public bool rotateAlongCurve = true;

    // Update is called once per frame
    void Update()
    {
        if (bezier == null) return;
        transform.position = bezier.GetPoint(position);
        if (rotateAlongCurve)
            transform.rotation = bezier.GetRotation(position, Vector3.up);
    }
}
