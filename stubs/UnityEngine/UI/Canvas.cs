// Stand-in for UnityEngine.Canvas, CanvasGroup and UnityEngine.UI.CanvasScaler (Unity's UI module is not on this machine): values kept; a root overlay canvas covers the screen so UI world positions are screen pixels.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode mode = RenderMode.ScreenSpaceOverlay;
        float scale = 1f;

        public RenderMode renderMode { get => mode; set { mode = value; Fit(); } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public float scaleFactor { get => scale; set { scale = value; Fit(); } }

        void Awake() => Fit();
        void OnEnable() => Fit();
        void Update() => Fit();

        // A root Screen Space - Overlay canvas: sized to the screen (divided by its scale factor), centred at (w/2, h/2).
        void Fit()
        {
            if (mode != RenderMode.ScreenSpaceOverlay || !(transform is RectTransform rt)) return;
            if (rt.parent != null && rt.parent.GetComponentInParent<Canvas>() != null) return;
            float s = scale > 0f ? scale : 1f;
            rt.anchorMinValue = Vector2.zero; rt.anchorMaxValue = Vector2.zero; rt.pivotValue = new Vector2(0.5f, 0.5f);
            rt.sizeDeltaValue = new Vector2(Screen.width / s, Screen.height / s);
            rt.rotation = Quaternion.identity;
            Vector3 ps = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
            if (ps.x != 0f && ps.y != 0f && ps.z != 0f) rt.localScale = new Vector3(s / ps.x, s / ps.y, s / ps.z);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        // The engine holds the alpha within 0 and 1.
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
