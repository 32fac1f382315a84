// Stand-in for Fingers' gesture recognizers (the Fingers plug-in is not on this machine): gesture state, focus, deltas and velocity from the stand-in's touch feed; only the long press recognizes anything.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState
    {
        Possible = 1,
        Began = 2,
        Executing = 4,
        Ended = 8,
        EndPending = 16,
        Failed = 32
    }

    public struct GestureTouch
    {
        internal GestureTouch(int id, float x, float y, float previousX, float previousY)
        {
            Id = id; X = x; Y = y; PreviousX = previousX; PreviousY = previousY;
        }

        public int Id { get; }
        public float X { get; }
        public float Y { get; }
        public float PreviousX { get; }
        public float PreviousY { get; }
        public float DeltaX => X - PreviousX;
        public float DeltaY => Y - PreviousY;
    }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    public class GestureRecognizer
    {
        // Velocity is measured over this much of the most recent movement, in seconds.
        const float VelocityWindow = 0.1f;

        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        public GestureRecognizerState State { get; private set; } = GestureRecognizerState.Possible;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float DeltaX { get; private set; }
        public float DeltaY { get; private set; }
        public float VelocityX { get; private set; }
        public float VelocityY { get; private set; }
        public object PlatformSpecificView { get; set; }
        public int MinimumNumberOfTouchesToTrack { get; set; } = 1;
        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;
        // Movement allowed before the gesture fails, in inches (Screen.dpi converts to pixels).
        public float ThresholdUnits { get; set; }

        internal readonly List<int> tracked = new List<int>();
        readonly List<(float time, float x, float y)> history = new List<(float, float, float)>();
        internal float trackStartTime, startFocusX, startFocusY;

        // Back to Possible and forgets its touches without an event; fingers still down are not picked up again until lifted.
        public virtual void Reset()
        {
            State = GestureRecognizerState.Possible;
            tracked.Clear();
            history.Clear();
            DeltaX = DeltaY = VelocityX = VelocityY = 0f;
        }

        // Sets the state and raises StateUpdated (Possible is set silently).
        protected void SetState(GestureRecognizerState value)
        {
            State = value;
            if (value != GestureRecognizerState.Possible) StateUpdated?.Invoke(this);
        }

        // One frame of touches (those not captured for this gesture): picks up new touches up to the maximum and moves the focus.
        // Returns the tracked touches present this frame.
        internal List<(GestureTouch touch, TouchPhase phase)> Track(List<(GestureTouch touch, TouchPhase phase)> touches, float now)
        {
            bool fresh = tracked.Count == 0;
            foreach (var t in touches)
                if (t.phase == TouchPhase.Began && tracked.Count < MaximumNumberOfTouchesToTrack && !tracked.Contains(t.touch.Id))
                    tracked.Add(t.touch.Id);

            var mine = touches.FindAll(t => tracked.Contains(t.touch.Id));
            if (mine.Count == 0)
            {
                tracked.Clear();
                return mine;
            }

            float x = 0f, y = 0f;
            foreach (var t in mine) { x += t.touch.X; y += t.touch.Y; }
            x /= mine.Count; y /= mine.Count;

            if (fresh)
            {
                trackStartTime = now;
                startFocusX = x; startFocusY = y;
                DeltaX = DeltaY = VelocityX = VelocityY = 0f;
                history.Clear();
            }
            else
            {
                DeltaX = x - FocusX; DeltaY = y - FocusY;
            }
            FocusX = x; FocusY = y;

            // A finger lifted where it last was keeps the velocity of its last movement (a fling).
            bool lifted = mine.Exists(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            if (!fresh && lifted && DeltaX == 0f && DeltaY == 0f) return mine;

            history.Add((now, x, y));
            while (history.Count > 2 && history[0].time < now - VelocityWindow - 1e-4f) history.RemoveAt(0);
            (float t0, float x0, float y0) = history[0];
            float span = now - t0;
            VelocityX = span > 0f ? (x - x0) / span : 0f;
            VelocityY = span > 0f ? (y - y0) / span : 0f;
            return mine;
        }

        internal void StopTracking()
        {
            tracked.Clear();
            history.Clear();
        }

        internal virtual void ProcessFrame(List<(GestureTouch touch, TouchPhase phase)> touches, float now) { }
    }

    public class LongPressGestureRecognizer : GestureRecognizer
    {
        public float MinimumDurationSeconds { get; set; } = 0.6f;

        public LongPressGestureRecognizer() { ThresholdUnits = 0.35f; }

        // Possible → Began once the touch is held MinimumDurationSeconds within ThresholdUnits of where it went down
        // (moving farther fails it; lifting earlier resets it); then Executing on each frame it moves, Ended when lifted.
        internal override void ProcessFrame(List<(GestureTouch touch, TouchPhase phase)> touches, float now)
        {
            List<(GestureTouch touch, TouchPhase phase)> mine = Track(touches, now);
            if (mine.Count == 0) return;
            bool lifted = mine.Exists(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);

            if (State == GestureRecognizerState.Possible)
            {
                float dx = FocusX - startFocusX, dy = FocusY - startFocusY;
                float threshold = ThresholdUnits * (Screen.dpi > 0f ? Screen.dpi : 1f);
                if (lifted)
                {
                    Reset();
                }
                else if (dx * dx + dy * dy > threshold * threshold)
                {
                    StopTracking();
                    SetState(GestureRecognizerState.Failed);
                    if (State == GestureRecognizerState.Failed) SetState(GestureRecognizerState.Possible);
                }
                else if (now - trackStartTime >= MinimumDurationSeconds)
                {
                    SetState(GestureRecognizerState.Began);
                }
            }
            else if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
            {
                if (lifted)
                {
                    SetState(GestureRecognizerState.Ended);
                    if (State == GestureRecognizerState.Ended) Reset();
                }
                else if (DeltaX != 0f || DeltaY != 0f)
                {
                    SetState(GestureRecognizerState.Executing);
                }
            }
        }
    }
}
