// Stand-in for UnityEngine.Renderer and MeshRenderer (the Unity engine is not on this machine): keeps sorting, materials, property blocks; bounds from the transform.
using System;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool enabledValue = true;
        string sortingLayer = "Default";
        int sortingOrderValue;
        Material sharedMaterialValue;
        [NonSerialized] bool materialIsOwn;
        [NonSerialized] MaterialPropertyBlock block;
        // Local-space bounds of what the renderer draws, set by other stand-ins that build meshes (Spine, SVG); none means zero size at the position.
        internal Bounds? standInLocalBounds;

        // Renderer is not a Behaviour in Unity, but it has its own enabled switch.
        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public int sortingOrder { get => sortingOrderValue; set => sortingOrderValue = value; }
        public string sortingLayerName { get => sortingLayer; set => sortingLayer = string.IsNullOrEmpty(value) ? "Default" : value; }
        public int sortingLayerID { get => SortingLayer.IdOf(sortingLayer); set => sortingLayer = SortingLayer.NameOf(value); }
        public Rendering.LightProbeUsage lightProbeUsage { get; set; } = Rendering.LightProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get => sharedMaterialValue ??= new Material(DefaultMaterialName);
            set { sharedMaterialValue = value; materialIsOwn = false; }
        }

        // As in Unity: the first read makes this renderer its own copy of the shared material, later reads return that copy.
        public Material material
        {
            get
            {
                if (!materialIsOwn)
                {
                    Material shared = sharedMaterial;
                    sharedMaterialValue = new Material(shared) { name = shared.name + " (Instance)" };
                    materialIsOwn = true;
                }
                return sharedMaterialValue;
            }
            set { sharedMaterialValue = value; materialIsOwn = value != null; }
        }

        internal virtual string DefaultMaterialName => "Default-Material";

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { block = null; return; }
            block ??= new MaterialPropertyBlock();
            block.values.CopyFrom(properties.values);
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest == null) throw new ArgumentNullException(nameof(dest));
            dest.values.CopyFrom(block?.values);
        }

        // World-space axis-aligned box around what the renderer draws.
        public Bounds bounds
        {
            get
            {
                Bounds? local = LocalBounds();
                if (local == null) return new Bounds(transform.position, Vector3.zero);
                return ToWorld(local.Value, transform.localToWorldMatrix);
            }
        }
        internal virtual Bounds? LocalBounds() => standInLocalBounds;

        internal static Bounds ToWorld(Bounds local, Matrix4x4 m)
        {
            Vector3 min = local.min, max = local.max;
            var result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                result.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return result;
        }
    }

    public class MeshRenderer : Renderer { }

    // Only named by the game (a type alias); nothing is drawn.
    public class Mesh : Object { }

    // Sorting layers by name: "Default" is id and value 0, other names get the next number the first time they are used.
    public static class SortingLayer
    {
        static readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string> { "Default" };

        internal static int IdOf(string name)
        {
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
        internal static string NameOf(int id) => id >= 0 && id < names.Count ? names[id] : "Default";

        public static int GetLayerValueFromName(string name) => IdOf(string.IsNullOrEmpty(name) ? "Default" : name);
    }
}
