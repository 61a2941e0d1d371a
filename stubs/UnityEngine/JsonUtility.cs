// Stands in for UnityEngine.JsonUtility: ToJson / FromJson<T> over System.Text.Json, mapping the
// public (and [SerializeField]) fields of [Serializable] classes as Unity's serializer does:
// ints, floats, bools, strings, enums as numbers, arrays, List<>, nested [Serializable] classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms))
                {
                    WriteObject(w, obj, obj.GetType());
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>An empty or null string gives default(T); anything but a JSON object is refused as Unity does.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                return (T)ReadValue(doc.RootElement, typeof(T), null);
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false))
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsSerializableClass(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsSupported(Type t)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSupported(element);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || IsSerializableClass(t);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (!IsSupported(f.FieldType))
                {
                    continue;
                }
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(w, item, element);
                    }
                }
                w.WriteEndArray();
            }
            else if (type == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type == typeof(float))
            {
                w.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                w.WriteNumberValue((double)value);
            }
            else if (type.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else
            {
                // Unity writes a null nested object as one with default fields.
                WriteObject(w, value ?? NewInstance(type), type);
            }
        }

        private static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Reads a JSON value as <paramref name="type"/>; an object fills <paramref name="existing"/> or a new instance.</summary>
        private static object ReadValue(JsonElement e, Type type, object existing)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array)
                {
                    return existing;
                }
                IList items = type.IsArray
                    ? Array.CreateInstance(element, e.GetArrayLength())
                    : (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    object v = ReadValue(item, element, null);
                    if (type.IsArray)
                    {
                        items[i++] = v;
                    }
                    else
                    {
                        items.Add(v);
                    }
                }
                return items;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString()
                    : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True
                    || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(type, e.GetString(), true);
                }
                return Enum.ToObject(type, e.ValueKind == JsonValueKind.Number ? (long)e.GetDouble() : 0L);
            }
            if (type.IsPrimitive)
            {
                double d = e.ValueKind == JsonValueKind.Number ? e.GetDouble()
                    : e.ValueKind == JsonValueKind.True ? 1
                    : e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : 0;
                if (type != typeof(float) && type != typeof(double))
                {
                    long l;
                    d = e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out l) ? l : Math.Truncate(d);
                }
                return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                return existing;
            }
            object obj = existing ?? NewInstance(type);
            foreach (FieldInfo f in SerializedFields(type))
            {
                JsonElement v;
                if (IsSupported(f.FieldType) && e.TryGetProperty(f.Name, out v))
                {
                    f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj)));
                }
            }
            return obj;
        }
    }
}
