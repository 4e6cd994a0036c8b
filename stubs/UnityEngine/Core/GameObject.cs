// Stand-in for Unity's UnityEngine.GameObject: active state, tag, layer, scene, components (AddComponent gives the
// serializer's defaults), Find/FindWithTag, SendMessage. Stand-in only: MakeAsset() turns it into a prefab asset.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool m_ActiveSelf = true;
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";
        public GameObject(string name) : this(name, null, true) { }
        public GameObject(string name, params Type[] components) : this(name, components, true) { }

        internal GameObject(string name, Type[] components, bool addTransform)
        {
            m_Name = name;
            m_SceneHandle = SceneManager.CreationHandle;
            bool rect = false;
            if (components != null) foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
            if (addTransform) AttachTransform(rect ? new RectTransform() : new Transform());
            if (components != null)
                foreach (Type t in components)
                    if (t != null && t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal void AttachTransform(Transform t)
        {
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Insert(0, t);
            EngineCore.Components.Add(t);
            EngineCore.RefreshComponent(t);
        }

        public Transform transform => m_Transform;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                // Once m_Destroyed is set this returns false, while Unity throws a
                // MissingReferenceException when a destroyed GameObject is accessed.
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // SetActive on a destroyed object is silently ignored here, while Unity throws a
            // MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            if (before != activeInHierarchy) EngineCore.Refresh(this);
        }

        public string tag
        {
            get => m_Tag;
            // Any non-empty string is stored as the tag, and null or empty becomes "Untagged";
            // Unity throws a UnityException for a tag that is not defined in the Tag Manager.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public Scene scene => new Scene(m_IsAsset ? 0 : m_SceneHandle);

        /// <summary>Stand-in only: marks this GameObject and its children as a prefab asset (not in a scene,
        /// no lifecycle calls, not found by Find*). Call it before adding scripts. Instantiate gives a live copy.</summary>
        public GameObject MakeAsset()
        {
            var all = new List<GameObject>();
            EngineCore.Collect(this, all);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_EnabledCalled) { c.m_EnabledCalled = false; if (c is MonoBehaviour) EngineCore.Call(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) mb.StopAllCoroutinesInternal();
                }
            foreach (GameObject g in all) { g.m_IsAsset = true; g.m_SceneHandle = 0; }
            return this;
        }

        // ---------------- components ----------------
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // This stub throws InvalidOperationException, while Unity throws a
            // MissingReferenceException for a destroyed GameObject.
            if (m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a concrete Component type");
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return m_Transform;
                return ReplaceTransformWithRect();
            }
            if (componentType == typeof(Transform))
            {
                Debug.LogError("A GameObject can only contain one 'Transform' component.");
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
            // DisallowMultipleComponent is not checked, so a second copy of such a component is
            // added; Unity logs an error and returns null instead.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineCore.Components.Add(c);
            if (c is MonoBehaviour mb) EngineCore.Behaviours.Add(mb);
            CoreSerializer.ApplyDefaults(c);
            EngineCore.RefreshComponent(c);
            return c;
        }

        RectTransform ReplaceTransformWithRect()
        {
            Transform old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_Parent = old.m_Parent;
            if (!ReferenceEquals(rt.m_Parent, null))
            {
                int i = rt.m_Parent.m_Children.IndexOf(old);
                rt.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in rt.m_Children) ch.m_Parent = rt;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.localPosition = old.localPosition;
            rt.m_Awoken = old.m_Awoken;
            rt.m_EnabledCalled = old.m_EnabledCalled;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            EngineCore.Components.Add(rt);
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T mine = GetComponent<T>();
            if (mine != null) return mine;
            foreach (Transform ch in m_Transform.m_Children)
            {
                T r = ch.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component mine = GetComponent(type);
            if (mine != null) return mine;
            foreach (Transform ch in m_Transform.m_Children)
            {
                Component r = ch.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (r != null) return r;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            foreach (Transform ch in m_Transform.m_Children) ch.m_GameObject.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                T r = t.m_GameObject.GetComponent<T>();
                if (r != null) return r;
            }
            return default;
        }

        // ---------------- messages ----------------
        public void SendMessage(string methodName) => CoreMessages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => CoreMessages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => CoreMessages.Send(this, methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => CoreMessages.Send(this, methodName, null, false, options);

        // ---------------- find ----------------
        static bool IsFindable(GameObject g) => !g.m_Destroyed && !g.m_IsAsset && g.activeInHierarchy;

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject g in EngineCore.GameObjects.ToArray())
                    if (IsFindable(g) && g.m_Name == name) return g;
                return null;
            }
            bool absolute = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject g in EngineCore.GameObjects.ToArray())
            {
                if (g.m_Destroyed || g.m_IsAsset || g.m_Name != first) continue;
                if (absolute && !ReferenceEquals(g.m_Transform.m_Parent, null)) continue;
                Transform t = string.IsNullOrEmpty(rest) ? g.m_Transform : g.m_Transform.Find(rest);
                if (!ReferenceEquals(t, null) && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineCore.GameObjects.ToArray())
                if (IsFindable(g) && g.m_Tag == tag) return g;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject g in EngineCore.GameObjects.ToArray())
                if (IsFindable(g) && g.m_Tag == tag) list.Add(g);
            return list.ToArray();
        }
    }
}
