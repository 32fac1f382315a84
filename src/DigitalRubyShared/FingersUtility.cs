/*
 * Extension methods that turn a UI Image into a straight line segment by stretching, moving and
 * rotating its RectTransform. Each overload fills in white and a width of 1 where those are not
 * given and passes through to the five-argument Vector2 version, which does all the work. The Rect
 * overloads draw from the rect's (x, y) corner to its opposite corner.
 */
#region Using Statements


#endregion

namespace DigitalRubyShared
{
	public static class FingersUtility
	{
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect)
        {
            DrawLine(img, rect, UnityEngine.Color.white, 1.0f);
        }
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect, UnityEngine.Color color)
        {
            DrawLine(img, rect, color, 1.0f);
        }
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect, float width)
        {
            DrawLine(img, rect, UnityEngine.Color.white, width);
        }
        /// <summary>
        /// A rect at (10, 20) sized 100 by 0 gives a horizontal line from (10, 20) to (110, 20).
        /// </summary>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Rect rect, UnityEngine.Color color, float width)
        {
            DrawLine(img, new UnityEngine.Vector2(rect.x, rect.y), new UnityEngine.Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
        }
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB)
        {
            DrawLine(img, pointA, pointB, UnityEngine.Color.white, 1.0f);
        }
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB, UnityEngine.Color color)
        {
            DrawLine(img, pointA, pointB, color, 1.0f);
        }
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB, float width)
        {
            DrawLine(img, pointA, pointB, UnityEngine.Color.white, width);
        }
        /// <summary>
        /// Length comes from the distance between the points, thickness from width, and angle from
        /// Atan2. For example, (0,0) to (30,40) gives a length of 50; with a canvas scale factor of
        /// 2 that becomes a sizeDelta of (25, width), rotated about 53.13 degrees.
        /// </summary>
        public static void DrawLine(this UnityEngine.UI.Image img, UnityEngine.Vector2 pointA, UnityEngine.Vector2 pointB, UnityEngine.Color color, float width)
        {
            UnityEngine.RectTransform rect = img.rectTransform;

            // update image color
            img.color = color;

            // calculate distance
            UnityEngine.Vector3 diff = pointB - pointA;
            float distance = diff.magnitude;

            // if canvas scale factor is set, divide length by it
            if (img.canvas.scaleFactor > 0.0f)
            {
                distance /= img.canvas.scaleFactor;
            }

            // calculate sizeDelta
            rect.sizeDelta = new UnityEngine.Vector2(distance, width);

            // set pivot and position
            rect.pivot = new UnityEngine.Vector2(0.0f, 0.5f);
            // This is a world position, so pointA and pointB are used in that space.
            rect.position = pointA;

            // calculate rotation
            float rot = UnityEngine.Mathf.Atan2(diff.y, diff.x) * UnityEngine.Mathf.Rad2Deg;
            rect.rotation = UnityEngine.Quaternion.Euler(0.0f, 0.0f, rot);
        }
    }
}
