using System.Collections.Generic;
using UnityEngine;

namespace CC.Functions
{
    /// <summary>
    /// Smooths a stroke: one cubic Bezier segment between each pair of neighbouring points, its
    /// control points set along each point's neighbour tangent, sampled into a polyline.
    /// </summary>
    public class BezierPath
    {
        const float flatness = 0.01f;
        const int maxDepth = 5;

        private List<Vector3> controlPoints = new List<Vector3>();

        /// <summary>
        /// Builds the segments through points; scale is how far the control points reach along the
        /// tangent (0 gives straight segments). Equal neighbours give a zero tangent.
        /// </summary>
        public void Interpolate(List<Vector3> points, float scale)
        {
            controlPoints.Clear();
            int count = points.Count;
            for (int i = 0; i < count - 1; i++)
            {
                Vector3 startTangent = (points[i + 1] - points[Mathf.Max(i - 1, 0)]) * scale;
                Vector3 endTangent = (points[Mathf.Min(i + 2, count - 1)] - points[i]) * scale;
                controlPoints.Add(points[i]);
                controlPoints.Add(points[i] + startTangent);
                controlPoints.Add(points[i + 1] - endTangent);
            }
            if (count > 0)
            {
                controlPoints.Add(points[count - 1]);
            }
        }

        /// <summary>
        /// The curve as an ordered polyline from the first point to the last; a segment is halved
        /// until its control points lie within 0.01 of a straight line, so bends get more samples.
        /// </summary>
        public List<Vector3> GetDrawingPoints2()
        {
            List<Vector3> drawingPoints = new List<Vector3>();
            if (controlPoints.Count == 0)
            {
                return drawingPoints;
            }
            drawingPoints.Add(controlPoints[0]);
            for (int i = 0; i + 3 < controlPoints.Count; i += 3)
            {
                AddSegmentPoints(drawingPoints, controlPoints[i], controlPoints[i + 1], controlPoints[i + 2], controlPoints[i + 3], 0);
                drawingPoints.Add(controlPoints[i + 3]);
            }
            return drawingPoints;
        }

        /// <summary>
        /// Adds the inner samples of one segment (not its ends), splitting it in two halves at t = 0.5;
        /// a segment between equal points adds none.
        /// </summary>
        private void AddSegmentPoints(List<Vector3> result, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int depth)
        {
            if (depth >= maxDepth || p0 == p3 || (Vector3.Distance(p1, Vector3.Lerp(p0, p3, 1f / 3f)) < flatness && Vector3.Distance(p2, Vector3.Lerp(p0, p3, 2f / 3f)) < flatness))
            {
                return;
            }
            Vector3 a = (p0 + p1) * 0.5f;
            Vector3 b = (p1 + p2) * 0.5f;
            Vector3 c = (p2 + p3) * 0.5f;
            Vector3 d = (a + b) * 0.5f;
            Vector3 e = (b + c) * 0.5f;
            Vector3 middle = (d + e) * 0.5f;
            AddSegmentPoints(result, p0, a, d, middle, depth + 1);
            result.Add(middle);
            AddSegmentPoints(result, middle, e, c, p3, depth + 1);
        }
    }
}
