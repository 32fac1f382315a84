// Stand-in for UnityEngine.GameObject (the Unity engine is not on this machine): components, active state, tags, layers, find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal SceneData sceneData;   // kept on root objects; children read their root's
        internal bool isAsset;          // a prefab or asset template: never woken, never in a scene

        /// <summary>
        /// Any int is accepted and stored here, whereas Unity only takes a layer from 0 to 31 and
        /// reports an error for any other value.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transformComponent = new Transform();
            transformComponent.Attach(this);
            components.Add(transformComponent);
            Scenes.Place(this);
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transformComponent.root.gameObject.sceneData);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var before = Lifecycle.ActiveSnapshot(this);
            activeSelfValue = value;
            Lifecycle.ApplyActivation(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transformComponent is RectTransform)) transformComponent.BecomeRect();
                return transformComponent;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Serialization.FillDefaults(c);
            c.Attach(this);
            components.Add(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }
        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transformComponent.children.ToArray())
                CollectInChildren(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = transformComponent; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        public bool CompareTag(string other) => tag == other;

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string first = name.TrimStart('/').Split('/')[0];
                foreach (GameObject root in Scenes.AllSceneObjects().Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(name.TrimStart('/').Substring(first.Length).TrimStart('/'));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Scenes.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined matches nothing in this stub, so this gives an empty array
        /// (and FindGameObjectWithTag gives null), unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Scenes.AllSceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Lifecycle.DestroyGameObject(this);
        }
    }
}
