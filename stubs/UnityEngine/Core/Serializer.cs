// Stand-in for Unity's serializer rules (internal): which fields are serialized, the defaults a new component gets
// (arrays empty, lists new, strings "", [Serializable] class instances created) and copying values for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class CoreSerializer
    {
        internal const int MaxDepth = 10;
        const BindingFlags InstanceDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;

        static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();

        static bool IsStopType(Type t)
            => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
               || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        static bool IsSystemType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.");
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Unity's rule for a field type it can serialize.
        internal static bool IsSerializableType(Type t, bool allowCollection = true)
        {
            // Here every enum and decimal count as serializable, whereas Unity's documented rules
            // take only enums of 32 bits or fewer and do not list decimal.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (IsList(t)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            if (IsSystemType(t) || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.IsAbstract) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        // Serialized fields of t and its bases (below Object/Component/Behaviour/MonoBehaviour/ScriptableObject).
        internal static FieldInfo[] SerializedFields(Type t)
        {
            if (s_SerializedFields.TryGetValue(t, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type c = t; !IsStopType(c); c = c.BaseType)
                foreach (FieldInfo f in c.GetFields(InstanceDeclared))
                    if (IsSerializedField(f)) list.Add(f);
            cached = list.ToArray();
            s_SerializedFields[t] = cached;
            return cached;
        }

        static bool IsPlainSerializableClass(Type t)
            => t.IsClass && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !IsList(t)
               && IsSerializableType(t);

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---------------- defaults ----------------
        internal static void ApplyDefaults(object target) => ApplyDefaults(target, 0);

        static void ApplyDefaults(object target, int depth)
        {
            if (target == null || depth > MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (IsList(ft)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (ft == typeof(string)) f.SetValue(target, "");
                    else if (IsPlainSerializableClass(ft) && depth < MaxDepth)
                    {
                        object inst = NewInstance(ft);
                        ApplyDefaults(inst, depth + 1);
                        f.SetValue(target, inst);
                    }
                }
                else if (IsPlainSerializableClass(ft) || (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Namespace != "UnityEngine"))
                {
                    ApplyDefaults(v, depth + 1);
                    if (ft.IsValueType) f.SetValue(target, v);
                }
            }
        }

        // ---------------- copying (Instantiate) ----------------
        // Copies the state of src into dst: for the game's types the serialized fields (Unity's rule), for stand-in types
        // (this assembly: engine state) every instance field except [NonSerialized] ones.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type c = src.GetType(); !IsStopType(c); c = c.BaseType)
            {
                bool engine = c.Assembly == StubAssembly;
                foreach (FieldInfo f in c.GetFields(InstanceDeclared))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!engine && !IsSerializedField(f)) continue;
                    if (f.IsInitOnly && !engine) continue;
                    object v = f.GetValue(src);
                    f.SetValue(dst, CopyValue(v, map, depth, engine));
                }
            }
        }

        internal static object CopyValue(object v, Dictionary<object, object> map, int depth, bool engine)
        {
            // A null value stays null in the copy, whereas Unity's serializer has no null for a
            // [Serializable] class field and gives the clone a new instance there.
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object uo) return map != null && map.TryGetValue(uo, out object m) ? m : uo;
            if (v is Delegate) return v;
            if (depth >= MaxDepth) return v;
            if (v is Array arr)
            {
                if (arr.Rank != 1) return arr.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, engine), i);
                return copy;
            }
            if (t.IsGenericType)
            {
                Type gd = t.GetGenericTypeDefinition();
                if (gd == typeof(List<>) || gd == typeof(HashSet<>) || gd == typeof(Queue<>) || gd == typeof(LinkedList<>))
                {
                    var list = (IEnumerable)v;
                    var items = new List<object>();
                    foreach (object o in list) items.Add(CopyValue(o, map, depth + 1, engine));
                    object result = Activator.CreateInstance(t);
                    MethodInfo add = t.GetMethod(gd == typeof(Queue<>) ? "Enqueue" : gd == typeof(LinkedList<>) ? "AddLast" : "Add",
                        new[] { t.GetGenericArguments()[0] });
                    foreach (object o in items) add.Invoke(result, new[] { o });
                    return result;
                }
                if (gd == typeof(Dictionary<,>))
                {
                    var dict = (IDictionary)v;
                    var result = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry e in dict)
                        result[CopyValue(e.Key, map, depth + 1, engine)] = CopyValue(e.Value, map, depth + 1, engine);
                    return result;
                }
            }
            if (IsSystemType(t)) return v;
            bool copyable = t.IsDefined(typeof(SerializableAttribute), false) || (engine && t.Assembly == StubAssembly);
            if (t.IsValueType)
            {
                if (!copyable && t.Namespace != "UnityEngine") return v;
                object boxed = v;   // already a boxed copy
                CopyFieldsOfPlain(v, boxed, map, depth + 1, t.Assembly == StubAssembly);
                return boxed;
            }
            if (!copyable || t.IsAbstract) return v;
            object inst = NewInstance(t);
            CopyFieldsOfPlain(v, inst, map, depth + 1, t.Assembly == StubAssembly);
            return inst;
        }

        static void CopyFieldsOfPlain(object src, object dst, Dictionary<object, object> map, int depth, bool engine)
        {
            for (Type c = src.GetType(); c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
                foreach (FieldInfo f in c.GetFields(InstanceDeclared))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsNotSerialized) continue;
                    bool eng = engine || c.Assembly == StubAssembly;
                    if (!eng && !IsSerializedField(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth, eng));
                }
        }
    }
}
