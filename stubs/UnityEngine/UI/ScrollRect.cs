// Stand-in for UnityEngine.UI.ScrollRect (Unity's UI module is not on this machine): a drag moves the content on the enabled axes (clamped unless Unrestricted, no inertia) and raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform contentValue, viewportValue;
        ScrollRectEvent changed = new ScrollRectEvent();

        public RectTransform content { get => contentValue; set => contentValue = value; }
        public RectTransform viewport { get => viewportValue; set => viewportValue = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public ScrollRectEvent onValueChanged { get => changed; set => changed = value; }

        public float horizontalNormalizedPosition { get => Normalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => Normalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition { get => new Vector2(Normalized(0), Normalized(1)); set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); } }

        RectTransform View => viewportValue != null ? viewportValue : transform as RectTransform;

        // On one axis (0 = x, 1 = y): the content's and the view's edges in the view's local space.
        void Edges(int axis, out float cMin, out float cMax, out float vMin, out float vMax)
        {
            var corners = new Vector3[4];
            contentValue.GetWorldCorners(corners);
            Vector3 a = View.InverseTransformPoint(corners[0]), b = View.InverseTransformPoint(corners[2]);
            Rect v = View.rect;
            float ca = axis == 0 ? a.x : a.y, cb = axis == 0 ? b.x : b.y;
            cMin = Mathf.Min(ca, cb); cMax = Mathf.Max(ca, cb);
            vMin = axis == 0 ? v.xMin : v.yMin; vMax = axis == 0 ? v.xMax : v.yMax;
        }

        float Normalized(int axis)
        {
            if (contentValue == null) return 0f;
            Edges(axis, out float cMin, out float cMax, out float vMin, out float vMax);
            float room = (cMax - cMin) - (vMax - vMin);
            if (room <= 0f) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / room;
        }

        void SetNormalized(float value, int axis)
        {
            if (contentValue == null) return;
            Edges(axis, out float cMin, out float cMax, out float vMin, out float vMax);
            float wantedMin = vMin - value * ((cMax - cMin) - (vMax - vMin));
            MoveContent(Axis(axis, wantedMin - cMin));
        }

        static Vector3 Axis(int axis, float d) => axis == 0 ? new Vector3(d, 0f, 0f) : new Vector3(0f, d, 0f);

        // Moves the content by a shift given in the view's local space, and reports the new position.
        void MoveContent(Vector3 shiftInView)
        {
            if (shiftInView.x == 0f && shiftInView.y == 0f) return;
            contentValue.position += View.TransformPoint(shiftInView) - View.TransformPoint(Vector3.zero);
            // onValueChanged is raised on every move, so a clamped drag can raise it twice in one
            // event. Unity raises it at most once a frame, from LateUpdate.
            changed.Invoke(normalizedPosition);
        }

        // Keeps the content over the view on each scrolled axis (a smaller content stays at its start edge: left, top).
        void Clamp()
        {
            if (contentValue == null || movementType == MovementType.Unrestricted) return;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical) continue;
                Edges(axis, out float cMin, out float cMax, out float vMin, out float vMax);
                float d = 0f;
                // Here a content smaller than the view goes to its left or top edge whatever its
                // pivot. Unity places it by the content's pivot.
                if (cMax - cMin <= vMax - vMin) d = axis == 0 ? vMin - cMin : vMax - cMax;
                else if (cMin > vMin) d = vMin - cMin;
                else if (cMax < vMax) d = vMax - cMax;
                MoveContent(Axis(axis, d));
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || contentValue == null) return;
            Vector3 a = View.InverseTransformPoint(eventData.position - eventData.delta), b = View.InverseTransformPoint(eventData.position);
            MoveContent(new Vector3(horizontal ? b.x - a.x : 0f, vertical ? b.y - a.y : 0f, 0f));
            if (movementType == MovementType.Clamped) Clamp();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            // A drag may carry Elastic content past the edges, and it snaps straight back here.
            // Unity resists the overshoot during the drag and springs back over time.
            if (movementType == MovementType.Elastic) Clamp();
        }
    }
}
