using System;
using System.Reflection;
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

        // The scene's main camera: tagged "MainCamera", 10 units in front of the plane, at the given orthographic size.
        public static Camera SceneCamera(float size, string name = "Main Camera")
        {
            GameObject go = Object(name);
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographicSize = size;
            return camera;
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
    
        /// <summary>
        /// Gives every empty serialized reference of a game component (and of its nested serializable
        /// data) a child object of the referenced engine type, as the prefab's children would be:
        /// objects, transforms and UI parts. Game components are made by the scene builders.
        /// </summary>
        public static T Wire<T>(T component) where T : Component
        {
            WireFields(component, component.transform, 0);
            return component;
        }

        static void WireFields(object target, Transform parent, int depth)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(all | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object value = f.GetValue(target);
                    Type type = f.FieldType;
                    if (value == null || (value is UnityEngine.Object o && o == null))
                    {
                        UnityEngine.Object made = Make(type, f.Name, parent);
                        if (made != null) f.SetValue(target, made);
                    }
                    else if (depth < 3 && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(value is UnityEngine.Object))
                        WireFields(value, parent, depth + 1);
                }
        }

        static UnityEngine.Object Make(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject)) return parent is RectTransform ? Rect(name, parent).gameObject : Object(name, parent);
            if (type == typeof(Transform)) return Object(name, parent).transform;
            if (type == typeof(RectTransform)) return Rect(name, parent);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.Assembly != typeof(Button).Assembly) return null;
            if (type == typeof(Button)) return Button(name, parent, "");
            if (type == typeof(ScrollRect))
            {
                var scroll = Rect(name, parent).gameObject.AddComponent<ScrollRect>();
                scroll.content = Rect("Content", scroll.transform);
                return scroll;
            }
            return Rect(name, parent).gameObject.AddComponent(type);
        }
    }
}
