// Stand-in for Unity's UnityEngine.Resources: Load reads data files from the folder "Resources" next to the running
// assembly. A ScriptableObject is filled from "<path>.json" (its serialized fields by name; a string in an Object field is
// loaded as a resource path); a TextAsset comes from .txt/.csv/.json/.bytes. Missing file => null. Loads are cached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md" };

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type want = systemTypeInstance ?? typeof(Object);
            string rel = path.Replace('\\', '/').TrimStart('/');
            string key = rel.ToLowerInvariant() + "|" + want.FullName;
            if (s_Cache.TryGetValue(key, out Object cached) && Object.IsAlive(cached)) return cached;

            Object result = null;
            try { result = LoadUncached(rel, want); }
            catch (Exception e) { Debug.LogError("Resources.Load('" + path + "'): " + e.Message); }
            if (result != null)
            {
                result.m_IsAsset = true;
                if (string.IsNullOrEmpty(result.m_Name)) result.m_Name = Path.GetFileName(rel);
                s_Cache[key] = result;
            }
            return result;
        }

        static Object LoadUncached(string rel, Type want)
        {
            string basePath = Path.Combine(Root, rel);
            string json = basePath + ".json";
            bool wantsText = typeof(TextAsset).IsAssignableFrom(want);
            if (!wantsText && File.Exists(json) && (want.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(want)))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(json), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    Type t = ResolveType(doc.RootElement, want, rel);
                    if (t != null)
                    {
                        var so = (ScriptableObject)Activator.CreateInstance(t, true);
                        CoreJson.FillObject(so, doc.RootElement, 0);
                        CoreSerializer.ApplyDefaults(so);
                        ScriptableObject.Wake(so);
                        return so;
                    }
                }
            }
            if (wantsText || want == typeof(Object))
            {
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(basePath + ext)) return new TextAsset(File.ReadAllBytes(basePath + ext));
            }
            return null;
        }

        // "$type" in the JSON names the class; otherwise the concrete ScriptableObject type (assignable to want) whose
        // serialized fields cover every JSON property, with the fewest extra fields.
        static Type ResolveType(JsonElement root, Type want, string rel)
        {
            var candidates = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && !t.IsAbstract && !t.ContainsGenericParameters && typeof(ScriptableObject).IsAssignableFrom(t) && want.IsAssignableFrom(t))
                        candidates.Add(t);
            }
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out JsonElement tn) && tn.ValueKind == JsonValueKind.String)
            {
                string n = tn.GetString();
                foreach (Type t in candidates) if (t.FullName == n) return t;
                foreach (Type t in candidates) if (t.Name == n) return t;
                Debug.LogError("Resources.Load('" + rel + "'): no ScriptableObject type named '" + n + "'");
                return null;
            }
            if (!want.IsAbstract && want != typeof(ScriptableObject) && typeof(ScriptableObject).IsAssignableFrom(want)) return want;
            var props = new List<string>();
            if (root.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty p in root.EnumerateObject()) props.Add(p.Name);
            Type best = null;
            int bestExtra = int.MaxValue;
            candidates.Sort((x, y) => string.CompareOrdinal(x.FullName, y.FullName));
            foreach (Type t in candidates)
            {
                FieldInfo[] fields = CoreSerializer.SerializedFields(t);
                bool all = true;
                foreach (string p in props) if (CoreJson.FindField(fields, p) == null) { all = false; break; }
                if (!all) continue;
                int extra = fields.Length - props.Count;
                if (extra < bestExtra) { best = t; bestExtra = extra; }
            }
            if (best == null) Debug.LogError("Resources.Load('" + rel + "'): cannot tell which ScriptableObject type the JSON is (add \"$type\")");
            return best;
        }

        /// <summary>
        /// Nothing is unloaded and s_Cache keeps every loaded object, unlike Unity, which frees
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();

        internal static void ResetAll() { s_Cache.Clear(); }
    }

    // JSON -> serialized fields (internal).
    internal static class CoreJson
    {
        internal static FieldInfo FindField(FieldInfo[] fields, string name)
        {
            foreach (FieldInfo f in fields) if (f.Name == name) return f;
            foreach (FieldInfo f in fields) if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        static FieldInfo[] FieldsFor(Type t)
        {
            FieldInfo[] ser = CoreSerializer.SerializedFields(t);
            if (ser.Length > 0 || !t.IsValueType) return ser;
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public);   // e.g. Vector3 x/y/z
        }

        internal static void FillObject(object target, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            FieldInfo[] fields = FieldsFor(target.GetType());
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                FieldInfo f = FindField(fields, p.Name);
                if (f == null) continue;
                f.SetValue(target, Convert(p.Value, f.FieldType, depth + 1));
            }
        }

        internal static object Convert(JsonElement e, Type t, int depth)
        {
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0)
                       || (e.ValueKind == JsonValueKind.String && bool.TryParse(e.GetString(), out bool b) && b);
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = e.ValueKind == JsonValueKind.String
                    ? double.Parse(e.GetString(), System.Globalization.CultureInfo.InvariantCulture) : e.GetDouble();
                return System.Convert.ChangeType(d, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : null;
            if (depth > CoreSerializer.MaxDepth) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (e.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
                var items = new List<object>();
                foreach (JsonElement x in e.EnumerateArray()) items.Add(Convert(x, et, depth + 1));
                Array arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (CoreSerializer.IsList(t))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, et, depth + 1));
                return list;
            }
            object inst = CoreSerializer.NewInstance(t);
            FillObject(inst, e, depth);
            return inst;
        }
    }
}
