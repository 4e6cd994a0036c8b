// Stand-in for Easy Save 3's internal file handling (namespace ES3Internal): one save file as key -> {"__type", "value"} JSON,
// read from / written to disk, plus the in-memory cache of files used by ES3.Location.Cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace ES3Internal
{
    public sealed class ES3File
    {
        static readonly Dictionary<string, ES3File> s_cache = new Dictionary<string, ES3File>();

        readonly string m_fullPath;
        readonly Dictionary<string, (string type, JsonNode value)> m_entries = new Dictionary<string, (string, JsonNode)>();

        ES3File(string fullPath) { m_fullPath = fullPath; }

        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Converters = { new UnityStructConverterFactory() },
        };

        static void Hook()
        {
            UnityEngine.FrameDriver.Resetting -= ClearCache;
            UnityEngine.FrameDriver.Resetting += ClearCache;
        }

        static void ClearCache() => s_cache.Clear();

        // The file to write into: the cached copy (created empty if not cached yet) or the disk file (or a new one).
        internal static ES3File Open(ES3Settings settings, bool cache)
        {
            Hook();
            string path = settings.FullPath;
            if (cache)
            {
                if (!s_cache.TryGetValue(path, out ES3File cached)) s_cache[path] = cached = new ES3File(path);
                return cached;
            }
            return FromDisk(path) ?? new ES3File(path);
        }

        // The file to read from, or null if it does not exist.
        internal static ES3File Read(ES3Settings settings)
        {
            Hook();
            if (settings.location == ES3.Location.Cache) return GetCached(settings.FullPath);
            return FromDisk(settings.FullPath);
        }

        internal static ES3File GetCached(string fullPath)
        {
            s_cache.TryGetValue(fullPath, out ES3File f);
            return f;
        }

        internal static bool IsCached(string fullPath) => s_cache.ContainsKey(fullPath);
        internal static void Uncache(string fullPath) => s_cache.Remove(fullPath);

        static ES3File FromDisk(string fullPath)
        {
            if (!File.Exists(fullPath)) return null;
            var file = new ES3File(fullPath);
            string text = File.ReadAllText(fullPath);
            if (string.IsNullOrWhiteSpace(text)) return file;
            JsonObject root = JsonNode.Parse(text) as JsonObject;
            if (root == null) return file;
            foreach (KeyValuePair<string, JsonNode> kv in root)
            {
                JsonObject entry = kv.Value as JsonObject;
                string type = entry?["__type"]?.GetValue<string>();
                JsonNode value = entry != null && entry.ContainsKey("value") ? entry["value"]?.DeepClone() : kv.Value?.DeepClone();
                file.m_entries[kv.Key] = (type, value);
            }
            return file;
        }

        internal void Write()
        {
            var root = new JsonObject();
            foreach (KeyValuePair<string, (string type, JsonNode value)> kv in m_entries)
                root[kv.Key] = new JsonObject { ["__type"] = kv.Value.type, ["value"] = kv.Value.value?.DeepClone() };
            string dir = Path.GetDirectoryName(m_fullPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(m_fullPath, root.ToJsonString(Json));
        }

        internal bool Has(string key) => m_entries.ContainsKey(key);
        internal bool Remove(string key) => m_entries.Remove(key);

        internal void Set(string key, object value, Type type)
        {
            m_entries[key] = (TypeName(type), JsonSerializer.SerializeToNode(value, type, Json));
        }

        internal T Get<T>(string key)
        {
            JsonNode node = m_entries[key].value;
            if (node == null) return default;
            return node.Deserialize<T>(Json);
        }

        static string TypeName(Type t)
        {
            if (t.IsArray) return TypeName(t.GetElementType()) + "[]";
            if (t.IsGenericType)
            {
                string n = t.GetGenericTypeDefinition().FullName;
                n = n.Substring(0, n.IndexOf('`'));
                return n + "<" + string.Join(",", t.GetGenericArguments().Select(TypeName)) + ">";
            }
            return t.FullName;
        }
    }

    // Unity structs (Vector2/3/4, Quaternion, Color ...) as objects of their public fields only.
    internal sealed class UnityStructConverterFactory : JsonConverterFactory
    {
        public override bool CanConvert(Type t) =>
            t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace == "UnityEngine";

        public override JsonConverter CreateConverter(Type t, JsonSerializerOptions options) =>
            (JsonConverter)Activator.CreateInstance(typeof(UnityStructConverter<>).MakeGenericType(t));
    }

    internal sealed class UnityStructConverter<T> : JsonConverter<T>
    {
        static readonly FieldInfo[] s_fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject) throw new JsonException("Expected an object for " + typeof(T).Name);
            object boxed = default(T);
            while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
            {
                string name = reader.GetString();
                reader.Read();
                FieldInfo f = s_fields.FirstOrDefault(x => x.Name == name);
                if (f == null) { reader.Skip(); continue; }
                f.SetValue(boxed, JsonSerializer.Deserialize(ref reader, f.FieldType, options));
            }
            return (T)boxed;
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in s_fields)
            {
                writer.WritePropertyName(f.Name);
                JsonSerializer.Serialize(writer, f.GetValue(value), f.FieldType, options);
            }
            writer.WriteEndObject();
        }
    }
}
