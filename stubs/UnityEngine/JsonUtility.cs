// Stands in for UnityEngine.JsonUtility: public and [SerializeField] fields of [Serializable] classes, arrays, enums as numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => Write(obj, obj.GetType()).ToJsonString();

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default(T) : (T)Read(JsonNode.Parse(json), typeof(T));

        /// <summary>
        /// Public fields are always written and read, even those marked [NonSerialized], unlike
        /// Unity, which skips them.
        /// </summary>
        private static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));

        private static JsonNode Write(object value, Type t)
        {
            if (t.IsArray)
            {
                return new JsonArray(((Array)value).Cast<object>().Select(v => Write(v, t.GetElementType())).ToArray());
            }
            if (t == typeof(string) || t.IsValueType)
            {
                return JsonSerializer.SerializeToNode(value ?? "", t);
            }
            JsonObject o = new JsonObject();
            foreach (FieldInfo f in Fields(t))
            {
                o[f.Name] = Write(f.GetValue(value), f.FieldType);
            }
            return o;
        }

        // A class without a parameterless constructor is filled without calling one, as Unity does.
        private static object Read(JsonNode node, Type t)
        {
            if (t.IsArray)
            {
                JsonArray a = node.AsArray();
                Array items = Array.CreateInstance(t.GetElementType(), a.Count);
                for (int i = 0; i < a.Count; i++)
                {
                    items.SetValue(Read(a[i], t.GetElementType()), i);
                }
                return items;
            }
            if (t == typeof(string) || t.IsValueType)
            {
                return node.Deserialize(t);
            }
            object o = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Fields(t).Where(f => node[f.Name] != null))
            {
                f.SetValue(o, Read(node[f.Name], f.FieldType));
            }
            return o;
        }
    }
}
