// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Image, RawImage, Text (Unity's UI module is not on this machine): values kept, nothing drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        static Graphic() => StandIn.Engine.OnReset(() => defaultMaterial = null);
        Color colorValue = Color.white;
        Material materialValue;

        public virtual Color color { get => colorValue; set => colorValue = value; }
        // Unset, the shared default UI material, as in Unity.
        public virtual Material material
        {
            get => materialValue != null ? materialValue : defaultMaterial ??= (Material)StandIn.Serialization.New(typeof(Material));
            set => materialValue = value;
        }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    /// <summary>
    /// MaskableGraphic adds nothing to Graphic here, unlike Unity's, which takes part in Mask and
    /// RectMask2D clipping.
    /// </summary>
    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
    }
}
