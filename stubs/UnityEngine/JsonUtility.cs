// Stand-in for UnityEngine's JsonUtility (the engine cannot run here): compact JSON of the public
// instance fields (base class fields first, in declaration order). A null string is written as "",
// a null nested object as an object of default values and a null list as []. Reading creates objects
// without running constructors or field initialisers and fills only the keys present.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, obj.GetType(), 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    return (T)ReadObject(doc.RootElement, typeof(T));
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        // Serialized fields: public, not static, readonly or [NonSerialized], of a supported type.
        static List<FieldInfo> Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out List<FieldInfo> fields)) return fields;
                fields = new List<FieldInfo>();
                if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(ValueType))
                    fields.AddRange(Fields(type.BaseType));
                // Only public fields are taken here, whereas Unity's serializer also writes and
                // reads private fields marked [SerializeField], so such fields are left out of
                // this stub's JSON.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Supported(f.FieldType)) fields.Add(f);
                return fieldCache[type] = fields;
            }
        }

        // T[] and List<T>.
        static Type ElementType(Type type) =>
            type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;

        // Not UnityEngine.Object references, dictionaries, interfaces, delegates or other generics.
        static bool Supported(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            Type element = ElementType(type);
            // Elements are checked with the same rule, so a List<List<int>> or an int[][] passes
            // here and is written as nested JSON arrays, unlike Unity, which does not serialize
            // nested lists or jagged arrays.
            if (element != null) return Supported(element);
            // Any concrete class or struct field is accepted here without a [Serializable]
            // attribute, whereas Unity serializes a nested custom class or struct only when its
            // type has [Serializable].
            return !type.IsArray && !type.IsInterface && !type.IsAbstract && !type.IsGenericType && !type.IsPointer
                && type != typeof(object) && type != typeof(decimal) && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type);
        }

        static void WriteObject(StringBuilder sb, object obj, Type type, int depth)
        {
            sb.Append('{');
            if (depth < MaxDepth)
            {
                bool first = true;
                foreach (FieldInfo f in Fields(type))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, f.Name);
                    sb.Append(':');
                    WriteValue(sb, obj != null ? f.GetValue(obj) : null, f.FieldType, depth + 1);
                }
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type, int depth)
        {
            if (type == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool)) sb.Append(value != null && (bool)value ? "true" : "false");
            else if (type.IsEnum || type == typeof(char)) sb.Append(value == null ? 0 : Convert.ToInt64(value));
            else if (type == typeof(float)) sb.Append(value == null ? "0" : ((float)value).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(double)) sb.Append(value == null ? "0" : ((double)value).ToString(CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) sb.Append(value == null ? "0" : Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (ElementType(type) != null)
            {
                sb.Append('[');
                if (value != null && depth < MaxDepth)
                {
                    bool first = true;
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, item, ElementType(type), depth + 1);
                    }
                }
                sb.Append(']');
            }
            else WriteObject(sb, value, type, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static object ReadObject(JsonElement e, Type type)
        {
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in Fields(type))
                if (e.TryGetProperty(f.Name, out JsonElement value) && TryRead(value, f.FieldType, out object v)) f.SetValue(obj, v);
            return obj;
        }

        // False when the JSON value does not fit the type: the field keeps its value.
        static bool TryRead(JsonElement e, Type type, out object result)
        {
            result = null;
            switch (e.ValueKind)
            {
                case JsonValueKind.Null:
                    return !type.IsValueType;
                case JsonValueKind.String:
                    result = e.GetString();
                    return type == typeof(string);
                case JsonValueKind.True:
                case JsonValueKind.False:
                    result = e.GetBoolean();
                    return type == typeof(bool);
                case JsonValueKind.Number:
                    try
                    {
                        if (type.IsEnum) result = Enum.ToObject(type, e.GetInt64());
                        else if (type == typeof(float)) result = e.GetSingle();
                        else if (type == typeof(double)) result = e.GetDouble();
                        else if (type == typeof(char)) result = (char)e.GetInt32();
                        else if (type.IsPrimitive && type != typeof(bool))
                            result = Convert.ChangeType(e.TryGetInt64(out long whole) ? whole : Math.Truncate(e.GetDouble()), type, CultureInfo.InvariantCulture);
                        else return false;
                        return true;
                    }
                    catch (Exception) { return false; }
                case JsonValueKind.Array:
                    Type element = ElementType(type);
                    if (element == null) return false;
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(TryRead(item, element, out object v) ? v : element.IsValueType ? Activator.CreateInstance(element) : null);
                    if (!type.IsArray)
                    {
                        result = list;
                        return true;
                    }
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    result = array;
                    return true;
                case JsonValueKind.Object:
                    if (type.IsPrimitive || type.IsEnum || type == typeof(string) || ElementType(type) != null) return false;
                    result = ReadObject(e, type);
                    return true;
            }
            return false;
        }
    }
}
