// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: the owner GameObject, component lookups,
// messages, enabled state. Stand-in hooks (internal virtual) let engine-module components advance once a frame (EngineUpdate)
// and react to their own Awake/OnEnable/OnDisable/OnDestroy (EngineAwake/EngineEnable/EngineDisable/EngineDestroy).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnabledCalled;   // OnEnable ran and OnDisable has not yet
        internal bool m_Enabled = true;  // enabled, for the components that have it (Behaviour, Collider)

        internal virtual bool EnabledFlag => true;

        internal void SetEnabled(bool value)
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            if (!ReferenceEquals(m_GameObject, null)) EngineCore.RefreshComponent(this);
        }

        /// <summary>Stand-in hook: called once a frame, after Time advanced and before scripts' Update, while the
        /// GameObject is active in the hierarchy (and, for a Behaviour, enabled).</summary>
        internal virtual void EngineUpdate() { }
        /// <summary>Stand-in hook: called when the component is awoken (its GameObject first becomes active).</summary>
        internal virtual void EngineAwake() { }
        /// <summary>Stand-in hook: called when the component becomes active and enabled (like OnEnable).</summary>
        internal virtual void EngineEnable() { }
        /// <summary>Stand-in hook: called when the component stops being active and enabled (like OnDisable).</summary>
        internal virtual void EngineDisable() { }
        /// <summary>Stand-in hook: called when an awoken component is destroyed (like OnDestroy).</summary>
        internal virtual void EngineDestroy() { }

        internal override string GetNameInternal() => ReferenceEquals(m_GameObject, null) ? (m_Name ?? "") : m_GameObject.name;
        internal override void SetNameInternal(string value)
        {
            if (ReferenceEquals(m_GameObject, null)) m_Name = value; else m_GameObject.name = value;
        }

        /// <summary>
        /// A destroyed component still gives its GameObject here, whereas Unity throws
        /// MissingReferenceException.
        /// </summary>
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_GameObject.GetComponentInChildren(type, false);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        internal override bool EnabledFlag => m_Enabled;
        public bool enabled { get => m_Enabled; set => SetEnabled(value); }

        // As in Unity: true once OnEnable has run (false during Awake, on prefabs and while disabled or inactive).
        public bool isActiveAndEnabled => m_EnabledCalled && !m_Destroyed;
    }
}
