// Stand-in for Unity's UnityEngine.MonoBehaviour: scripts whose Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/
// OnDisable/OnDestroy/OnGUI/OnApplicationQuit are called by the frame driver by reflection; coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_Dying || ReferenceEquals(m_GameObject, null) || m_GameObject.m_IsAsset || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, null);
            m_Coroutines.Add(co);
            CoroutineScheduler.Start(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = null;
            for (Type t = GetType(); t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == methodName && typeof(IEnumerator).IsAssignableFrom(mi.ReturnType) && mi.GetParameters().Length <= 1) { m = mi; break; }
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            var routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            Coroutine co = StartCoroutine(routine);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in m_Coroutines.ToArray())
                if (ReferenceEquals(co.m_Root, routine)) CoroutineScheduler.Stop(co);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || !ReferenceEquals(routine.m_Owner, this)) return;
            CoroutineScheduler.Stop(routine);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in m_Coroutines.ToArray())
                if (co.m_MethodName == methodName) CoroutineScheduler.Stop(co);
        }

        internal void StopAllCoroutinesInternal()
        {
            if (m_Coroutines.Count == 0) return;
            foreach (Coroutine co in m_Coroutines.ToArray()) CoroutineScheduler.Stop(co);
        }
    }
}
