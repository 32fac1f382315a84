// Stand-in for UnityEngine.LineRenderer and TrailRenderer (the Unity engine is not on this machine): keeps positions, colours, widths and settings.
using System;

namespace UnityEngine
{
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        Gradient gradient = new Gradient();
        AnimationCurve width = new AnimationCurve(new Keyframe(0f, 1f));
        float widthMultiplierValue = 1f;

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineTextureMode textureMode { get; set; } = LineTextureMode.Stretch;

        // Growing keeps the existing points and adds zeros; shrinking drops the last ones.
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return positions[index];
        }
        // Sets as many points as positionCount allows, as Unity does.
        public void SetPositions(Vector3[] newPositions)
        {
            if (newPositions == null) return;
            Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        }

        // Colours live in one gradient; start and end colours are its two ends.
        public Gradient colorGradient { get => Copy(gradient); set => gradient = Copy(value) ?? new Gradient(); }
        public Color startColor { get => gradient.Evaluate(0f); set => gradient = TwoKeys(value, endColor); }
        public Color endColor { get => gradient.Evaluate(1f); set => gradient = TwoKeys(startColor, value); }

        // Widths live in one curve (times widthMultiplier); start and end widths are its two ends.
        public AnimationCurve widthCurve { get => new AnimationCurve(width.keys); set => width = value == null ? new AnimationCurve(new Keyframe(0f, 1f)) : new AnimationCurve(value.keys); }
        public float widthMultiplier { get => widthMultiplierValue; set => widthMultiplierValue = value; }
        public float startWidth { get => width.Evaluate(0f) * widthMultiplierValue; set => SetWidths(value, endWidth); }
        public float endWidth { get => width.Evaluate(1f) * widthMultiplierValue; set => SetWidths(startWidth, value); }

        void SetWidths(float start, float end)
        {
            if (widthMultiplierValue == 0f) widthMultiplierValue = 1f;
            width = new AnimationCurve(new Keyframe(0f, start / widthMultiplierValue), new Keyframe(1f, end / widthMultiplierValue));
        }

        static Gradient Copy(Gradient g)
        {
            if (g == null) return null;
            var copy = new Gradient();
            copy.SetKeys(g.colorKeys, g.alphaKeys);
            return copy;
        }
        static Gradient TwoKeys(Color start, Color end)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                      new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            return g;
        }

        internal override Bounds? LocalBounds()
        {
            if (positions.Length == 0) return null;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            var b = new Bounds(useWorldSpace ? toLocal.MultiplyPoint3x4(positions[0]) : positions[0], Vector3.zero);
            foreach (Vector3 p in positions) b.Encapsulate(useWorldSpace ? toLocal.MultiplyPoint3x4(p) : p);
            return b;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        Color startColorValue = Color.white;

        public Color startColor { get => startColorValue; set => startColorValue = value; }
        public bool autodestruct { get; set; }

        // Removes the trail's points; nothing is drawn here, so there is nothing to remove.
        public void Clear() { }
    }
}
