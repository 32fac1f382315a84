// Stand-in engine internals: what an address (Addressables, Resources) holds: an object registered in code, a file under data/, or a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static class Assets
    {
        public static string DataFolder = FindDataFolder();
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, List<Object>> labels = new Dictionary<string, List<Object>>();
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        static Assets() => Engine.OnReset(() => { registered.Clear(); labels.Clear(); loaded.Clear(); });

        static string FindDataFolder()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "data")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                    return Path.Combine(d.FullName, "data");
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }

        public static void Register(string address, Object asset) { registered[address] = asset; loaded.Clear(); }
        public static void RegisterLabel(string label, params Object[] assets)
        {
            if (!labels.TryGetValue(label, out List<Object> list)) labels[label] = list = new List<Object>();
            list.AddRange(assets);
        }
        internal static List<Object> Label(string label) => labels.TryGetValue(label, out List<Object> list) ? list : null;

        // The asset at an address as the asked type, the same instance each time; null when the address holds nothing.
        internal static Object Resolve(string address, Type type)
        {
            if (string.IsNullOrEmpty(address)) return null;
            if (loaded.TryGetValue((address, type), out Object found) && found) return found;
            // Unity's Resources.Load gives null when nothing is stored at the path. Here, an art
            // type that declares StandInPlaceholder gets a blank asset of that type instead, and
            // that blank asset is then cached like a found one.
            Object asset = FromRegistered(address, type) ?? FromFile(address, type) ?? FromPlaceholder(type);
            if (asset != null)
            {
                if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileNameWithoutExtension(address.Split('/').Last());
                loaded[(address, type)] = asset;
            }
            return asset;
        }

        static Object FromRegistered(string address, Type type)
        {
            if (!registered.TryGetValue(address, out Object asset) || !asset) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static Object FromFile(string address, Type type)
        {
            string path = new[] { ".json", ".txt", ".tsv", "" }.Select(ext => Path.Combine(DataFolder, address + ext)).FirstOrDefault(File.Exists);
            if (path == null) return null;
            string text = File.ReadAllText(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(text, so);
                return so;
            }
            return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(text) : null;
        }

        // Art types (images, sprites, audio clips, Spine and SVG assets) declare `internal static Object StandInPlaceholder()`: a blank asset of that type.
        static Object FromPlaceholder(Type type)
        {
            MethodInfo make = type.GetMethod("StandInPlaceholder", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            return (Object)make?.Invoke(null, null);
        }
    }
}
