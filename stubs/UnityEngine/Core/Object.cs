// Stand-in for Unity's UnityEngine.Object: instance ids, fake-null after destruction, Destroy (end of frame, or after a delay),
// Instantiate (deep copy of a hierarchy, references inside the copy remapped), DontDestroyOnLoad, FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        internal int m_InstanceID;
        internal bool m_Destroyed;   // really gone: compares equal to null
        internal bool m_Dying;       // in the middle of being destroyed (no more lifecycle calls)
        internal bool m_IsAsset;     // prefab / loaded asset: no scene, no lifecycle, not found by Find*
        internal string m_Name;

        public Object()
        {
            m_InstanceID = ++s_NextId;
            EngineCore.Register(this);
        }

        // For objects made without running a constructor (copies of types that have no parameterless one).
        internal void RegisterUninitialized()
        {
            m_InstanceID = ++s_NextId;
            EngineCore.Register(this);
        }

        public string name
        {
            get => GetNameInternal();
            set => SetNameInternal(value);
        }

        /// <summary>
        /// Returns the stored name even after the object has been destroyed, whereas Unity throws
        /// when the name of a destroyed object is read.
        /// </summary>
        internal virtual string GetNameInternal() => m_Name ?? "";
        internal virtual void SetNameInternal(string value) { m_Name = value; }

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = ReferenceEquals(lhs, null);
            bool rhsNull = ReferenceEquals(rhs, null);
            if (lhsNull && rhsNull) return true;
            if (rhsNull) return lhs.m_Destroyed;
            if (lhsNull) return rhs.m_Destroyed;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => !CompareBaseObjects(exists, null);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            EngineCore.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component c) go = c.gameObject;
            if (!IsAlive(go)) return;
            if (!ReferenceEquals(go.transform.m_Parent, null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            UnityEngine.SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go);
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original)
            => CoreCloner.Instantiate(original, null, false, false, default, default);
        public static Object Instantiate(Object original, Transform parent)
            => CoreCloner.Instantiate(original, parent, false, false, default, default);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
            => CoreCloner.Instantiate(original, parent, instantiateInWorldSpace, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => CoreCloner.Instantiate(original, null, false, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
            => CoreCloner.Instantiate(original, parent, false, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object
            => (T)CoreCloner.Instantiate(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)CoreCloner.Instantiate(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)CoreCloner.Instantiate(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)CoreCloner.Instantiate(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)CoreCloner.Instantiate(original, parent, false, true, position, rotation);

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)EngineCore.FindFirst(typeof(T), false);

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<Object> all = EngineCore.FindAll(typeof(T), includeInactive);
            T[] result = new T[all.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)all[i];
            return result;
        }
        public static Object[] FindObjectsOfType(Type type) => EngineCore.FindAll(type, false).ToArray();
    }
}
