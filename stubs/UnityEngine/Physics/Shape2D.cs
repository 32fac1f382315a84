// Stand-in engine internals for Unity's 2D physics: a collider's world-space shape (circle or polygon) and its geometry queries.
using System;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        internal bool isCircle;
        internal Vector2 center;     // circle centre
        internal float radius;       // circle radius
        internal Vector2[] points;   // polygon corners, in order (box or polygon)
        internal Vector2 min, max;   // world AABB

        internal static Shape2D Circle(Vector2 c, float r) =>
            new Shape2D { isCircle = true, center = c, radius = r, min = c - new Vector2(r, r), max = c + new Vector2(r, r) };

        internal static Shape2D Polygon(Vector2[] pts)
        {
            if (pts == null || pts.Length < 2) return null;
            var s = new Shape2D { points = pts, min = pts[0], max = pts[0] };
            foreach (Vector2 p in pts)
            {
                s.min = new Vector2(Math.Min(s.min.x, p.x), Math.Min(s.min.y, p.y));
                s.max = new Vector2(Math.Max(s.max.x, p.x), Math.Max(s.max.y, p.y));
            }
            return s;
        }

        // A box of the given size turned by angle (degrees) around its centre.
        internal static Shape2D Box(Vector2 c, Vector2 size, float angle)
        {
            float rad = angle * Mathf.Deg2Rad, cs = (float)Math.Cos(rad), sn = (float)Math.Sin(rad);
            Vector2 hx = new Vector2(cs, sn) * (size.x * 0.5f), hy = new Vector2(-sn, cs) * (size.y * 0.5f);
            return Polygon(new[] { c - hx - hy, c + hx - hy, c + hx + hy, c - hx + hy });
        }

        internal bool Contains(Vector2 p)
        {
            if (isCircle) return (p - center).sqrMagnitude <= radius * radius;
            if (points.Length < 3 || p.x < min.x || p.y < min.y || p.x > max.x || p.y > max.y) return false;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside || DistanceToEdges(p, out _) < 1e-5f;
        }

        // The point of the shape nearest p (p itself when inside).
        internal Vector2 Closest(Vector2 p)
        {
            if (Contains(p)) return p;
            if (isCircle) return center + (p - center).normalized * radius;
            DistanceToEdges(p, out Vector2 q);
            return q;
        }

        internal float Distance(Vector2 p) => Contains(p) ? 0f : (Closest(p) - p).magnitude;

        float DistanceToEdges(Vector2 p, out Vector2 nearest)
        {
            float best = float.MaxValue; nearest = p;
            int n = points.Length;
            for (int i = 0; i < (n > 2 ? n : n - 1); i++)
            {
                Vector2 q = ClosestOnSegment(points[i], points[(i + 1) % n], p);
                float d = (q - p).magnitude;
                if (d < best) { best = d; nearest = q; }
            }
            return best;
        }

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return a + ab * t;
        }

        internal bool Overlaps(Shape2D o)
        {
            if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y) return false;
            if (isCircle && o.isCircle) return (center - o.center).magnitude <= radius + o.radius;
            if (isCircle) return o.Distance(center) <= radius;
            if (o.isCircle) return Distance(o.center) <= o.radius;
            foreach (Vector2 p in points) if (o.Contains(p)) return true;
            foreach (Vector2 p in o.points) if (Contains(p)) return true;
            for (int i = 0; i < points.Length; i++)
                for (int j = 0; j < o.points.Length; j++)
                    if (SegmentsCross(points[i], points[(i + 1) % points.Length], o.points[j], o.points[(j + 1) % o.points.Length])) return true;
            return false;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 r = b - a, s = d - c;
            float den = Cross(r, s);
            if (Math.Abs(den) < 1e-12f) return false;
            float t = Cross(c - a, s) / den, u = Cross(c - a, r) / den;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        // Sweeps a circle of radius r (0 = a ray) from o along unit direction d up to maxDist.
        // Returns the travelled distance, the contact point on this shape and the surface normal.
        internal bool Cast(Vector2 o, Vector2 d, float r, float maxDist, out float dist, out Vector2 point, out Vector2 normal)
        {
            dist = 0f; point = o; normal = -d;
            if (Distance(o) <= r)
            {
                point = Closest(o);
                return true;
            }
            if (d.sqrMagnitude < 1e-12f) return false;
            float best = float.PositiveInfinity;
            if (isCircle) best = RayCircle(o, d, center, radius + r);
            else
            {
                int n = points.Length;
                for (int i = 0; i < (n > 2 ? n : n - 1); i++)
                {
                    Vector2 a = points[i], b = points[(i + 1) % n];
                    best = Math.Min(best, RayCircle(o, d, a, r));
                    Vector2 e = (b - a).normalized, nrm = new Vector2(-e.y, e.x) * r;
                    best = Math.Min(best, RaySegment(o, d, a + nrm, b + nrm));
                    best = Math.Min(best, RaySegment(o, d, a - nrm, b - nrm));
                }
            }
            if (float.IsInfinity(best) || best > maxDist) return false;
            dist = best;
            Vector2 centroid = o + d * best;
            point = Closest(centroid);
            if (r > 0f) normal = (centroid - point).normalized;
            else if (isCircle) normal = (point - center).normalized;
            else normal = EdgeNormal(point, d);
            return true;
        }

        Vector2 EdgeNormal(Vector2 p, Vector2 d)
        {
            float best = float.MaxValue; Vector2 result = -d;
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 a = points[i], b = points[(i + 1) % points.Length];
                float dd = (ClosestOnSegment(a, b, p) - p).magnitude;
                if (dd >= best) continue;
                best = dd;
                Vector2 e = (b - a).normalized;
                result = new Vector2(-e.y, e.x);
                if (Vector2.Dot(result, d) > 0f) result = -result;
            }
            return result;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            if (r <= 0f) return float.PositiveInfinity;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
            if (cc > 0f && b > 0f) return float.PositiveInfinity;
            float disc = b * b - cc;
            if (disc < 0f) return float.PositiveInfinity;
            float t = -b - (float)Math.Sqrt(disc);
            return t < 0f ? 0f : t;
        }

        static float RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            Vector2 s = b - a;
            float den = Cross(d, s);
            if (Math.Abs(den) < 1e-12f) return float.PositiveInfinity;
            float t = Cross(a - o, s) / den, u = Cross(a - o, d) / den;
            return t >= 0f && u >= 0f && u <= 1f ? t : float.PositiveInfinity;
        }
    }
}
