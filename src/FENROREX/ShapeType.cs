namespace FENROREX
{
    /// <summary>
    /// How a shape shows its strokes: stamped objects along the finger, or a traced line.
    /// </summary>
    public enum ShapeType
    {
        TapAndEffect,
        LineRenderer
    }
}
