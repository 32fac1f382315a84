/*
 * Tests of touch input through a scene camera: taps on animated objects, dragging with a fall on
 * release, priority between a tap target and a draggable, and long-touch listeners registered with
 * TouchManager. Each test starts the game, adds a camera, places objects at world positions, and
 * uses Pointer to press, move and release at the screen points those positions map to.
 */
using System.Collections.Generic;
using ELLEDEX;
using ELLEDEX.Interfaces;
using Host;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TouchTests : GameTest
    {
        /// <summary>
        /// Records each long-touch callback as a string so tests can check order and content.
        /// "began" keeps the world position; "ended" writes "right" for a positive horizontal
        /// screen velocity and "still" otherwise.
        /// </summary>
        class Listener : ITouchLong
        {
            public readonly List<string> Events = new List<string>();
            public void OnTouchBegan(Vector3 worldPos) => Events.Add("began " + worldPos);
            public void OnTouchUpdated(Vector3 worldPos) => Events.Add("updated");
            public void OnTouchEnded(Vector3 worldPos, float vxScreen, float vyScreen) => Events.Add("ended " + (vxScreen > 0 ? "right" : "still"));
        }

        /// <summary>
        /// Set by StartWithCamera; the Screen helper depends on it, so tests must call
        /// StartWithCamera before converting any point.
        /// </summary>
        Camera camera;

        void StartWithCamera()
        {
            StartGame();
            camera = Build.SceneCamera(5f);
        }

        /// <summary>
        /// Projects a world point at z 0 to screen coordinates. Within this class the name hides
        /// UnityEngine.Screen.
        /// </summary>
        Vector2 Screen(float x, float y) => camera.WorldToScreenPoint(new Vector3(x, y, 0f));

        [Fact]
        public void TapOnAnObjectPlaysItsAnimationThenIdle()
        {
            StartWithCamera();
            var go = new GameObject("Crab");
            go.AddComponent<CircleCollider2D>();
            var skeleton = go.AddComponent<SkeletonAnimation>();
            var tap = go.AddComponent<LaunchAnimationOnTap>();
            tap.skeleton = skeleton;
            tap.animationToLaunch = "dance";
            tap.idleAnimation = "idle";
            Vector3 tappedAt = Vector3.zero;
            tap.OnTappedCallback = (t, pos) => tappedAt = pos;
            Engine.Step();

            // The tap at world x 0.2 falls inside the crab's circle collider at the origin. The
            // callback receives a world position, so tappedAt.x is about 0.2.
            Pointer.Tap(Screen(0.2f, 0f));

            Assert.Equal("dance", skeleton.AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal(0.2f, tappedAt.x, 2);
            // After 1.2 seconds the dance has ended and the idle animation is playing.
            Engine.Run(1.2f);
            Assert.Equal("idle", skeleton.AnimationState.GetCurrent(0).Animation.Name);
        }

        [Fact]
        public void ObjectWithoutSkeletonRemovesItsTapComponent()
        {
            StartWithCamera();
            // Without a SkeletonAnimation on its object, the tap component is destroyed within two
            // frames; Unity's == reports it as null.
            var tap = new GameObject("Rock").AddComponent<LaunchAnimationOnTap>();
            Engine.Step(2);
            Assert.True(tap == null);
        }

        [Fact]
        public void DraggedObjectFollowsTheFingerAndFallsWhenReleased()
        {
            StartWithCamera();
            var go = new GameObject("Shell");
            // The finger moves 2 in x and 1 in y (ten steps of 0.2 and 0.1). The expected end
            // position (4, 1, 3) shows the object follows that travel and keeps its z.
            go.transform.position = new Vector3(2f, 0f, 3f);
            go.AddComponent<BoxCollider2D>();
            var body = go.AddComponent<Rigidbody2D>();
            // The body starts kinematic; with fallOnFinishedTouch, release switches it to Dynamic.
            body.bodyType = RigidbodyType2D.Kinematic;
            var drag = go.AddComponent<DraggableObject>();
            drag.fallOnFinishedTouch = true;
            GameObject ended = null;
            drag.OnDragEndedAction = (obj, vx, vy) => ended = obj;

            Pointer.Down(Screen(2f, 0f));
            // Dragging is only reported three frames after the press.
            Engine.Step(3);
            Assert.True(drag.isDragging);
            for (int i = 1; i <= 10; i++) { Pointer.Move(Screen(2f + 0.2f * i, 0.1f * i)); Engine.Step(); }
            Pointer.Up();
            Engine.Step(2);

            Assert.False(drag.isDragging);
            Assert.True(Vector3.Distance(new Vector3(4f, 1f, 3f), go.transform.position) < 0.01f);
            Assert.Same(go, ended);
            Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        }

        [Fact]
        public void NearerTapTargetWinsOverADraggable()
        {
            StartWithCamera();
            var far = new GameObject("Shell");
            far.transform.position = new Vector3(0.6f, 0f, 0f);
            far.AddComponent<BoxCollider2D>();
            var drag = far.AddComponent<DraggableObject>();
            var near = new GameObject("Crab");
            near.AddComponent<CircleCollider2D>();
            var tap = near.AddComponent<LaunchAnimationOnTap>();
            tap.skeleton = near.AddComponent<SkeletonAnimation>();
            bool tapped = false;
            tap.OnTappedCallback = (t, pos) => tapped = true;
            Engine.Step();

            // The tap at x 0.1 is nearer the crab at the origin than the shell at 0.6. The crab
            // receives the tap and the shell does not start dragging.
            Pointer.Tap(Screen(0.1f, 0f));

            Assert.True(tapped);
            Assert.False(drag.isDragging);
        }

        [Fact]
        public void LongTouchListenerQueuedBeforeStartGetsBeganUpdatedEnded()
        {
            // The listener is added before StartGame and is still called afterwards, so listeners
            // queued before startup are kept.
            var listener = new Listener();
            TouchManager.AddTouchListener(listener);
            StartWithCamera();

            Pointer.Drag(Screen(-3f, 0f), Screen(1f, 0f));

            // The began position carries z -10 rather than 0. Replace normalizes a possible
            // negative zero in the text.
            Assert.Equal("began (-3.0, 0.0, -10.0)", listener.Events[0].Replace("-0.0", "0.0"));
            Assert.Contains("updated", listener.Events);
            // The drag runs from x -3 to 1, so the final event reports a rightward velocity.
            Assert.Equal("ended right", listener.Events[listener.Events.Count - 1]);

            // After removal, the same drag produces no events at all.
            TouchManager.RemoveTouchListener(listener);
            listener.Events.Clear();
            Pointer.Drag(Screen(-3f, 0f), Screen(1f, 0f));
            Assert.Empty(listener.Events);
        }

        [Fact]
        public void NoPassObjectBlocksTheLongTouch()
        {
            var listener = new Listener();
            StartWithCamera();
            TouchManager.AddTouchListener(listener);
            // A collider on an object named NoPass_Panel under the drag start stops the listener
            // from getting any event.
            new GameObject("NoPass_Panel").AddComponent<BoxCollider2D>();
            Engine.Step();

            Pointer.Drag(Screen(0f, 0f), Screen(1f, 0f));

            Assert.Empty(listener.Events);
        }
    }
}
