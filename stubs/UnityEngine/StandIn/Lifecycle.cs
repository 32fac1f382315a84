// Stand-in engine internals: Unity's script messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, ...) called by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Component> all = new List<Component>();
        static int suspendDepth;
        static readonly List<GameObject> pendingWake = new List<GameObject>();

        internal static void Reset() { all.Clear(); suspendDepth = 0; pendingWake.Clear(); }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        // Calls a message on one component; an exception is logged as Unity does and does not stop the frame.
        internal static object Call(Component c, string message, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), message);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // so an Awake or Update written as an iterator runs as one, whereas Unity runs
                // only certain messages, such as Start and the collision and trigger messages, as
                // coroutines.
                if (result is IEnumerator routine && c is MonoBehaviour mb && !c.destroyed) return mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Suspend() => suspendDepth++;
        internal static void Resume()
        {
            if (--suspendDepth > 0) return;
            GameObject[] roots = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (GameObject go in roots) Wake(go);
        }
        internal static bool Suspended => suspendDepth > 0;
        internal static void WakeLater(GameObject go) { if (!go.isAsset) pendingWake.Add(go); }

        internal static void Wake(GameObject go)
        {
            if (go.destroyed || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) WakeComponent(c);
            foreach (Transform child in go.transformComponent.children.ToArray()) Wake(child.gameObject);
        }

        static void WakeComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.EnabledRaw && !c.enableCalled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void DisableComponent(Component c)
        {
            if (!c.enableCalled) return;
            c.enableCalled = false;
            Call(c, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            all.Add(c);
            if (c.gameObject.isAsset) return;
            if (Suspended) { pendingWake.Add(c.gameObject); return; }
            if (c.gameObject.activeInHierarchy) WakeComponent(c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.isAsset || Suspended || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) WakeComponent(b);
            else DisableComponent(b);
        }

        internal static List<(GameObject, bool)> ActiveSnapshot(GameObject go)
        {
            var list = new List<(GameObject, bool)>();
            void Walk(Transform t) { list.Add((t.gameObject, t.gameObject.activeInHierarchy)); foreach (Transform c in t.children) Walk(c); }
            if (go != null) Walk(go.transformComponent);
            return list;
        }

        internal static void ApplyActivation(List<(GameObject, bool)> before)
        {
            foreach ((GameObject go, bool wasActive) in before)
            {
                if (go.destroyed || go.isAsset) continue;
                bool now = go.activeInHierarchy;
                if (now == wasActive) continue;
                if (Suspended) { if (now) pendingWake.Add(go); continue; }
                if (now) foreach (Component c in go.components.ToArray()) WakeComponent(c);
                else
                    foreach (Component c in go.components.ToArray())
                    {
                        DisableComponent(c);
                        if (c is MonoBehaviour mb) Coroutines.Stop(mb, r => true);
                    }
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            var tree = ActiveSnapshot(go);
            foreach ((GameObject g, bool _) in tree)
                foreach (Component c in g.components.ToArray()) DisableComponent(c);
            foreach ((GameObject g, bool _) in tree)
                foreach (Component c in g.components.ToArray())
                {
                    if (c.awoken && !(c is Transform)) { c.awoken = false; Call(c, "OnDestroy"); }
                }
            Transform t = go.transformComponent;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            else Scenes.RemoveRoot(go);
            foreach ((GameObject g, bool _) in tree)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) { Coroutines.Stop(mb, r => true); Invokes.Cancel(mb, null); }
                }
                g.destroyed = true;
            }
            all.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyComponent(Component c)
        {
            DisableComponent(c);
            if (c.awoken) { c.awoken = false; Call(c, "OnDestroy"); }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            all.Remove(c);
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, r => true); Invokes.Cancel(mb, null); }
        }

        static bool Runs(Component c) => !c.destroyed && c is Behaviour b && b.enabled && c.awoken && !c.gameObject.isAsset && c.gameObject.activeInHierarchy;

        internal static void StartAndUpdate()
        {
            Component[] snapshot = all.ToArray();
            foreach (Component c in snapshot)
                if (!c.started && Runs(c)) { c.started = true; Call(c, "Start"); }
            foreach (Component c in snapshot)
                if (c.started && Runs(c)) Call(c, "Update");
        }

        internal static void Broadcast(string message)
        {
            foreach (Component c in all.ToArray())
                if (c.started && Runs(c)) Call(c, message);
        }

        // Sends a physics or other message to every script on the object, enabled or not, as Unity does.
        internal static void Send(GameObject go, string message, object arg)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) Call(c, message, arg);
        }
    }
}
