using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Builds what a Unity prefab or scene would hold: a component whose serialized engine references are
    /// all set, each to a child object carrying the referenced component (or a blank asset). References to
    /// the game's own scripts are set by the scene builders.
    /// </summary>
    public static class Prefab
    {
        static readonly Assembly Game = typeof(GameManager).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Abstract engine types and the concrete one a prefab would hold.
        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            { typeof(Graphic), typeof(Image) }, { typeof(MaskableGraphic), typeof(Image) },
            { typeof(Selectable), typeof(Button) }, { typeof(TMP_Text), typeof(TextMeshProUGUI) },
            { typeof(Collider), typeof(BoxCollider) }, { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(Texture), typeof(Texture2D) }, { typeof(Behaviour), null }, { typeof(MonoBehaviour), null },
            { typeof(Component), null },
        };

        /// <summary>A new GameObject, optionally under a parent.</summary>
        public static GameObject Object(string name, Transform parent = null, string tag = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent) go.transform.SetParent(parent, false);
            if (tag != null) go.tag = tag;
            return go;
        }

        /// <summary>Adds T to the object and sets all its unset serialized references.</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            var c = go.AddComponent<T>();
            Wire(c, go.transform, 0);
            return c;
        }

        /// <summary>Sets a serialized (possibly private) field by name, on the object or one of its base classes.</summary>
        public static void Set(object target, string field, object value)
        {
            Find(target.GetType(), field).SetValue(target, value);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Find(target.GetType(), field).GetValue(target);
        }

        /// <summary>Fills an array field with n wired components on child objects named field[i].</summary>
        public static T[] Array<T>(Component owner, string field, int n) where T : Component
        {
            var items = new T[n];
            for (int i = 0; i < n; i++) items[i] = Add<T>(Object(field + "[" + i + "]", owner.transform));
            Set(owner, field, items);
            return items;
        }

        /// <summary>A blank 1x1 sprite.</summary>
        public static Sprite Sprite() => UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        static FieldInfo Find(Type t, string field)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Fields);
                if (f != null) return f;
            }
            throw new MissingFieldException(field);
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>Sets every unset serialized reference of a game object's fields (recursing into the game's own types).</summary>
        public static void Wire(object target, Transform owner, int depth)
        {
            for (Type t = target.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                {
                    if (!IsSerialized(f) || f.IsDefined(typeof(ReadOnlyAttribute), true)) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(target);
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if ((v as Object) == null)
                        {
                            var made = Make(ft, f.Name, owner, depth);
                            if (made != null) f.SetValue(target, made);
                        }
                    }
                    else if (v != null && ft.Assembly == Game && ft.IsClass && depth < 4)
                    {
                        Wire(v, owner, depth + 1);
                    }
                    else if (v is IList list && depth < 4)
                    {
                        foreach (var item in list)
                            if (item != null && item.GetType().Assembly == Game && item.GetType().IsClass) Wire(item, owner, depth + 1);
                    }
                }
            }
        }

        static Object Make(Type t, string name, Transform owner, int depth)
        {
            if (Concrete.TryGetValue(t, out var c)) t = c;
            if (t == null || t.IsAbstract) return null;
            if (t == typeof(GameObject)) return Object(name, owner);
            if (typeof(Component).IsAssignableFrom(t))
            {
                // The game's own scripts are placed by hand, as a scene or prefab would hold them.
                if (t.Assembly == Game) return null;
                var go = Object(name, owner);
                return t == typeof(Transform) || t == typeof(RectTransform) ? go.transform : go.AddComponent(t);
            }
            if (t == typeof(Sprite)) return Sprite();
            if (t == typeof(AudioClip)) return AudioClip.Create(name, 1f);
            if (t == typeof(Material)) return new Material(Shader.Find("HDRP/Lit"));
            if (t == typeof(Texture2D)) return new Texture2D(1, 1);
            if (t == typeof(RenderTexture)) return new RenderTexture(1, 1, 0);
            if (t == typeof(AudioMixer)) return new AudioMixer();
            if (t == typeof(AudioMixerGroup)) return new AudioMixerGroup();
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
            return null;
        }
    }
}
