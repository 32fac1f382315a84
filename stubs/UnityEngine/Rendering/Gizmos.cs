// Stand-in for UnityEngine.Gizmos (the Unity engine is not on this machine): editor drawing, nothing is drawn; the colour is kept and lines are recorded with their colour.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Gizmos
    {
        // The lines drawn since the engine was reset, each with the colour it was drawn in (what the editor would show).
        public static readonly List<(Vector3 from, Vector3 to, Color color)> DrawnLines = new List<(Vector3, Vector3, Color)>();
        static Gizmos() => Engine.OnReset(() => { DrawnLines.Clear(); color = Color.white; });

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) => DrawnLines.Add((from, to, color));
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
