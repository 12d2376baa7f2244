// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Unity's field-based JSON: public fields and [SerializeField] ones; numbers, bools, strings,
    // enums (as ints), arrays, List<T> and nested [Serializable] classes and structs.
    public static class JsonUtility
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions
                {
                    Indented = prettyPrint,
                    IndentSize = 4,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                    WriteObject(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                // Any type is built by its constructor here, even a MonoBehaviour or
                // ScriptableObject, which Unity refuses with an ArgumentException.
                object target = Activator.CreateInstance(type, true);
                ReadObject(doc.RootElement, target);
                return target;
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        private static bool IsNested(Type t)
        {
            // Fields that refer to a UnityEngine.Object fail this test and are left out, whereas
            // Unity writes them as an object holding the instance ID.
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            // Arrays and lists whose elements are themselves arrays or lists pass this test and
            // are written and read here, while Unity's serializer leaves such nested collections
            // out.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSupported(t.GetElementType());
            if (IsList(t)) return IsSupported(t.GetGenericArguments()[0]);
            return IsNested(t);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!IsSupported(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type type, object value)
        {
            if (type == typeof(string)) w.WriteStringValue((string)value ?? string.Empty);
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type == typeof(char)) w.WriteNumberValue((char)value);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float)) w.WriteNumberValue((float)value);
            else if (type == typeof(double)) w.WriteNumberValue((double)value);
            else if (type == typeof(ulong)) w.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) WriteValue(w, element, item);
                w.WriteEndArray();
            }
            else WriteObject(w, value ?? Activator.CreateInstance(type, true));
        }

        private static void ReadObject(JsonElement element, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonElement value;
                if (!IsSupported(f.FieldType) || !element.TryGetProperty(f.Name, out value)) continue;
                try
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
                }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is OverflowException)
                {
                    // A value of the wrong kind leaves the field as it was, as in Unity.
                }
            }
        }

        private static object ReadValue(JsonElement e, Type type, object current)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.Null ? null : e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(type, e.GetString());
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type.IsPrimitive)
            {
                long n;
                object number = e.TryGetInt64(out n) ? n : (object)Math.Round(e.GetDouble());
                return Convert.ChangeType(number, type);
            }
            if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, element, null));
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object target = current ?? Activator.CreateInstance(type, true);
            if (e.ValueKind == JsonValueKind.Object) ReadObject(e, target);
            return target;
        }
    }
}
