// Stand-in for UnityEngine.JsonUtility (the Unity engine is not on this machine): Unity's serialized fields through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : ToNode(obj, 0).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return null;
            object target = Serialization.New(type);
            // Malformed text throws System.Text.Json's JsonException here; Unity throws
            // ArgumentException with a parse error.
            Fill(target, JsonNode.Parse(json) as JsonObject);
            return target;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Fill(objectToOverwrite, JsonNode.Parse(json) as JsonObject);

        static JsonNode ToNode(object value, int depth)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
            }
            Type t = value.GetType();
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is IList list)
            {
                var array = new JsonArray();
                foreach (object item in list) array.Add(ToNode(item, depth + 1));
                return array;
            }
            var node = new JsonObject();
            if (depth > 10) return node;
            foreach (FieldInfo f in Serialization.Fields(t)) node[f.Name] = ToNode(f.GetValue(value), depth + 1);
            return node;
        }

        static void Fill(object target, JsonObject node)
        {
            if (node == null) return;
            foreach (FieldInfo f in Serialization.Fields(target.GetType()))
                if (node.TryGetPropertyValue(f.Name, out JsonNode value))
                    f.SetValue(target, Read(value, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonNode node, Type type, object existing)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<long>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            // Data files name an asset by its address; the stand-in's asset store resolves it.
            if (typeof(Object).IsAssignableFrom(type)) return node is JsonValue v && v.TryGetValue(out string address) ? Assets.Resolve(address, type) : existing;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (JsonNode item in node.AsArray()) items.Add(Read(item, element, null));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in items) listCopy.Add(item);
                return listCopy;
            }
            object target = existing ?? Serialization.New(type);
            Fill(target, node as JsonObject);
            return target;
        }
    }
}
