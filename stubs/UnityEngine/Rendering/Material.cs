// Stand-in for UnityEngine.Material, Shader and MaterialPropertyBlock (the Unity engine is not on this machine): shader properties kept by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        // Any name is found: the same Shader object for the same name.
        public static Shader Find(string name)
        {
            // Unlike Unity, where Shader.Find returns null for a shader that is not available,
            // here a new Shader is made and kept for any name.
            if (!found.TryGetValue(name, out Shader shader)) found[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        Shader shaderValue;
        internal ShaderValues values = new ShaderValues();

        public Material(Shader shader) { shaderValue = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shaderValue = source.shaderValue;
            name = source.name;
            values.CopyFrom(source.values);
        }
        internal Material(string name) { this.name = name; }
        Material() { }

        public Shader shader { get => shaderValue; set => shaderValue = value; }

        public Color color { get => values.GetColor("_Color", Color.white); set => values.SetVector("_Color", value); }
        public Texture mainTexture { get => values.GetTexture("_MainTex"); set => values.SetTexture("_MainTex", value); }

        public void SetFloat(string name, float value) => values.SetFloat(name, value);
        public float GetFloat(string name) => values.GetFloat(name);
        public void SetColor(string name, Color value) => values.SetVector(name, value);
        public Color GetColor(string name) => values.GetColor(name, new Color(0f, 0f, 0f, 0f));
        public void SetVector(string name, Vector4 value) => values.SetVector(name, value);
        public Vector4 GetVector(string name) => values.GetVector(name);
        public void SetTexture(string name, Texture value) => values.SetTexture(name, value);
        public Texture GetTexture(string name) => values.GetTexture(name);
        public void SetTextureOffset(string name, Vector2 value) => values.Entry(name).offset = value;
        public Vector2 GetTextureOffset(string name) => values.Find(name)?.offset ?? Vector2.zero;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderValues values = new ShaderValues();

        public void SetFloat(string name, float value) => values.SetFloat(name, value);
        public float GetFloat(string name) => values.GetFloat(name);
        public void SetColor(string name, Color value) => values.SetVector(name, value);
        public Color GetColor(string name) => values.GetColor(name, new Color(0f, 0f, 0f, 0f));
        public void SetVector(string name, Vector4 value) => values.SetVector(name, value);
        public Vector4 GetVector(string name) => values.GetVector(name);
        public void SetTexture(string name, Texture value) => values.SetTexture(name, value);
        public Texture GetTexture(string name) => values.GetTexture(name);
    }

    // Shader property values by name, in a list of plain entries so Instantiate copies them. Colours and vectors share one slot, as in Unity.
    internal sealed class ShaderValues
    {
        internal sealed class Value
        {
            public string name;
            public float number;
            public Vector4 vector;
            public Texture texture;
            public Vector2 offset;
            public Vector2 scale = Vector2.one;
            public bool hasVector;
        }

        internal List<Value> entries = new List<Value>();

        internal Value Find(string name) => entries.Find(e => e.name == name);
        internal Value Entry(string name)
        {
            Value e = Find(name);
            if (e == null) entries.Add(e = new Value { name = name });
            return e;
        }

        internal void SetFloat(string name, float value) => Entry(name).number = value;
        internal float GetFloat(string name) => Find(name)?.number ?? 0f;
        internal void SetVector(string name, Vector4 value) { Value e = Entry(name); e.vector = value; e.hasVector = true; }
        internal Vector4 GetVector(string name) => Find(name)?.vector ?? default(Vector4);
        internal Color GetColor(string name, Color unset) { Value e = Find(name); return e != null && e.hasVector ? (Color)e.vector : unset; }
        internal void SetTexture(string name, Texture value) => Entry(name).texture = value;
        internal Texture GetTexture(string name) => Find(name)?.texture;

        internal void CopyFrom(ShaderValues other)
        {
            entries.Clear();
            if (other == null) return;
            foreach (Value e in other.entries)
                entries.Add(new Value { name = e.name, number = e.number, vector = e.vector, texture = e.texture, offset = e.offset, scale = e.scale, hasVector = e.hasVector });
        }
    }
}
