// Stand-in for Fingers' FingersScript (the Fingers plug-in is not on this machine): the gesture registry, fed each frame from UnityEngine.Input's touches.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.StandIn;

namespace DigitalRubyShared
{
    public class FingersScript : MonoBehaviour
    {
        public bool TreatMousePointerAsFinger = true;
        public bool ShowTouches;

        // Asked, when a touch goes down, with each object under it (2D colliders at the touch's world point): true captures the
        // touch (gestures without a PlatformSpecificView never see it), false passes it on, null leaves the default (pass).
        [NonSerialized] public Func<GameObject, bool?> CaptureGestureHandler;

        [NonSerialized] readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();

        static FingersScript instance;
        static readonly HashSet<int> capturedTouches = new HashSet<int>();

        static FingersScript()
        {
            Engine.OnUpdate(ProcessFrame);
            Engine.OnReset(() => { instance = null; capturedTouches.Clear(); });
        }

        // Made on first use, on its own object kept across scene loads.
        public static FingersScript Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<FingersScript>();
                    if (instance == null)
                    {
                        var go = new GameObject("FingersScript");
                        instance = go.AddComponent<FingersScript>();
                    }
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        public static bool HasInstance => instance != null;

        public ReadOnlyCollection<GestureRecognizer> Gestures => gestures.AsReadOnly();

        public bool AddGesture(GestureRecognizer gesture)
        {
            if (gesture == null || gestures.Contains(gesture)) return false;
            gestures.Add(gesture);
            return true;
        }

        public bool RemoveGesture(GestureRecognizer gesture)
        {
            if (gesture == null) return false;
            return gestures.Remove(gesture);
        }

        static void ProcessFrame()
        {
            if (instance == null || !instance.isActiveAndEnabled) return;
            float now = Time.unscaledTime;
            var all = new List<(GestureTouch touch, TouchPhase phase)>();
            var free = new List<(GestureTouch touch, TouchPhase phase)>();
            foreach (Touch t in Input.touches)
            {
                if (t.phase == TouchPhase.Began)
                {
                    capturedTouches.Remove(t.fingerId);
                    if (instance.IsCaptured(t.position)) capturedTouches.Add(t.fingerId);
                }
                Vector2 previous = t.position - t.deltaPosition;
                var entry = (new GestureTouch(t.fingerId, t.position.x, t.position.y, previous.x, previous.y), t.phase);
                all.Add(entry);
                if (!capturedTouches.Contains(t.fingerId)) free.Add(entry);
            }
            foreach (GestureRecognizer gesture in instance.gestures.ToArray())
            {
                try { gesture.ProcessFrame(gesture.PlatformSpecificView != null ? all : free, now); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var (touch, phase) in all)
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) capturedTouches.Remove(touch.Id);
        }

        bool IsCaptured(Vector2 screen)
        {
            if (CaptureGestureHandler == null) return false;
            foreach (GameObject obj in ObjectsUnder(screen))
                if (CaptureGestureHandler(obj) == true) return true;
            return false;
        }

        // The objects under a screen point: the 2D colliders at its world point on the main camera.
        static IEnumerable<GameObject> ObjectsUnder(Vector2 screen)
        {
            Camera camera = Camera.main;
            if (camera == null) yield break;
            Vector3 world = camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
            foreach (Collider2D c in Physics2D.OverlapPointAll(new Vector2(world.x, world.y)))
                if (c != null && c.gameObject != null) yield return c.gameObject;
        }
    }
}
