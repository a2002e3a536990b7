// Stand-in for UnityEngine's JsonUtility, with Unity's rules: public and [SerializeField] fields; a
// nested class only when [Serializable], written as a default object when null; null strings as "",
// null lists and arrays as []; enums as numbers; fields missing from the text keep their defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Serializes objects to JSON text and back by reflection. ToJson walks each serialized field
    /// through WriteObject and WriteValue into a Utf8JsonWriter. FromJson and FromJsonOverwrite
    /// parse the text with JsonDocument, and ReadInto and Read then set each field that the text
    /// names. Where the JSON kind doesn't fit the field's type, the field keeps its current value.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity throws for types derived from MonoBehaviour or ScriptableObject. This stub
            // builds any type through Activator, those included.
            object obj = Activator.CreateInstance(type, true);
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadInto(doc.RootElement, obj);
            }
            return obj;
        }
        public static void FromJsonOverwrite(string json, object target)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) ReadInto(doc.RootElement, target);
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type b = t; b != null && b != typeof(object) && b != typeof(Object); b = b.BaseType) chain.Insert(0, b);
            foreach (Type b in chain)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (SerializedFields.IsSerialized(f)) yield return f;
        }

        static bool Nested(Type t) { return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !IsList(t); }
        static bool IsList(Type t) { return t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static Type Element(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static void WriteObject(Utf8JsonWriter w, object obj, Type t, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (FieldInfo f in Fields(t))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(double)) w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t.IsPrimitive) w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); }
            else if (IsList(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, Element(t), depth + 1);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), t, depth + 1);
        }

        static void ReadInto(JsonElement e, object obj)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
                object current = f.GetValue(obj);
                f.SetValue(obj, Read(v, f.FieldType, current));
            }
        }

        static object Read(JsonElement v, Type t, object current)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Null: return Nested(t) && t.IsValueType ? current : (t == typeof(string) ? null : current);
                case JsonValueKind.String:
                    if (t == typeof(string)) return v.GetString();
                    return current;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return t == typeof(bool) ? v.GetBoolean() : current;
                case JsonValueKind.Number:
                    if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                    if (t == typeof(bool)) return v.GetDouble() != 0;
                    if (t == typeof(float)) return v.GetSingle();
                    if (t == typeof(double)) return v.GetDouble();
                    if (t.IsPrimitive) return Convert.ChangeType(v.TryGetInt64(out long l) ? (object)l : v.GetDouble(), t, CultureInfo.InvariantCulture);
                    return current;
                case JsonValueKind.Array:
                    if (!IsList(t)) return current;
                    Type el = Element(t);
                    var items = new List<object>();
                    foreach (JsonElement item in v.EnumerateArray()) items.Add(Read(item, el, Nested(el) && !typeof(Object).IsAssignableFrom(el) ? Activator.CreateInstance(el, true) : Default(el)));
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(el, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    IList list = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) list.Add(item);
                    return list;
                case JsonValueKind.Object:
                    if (!Nested(t)) return current;
                    object obj = current ?? Activator.CreateInstance(t, true);
                    ReadInto(v, obj);
                    return obj;
            }
            return current;
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }
    }
}
