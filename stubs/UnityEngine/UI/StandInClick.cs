// Stand-in-only helper (not Unity's API): a player's tap or drag on one UI element, sent through the pointer handler interfaces as Unity's input module sends them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class UIClick
    {
        // Presses, releases and clicks on the target: down and up go to the nearest object (the target or a parent) with such a handler,
        // the click to the one with a click handler if it is the pressed one. True when a click handler ran.
        public static bool Click(GameObject target)
        {
            if (!Reachable(target)) return false;
            PointerEventData data = NewData(Centre(target));
            Press(target, data);
            return Release(target, data);
        }

        // Presses at `from`, moves in `steps` frames to `to` (begin drag, drag each step, end drag on the nearest object with a drag handler),
        // and releases. True when a drag handler ran.
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps = 10)
        {
            if (!Reachable(target)) return false;
            PointerEventData data = NewData(from);
            Press(target, data);
            GameObject dragObject = HandlerObject<IDragHandler>(target);
            data.pointerDrag = dragObject;
            bool ran = false;
            if (dragObject != null)
            {
                // The press becomes a drag: a pressed object other than the dragged one is released, and no click follows.
                if (data.pointerPress != null && data.pointerPress != dragObject)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.pointerPress = null;
                }
                data.dragging = true;
                Execute<IBeginDragHandler>(dragObject, h => h.OnBeginDrag(data));
            }
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = from + (to - from) * (i / (float)steps);
                data.delta = next - data.position;
                data.position = next;
                if (dragObject != null) ran |= Execute<IDragHandler>(dragObject, h => h.OnDrag(data));
                Engine.Step();
            }
            data.delta = Vector2.zero;
            if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (dragObject != null) Execute<IEndDragHandler>(dragObject, h => h.OnEndDrag(data));
            data.dragging = false;
            data.pointerPress = data.pointerDrag = null;
            return ran;
        }

        static PointerEventData NewData(Vector2 at) =>
            new PointerEventData(EventSystem.current) { position = at, pressPosition = at, button = PointerEventData.InputButton.Left };

        static void Press(GameObject target, PointerEventData data)
        {
            // A press elsewhere than the selection deselects it; a pressed Selectable then selects itself.
            EventSystem es = EventSystem.current;
            if (es != null && HandlerObject<ISelectHandler>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            GameObject pressed = HandlerObject<IPointerDownHandler>(target);
            if (pressed != null) Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            else pressed = HandlerObject<IPointerClickHandler>(target);
            data.pointerPress = pressed;
        }

        static bool Release(GameObject target, PointerEventData data)
        {
            GameObject pressed = data.pointerPress;
            if (pressed != null) Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            bool clicked = false;
            GameObject clickObject = HandlerObject<IPointerClickHandler>(target);
            if (clickObject != null && clickObject == pressed)
            {
                clicked = Execute<IPointerClickHandler>(clickObject, h => h.OnPointerClick(data));
            }
            data.pointerPress = null;
            return clicked;
        }

        // An inactive element, or one under a CanvasGroup that lets raycasts through, is not hit by a tap.
        static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        // The element's centre in world space, which on a screen-space overlay canvas is its screen position.
        static Vector2 Centre(GameObject target)
        {
            if (!(target.transform is RectTransform rt)) return target.transform.position;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (corners[0] + corners[2]) * 0.5f;
        }

        static bool Sends(object handler) => !(handler is Behaviour b) || b.isActiveAndEnabled;

        // The target or its nearest parent holding an active handler of type T, as Unity's ExecuteEvents.GetEventHandler.
        internal static GameObject HandlerObject<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
                foreach (T h in t.gameObject.GetComponents<T>())
                    if (Sends(h)) return t.gameObject;
            return null;
        }

        // Calls every active handler of type T on the object; an exception is logged, as Unity's ExecuteEvents does. True when one ran.
        internal static bool Execute<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            if (go == null) return false;
            bool ran = false;
            foreach (T h in go.GetComponents<T>())
            {
                if (!Sends(h)) continue;
                ran = true;
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return ran;
        }
    }
}
