// Stand-in for the BezierCurves plug-in (not on this machine): a 3D curve through key points with handles, evaluated with real cubic Bezier maths.
using System.Collections.Generic;
using UnityEngine;

namespace BezierCurves
{
    // A key point of a curve: its transform's position, and two handles given relative to it.
    public class BezierPoint3D : MonoBehaviour
    {
        public Vector3 leftHandleLocalPosition = new Vector3(-0.5f, 0f, 0f);
        public Vector3 rightHandleLocalPosition = new Vector3(0.5f, 0f, 0f);

        public Vector3 Position { get => transform.position; set => transform.position = value; }
        public Vector3 LeftHandlePosition => transform.TransformPoint(leftHandleLocalPosition);
        public Vector3 RightHandlePosition => transform.TransformPoint(rightHandleLocalPosition);
    }

    // Time 0..1 runs along the whole curve, each segment taking a share proportional to its length.
    public class BezierCurve3D : MonoBehaviour
    {
        public int sampling = 25;
        public List<BezierPoint3D> keyPoints = new List<BezierPoint3D>();

        public int KeyPointsCount => keyPoints.Count;

        // Adds a key point as a new child object at the given world position (stand-in helper for building a curve in code).
        public BezierPoint3D AddKeyPoint(Vector3 position)
        {
            var go = new GameObject("Point " + keyPoints.Count);
            go.transform.SetParent(transform, false);
            BezierPoint3D point = go.AddComponent<BezierPoint3D>();
            point.Position = position;
            keyPoints.Add(point);
            return point;
        }

        public Vector3 GetPoint(float time)
        {
            if (keyPoints.Count == 0) return transform.position;
            if (keyPoints.Count == 1) return keyPoints[0].Position;
            Segment(time, out BezierPoint3D a, out BezierPoint3D b, out float t);
            return Cubic(a.Position, a.RightHandlePosition, b.LeftHandlePosition, b.Position, t);
        }

        Vector3 Tangent(float time)
        {
            if (keyPoints.Count < 2) return Vector3.right;
            Segment(time, out BezierPoint3D a, out BezierPoint3D b, out float t);
            Vector3 p0 = a.Position, p1 = a.RightHandlePosition, p2 = b.LeftHandlePosition, p3 = b.Position;
            float u = 1f - t;
            Vector3 d = 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
            return d.sqrMagnitude > 0f ? d.normalized : (p3 - p0).normalized;
        }

        public Quaternion GetRotation(float time, Vector3 up) => Quaternion.LookRotation(Tangent(time), up);

        // The direction from a position to the curve's point at the time (how a follower faces where it goes next).
        public Vector3 GetRightVector(float time, Vector3 fromPosition) => (GetPoint(time) - fromPosition).normalized;

        static Vector3 Cubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }

        static float Length(BezierPoint3D a, BezierPoint3D b, int samples)
        {
            float length = 0f;
            Vector3 previous = a.Position;
            for (int i = 1; i <= samples; i++)
            {
                Vector3 next = Cubic(a.Position, a.RightHandlePosition, b.LeftHandlePosition, b.Position, i / (float)samples);
                length += (next - previous).magnitude;
                previous = next;
            }
            return length;
        }

        void Segment(float time, out BezierPoint3D a, out BezierPoint3D b, out float t)
        {
            int segments = keyPoints.Count - 1;
            int samples = Mathf.Max(1, sampling / segments);
            var lengths = new float[segments];
            float total = 0f;
            for (int i = 0; i < segments; i++) total += lengths[i] = Length(keyPoints[i], keyPoints[i + 1], samples);
            time = Mathf.Clamp01(time);
            float start = 0f;
            for (int i = 0; i < segments; i++)
            {
                float share = total > 0f ? lengths[i] / total : 1f / segments;
                if (time <= start + share || i == segments - 1)
                {
                    a = keyPoints[i]; b = keyPoints[i + 1];
                    t = share > 0f ? Mathf.Clamp01((time - start) / share) : 0f;
                    return;
                }
                start += share;
            }
            a = keyPoints[0]; b = keyPoints[1]; t = 0f;
        }
    }
}
