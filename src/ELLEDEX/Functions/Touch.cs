using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

namespace ELLEDEX.Functions
{
    /// Class to encapsulate static touch methods
    public static class Touch
    {
        /// Raycast touch using circlecast
        public static RaycastHit2D OverlapTouch(Vector3 worldPos)
        {
            // The circle has radius 1 and the cast has zero direction, so this works as an overlap
            // test. It returns the first collider touching the circle around the point.
            return Physics2D.CircleCast(worldPos, 1, Vector2.zero);
        }

        /// Raycast touch using circlecast
        public static RaycastHit2D OverlapTouch(Vector3 worldPos, LayerMask layer)
        {
            // This is the same radius-1 overlap test, limited to the given layers. The infinite
            // distance has no effect with a zero direction.
            return Physics2D.CircleCast(worldPos, 1, Vector2.zero, Mathf.Infinity, layer);
        }

        /// Raycast touch using circlecast
        public static RaycastHit2D[] OverlapTouchAll(Vector3 worldPos)
        {
            return Physics2D.CircleCastAll(worldPos, 1, Vector2.zero);
        }
    }
}
