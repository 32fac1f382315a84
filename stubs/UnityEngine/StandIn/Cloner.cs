// Stand-in engine internals: Object.Instantiate copies an object with its components and children, pointing references into the copy at the clones.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            Lifecycle.Suspend();
            try
            {
                GameObject copy = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, o => map.TryGetValue(o, out Object c) ? c : o);
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldPositionStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
                }
                else { t.localPosition = source.transform.position; t.localRotation = source.transform.rotation; }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                Lifecycle.WakeLater(copy);
            }
            finally { Lifecycle.Resume(); }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            if (source.transform is RectTransform) copy.transform.BecomeRect();
            Transform from = source.transform, to = copy.transform;
            to.localPositionValue = from.localPositionValue; to.localRotationValue = from.localRotationValue; to.localScaleValue = from.localScaleValue;
            if (from is RectTransform) CopyFields(from, to, o => o);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var clone = (Component)Serialization.New(c.GetType());
                clone.Attach(copy);
                if (c is Behaviour b) ((Behaviour)clone).EnabledRaw = b.EnabledRaw;
                copy.components.Add(clone);
                Lifecycle.ComponentAdded(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void CopyFields(object from, object to, Func<Object, Object> remap)
        {
            foreach (FieldInfo f in Serialization.Fields(from.GetType()))
                f.SetValue(to, Serialization.Copy(f.GetValue(from), f.FieldType, remap));
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Serialization.New(original.GetType());
            CopyFields(original, copy, o => o);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
