// Stand-in for UnityEngine.Input (the Unity engine is not on this machine): touches from the stand-in's pointer feed; the mouse follows the first touch.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal sealed class Finger { public int id; public Vector2 position, target, previous; public bool down, up, fresh; }
        internal static readonly List<Finger> fingers = new List<Finger>();
        static Touch[] current = new Touch[0];
        static bool mouseWasDown;
        static Vector2 lastMousePosition;
        static bool mouseDownThisFrame, mouseUpThisFrame;

        internal static void Reset() { fingers.Clear(); current = new Touch[0]; mouseWasDown = false; lastMousePosition = Vector2.zero; }

        internal static Finger Get(int id, bool create)
        {
            Finger f = fingers.FirstOrDefault(x => x.id == id && !x.up);
            if (f == null && create) fingers.Add(f = new Finger { id = id, fresh = true });
            return f;
        }

        // Turns the feed into this frame's touches: Began on the frame of the press, Ended on the frame of the release.
        internal static void BeginFrame()
        {
            fingers.RemoveAll(f => f.up && !f.down);
            var touches = new List<Touch>();
            foreach (Finger f in fingers)
            {
                TouchPhase phase = f.fresh ? TouchPhase.Began : f.up ? TouchPhase.Ended : f.target != f.position ? TouchPhase.Moved : TouchPhase.Stationary;
                f.previous = f.position;
                f.position = f.target;
                touches.Add(new Touch { fingerId = f.id, position = f.position, deltaPosition = f.fresh ? Vector2.zero : f.position - f.previous, phase = phase });
                if (phase == TouchPhase.Ended) f.down = false;
                f.fresh = false;
            }
            current = touches.ToArray();
            if (current.Length > 0) lastMousePosition = current[0].position;
            bool mouseDown = current.Length > 0 && current[0].phase != TouchPhase.Ended;
            mouseDownThisFrame = mouseDown && !mouseWasDown;
            mouseUpThisFrame = !mouseDown && mouseWasDown;
            mouseWasDown = mouseDown;
        }

        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
        public static Touch GetTouch(int index) => current[index];

        /// <summary>
        /// Always false in this stub, whereas Unity reports whether a mouse is actually present.
        /// </summary>
        public static bool mousePresent => false;
        public static Vector3 mousePosition => lastMousePosition;
        /// <summary>
        /// Only button 0 can read as pressed here, and it follows the first touch; Unity also
        /// tracks the right (1) and middle (2) mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseWasDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDownThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUpThisFrame;
    }
}
