using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Small helpers that make scene objects the way the editor would: a named object under a parent,
    /// UI elements with their RectTransform, and serialized fields set by name.
    /// </summary>
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T component = go.AddComponent<T>();
            foreach (var (field, value) in fields) Engine.Set(component, field, value);
            return component;
        }

        public static RectTransform Rect(string name, Transform parent)
        {
            GameObject go = Object(name, parent);
            return (RectTransform)go.AddComponent<RectTransform>();
        }

        public static Canvas Canvas(string name, Transform parent = null)
        {
            GameObject go = Object(name, parent);
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            return canvas;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            var label = Object(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Button Button(string name, Transform parent, string label = null)
        {
            GameObject go = Object(name, parent);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (label != null) Text("Text", go.transform, label);
            return button;
        }
    }
}
