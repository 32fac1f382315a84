// Stand-in for UnityEngine.UI's Selectable, Button and Slider (Unity's UI module is not on this machine): interactable state honouring parent CanvasGroups, clicks and value changes raising their events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        bool interactableValue = true;
        Graphic targetGraphicValue;

        public bool interactable { get => interactableValue; set => interactableValue = value; }
        /// <summary>
        /// Transition, colors and spriteState are only stored, and no tint or sprite swap is ever
        /// shown. Unity applies them as the state changes.
        /// </summary>
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
        public SpriteState spriteState { get; set; }
        public Graphic targetGraphic { get => targetGraphicValue; set => targetGraphicValue = value; }
        public Image image { get => targetGraphicValue as Image; set => targetGraphicValue = value; }

        void Awake()
        {
            if (targetGraphicValue == null) targetGraphicValue = GetComponent<Graphic>();
        }

        // Interactable and no enabled CanvasGroup above (up to one that ignores its parents) turns interaction off.
        public virtual bool IsInteractable()
        {
            if (!interactableValue) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        // A press selects the selectable, as Unity's does (select handlers on the object then run).
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            clicked.Invoke();
        }
    }

    // A horizontal, left-to-right slider: a press or drag sets the value from the pointer's place along its rect.
    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;
        SliderEvent changed = new SliderEvent();

        public SliderEvent onValueChanged { get => changed; set => changed = value; }
        public float minValue { get => min; set { min = value; Set(current, true); } }
        public float maxValue { get => max; set { max = value; Set(current, true); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(current, true); } }
        public float value { get => Clean(current); set => Set(value, true); }

        float Clean(float v)
        {
            v = Mathf.Clamp(v, Mathf.Min(min, max), Mathf.Max(min, max));
            return whole ? Mathf.Round(v) : v;
        }

        void Set(float input, bool notify)
        {
            float v = Clean(input);
            if (current == v) return;
            current = v;
            if (notify) changed.Invoke(v);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            FromPointer(eventData);
        }
        public void OnDrag(PointerEventData eventData) => FromPointer(eventData);

        void FromPointer(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            // The value is measured along the slider's own rect. Unity uses the rect of its handle
            // or fill area.
            Rect r = rt.rect;
            if (r.width <= 0f) return;
            Vector3 local = rt.InverseTransformPoint(eventData.position);
            value = Mathf.Lerp(min, max, Mathf.Clamp01((local.x - r.xMin) / r.width));
        }
    }
}
