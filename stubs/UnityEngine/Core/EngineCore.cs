// Stand-in for Unity's native engine core (internal): the registry of live objects, the script lifecycle
// (Awake/OnEnable/Start/OnDisable/OnDestroy by reflection, in Unity's order), destruction and object search.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineCore
    {
        internal static readonly List<Object> Objects = new List<Object>();
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> StartQueue = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, double>> PendingDestroys = new List<KeyValuePair<Object, double>>();
        internal static int DeferDepth;     // > 0: no Awake/OnEnable (scene being built, hierarchy being cloned)
        internal static bool InFrame;
        static bool s_NeedsCompact;

        internal static event Action<Exception> ExceptionLogged;

        internal static void Register(Object o)
        {
            Objects.Add(o);
            if (o is GameObject go) GameObjects.Add(go);
        }

        internal static void LogException(Exception e, string where)
        {
            Console.Error.WriteLine("[Exception] " + where + ": " + e);
            ExceptionLogged?.Invoke(e);
        }

        // ---------------- messages by reflection ----------------
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MsgCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMessage(Type t, string name)
        {
            if (!s_MsgCache.TryGetValue(t, out var dict)) { dict = new Dictionary<string, MethodInfo>(); s_MsgCache[t] = dict; }
            if (dict.TryGetValue(name, out var m)) return m;
            m = null;
            for (Type c = t; c != null && c != typeof(MonoBehaviour) && c != typeof(ScriptableObject) && c != typeof(Object); c = c.BaseType)
            {
                m = c.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            dict[name] = m;
            return m;
        }

        // Calls a parameterless message; a returned IEnumerator (e.g. IEnumerator Start) is started as a coroutine.
        internal static void Call(Object target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                // Any parameterless message that returns an IEnumerator is started as a coroutine
                // here, Awake included, whereas in Unity Awake cannot be a coroutine.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception e) { LogException(e, target.GetType().Name + "." + name + " on '" + SafeName(target) + "'"); }
        }

        static string SafeName(Object o) { try { return o.name; } catch { return "?"; } }

        static void Hook(Component c, Action<Component> hook, string what)
        {
            try { hook(c); }
            catch (Exception e) { LogException(e, c.GetType().Name + "." + what); }
        }

        // ---------------- activation ----------------
        internal static bool IsLiveActive(GameObject go)
            => !go.m_Destroyed && !go.m_Dying && !go.m_IsAsset && go.activeInHierarchy;

        // Brings every component of go (and its children) to the state its activation asks for:
        // Awake + OnEnable when active (and enabled), OnDisable (+ coroutines stopped) when not.
        internal static void Refresh(GameObject go)
        {
            if (ReferenceEquals(go, null) || go.m_Destroyed) return;
            Component[] comps = go.m_Components.ToArray();
            foreach (Component c in comps) RefreshComponent(c);
            Transform[] children = go.transform.m_Children.ToArray();
            foreach (Transform t in children)
                if (ReferenceEquals(t.m_Parent, go.transform)) Refresh(t.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c.m_Destroyed || c.m_Dying) return;
            GameObject go = c.m_GameObject;
            bool active = IsLiveActive(go);
            if (active)
            {
                if (DeferDepth > 0) return;
                if (!c.m_Awoken)
                {
                    c.m_Awoken = true;
                    Hook(c, x => x.EngineAwake(), "Awake");
                    if (c is MonoBehaviour) Call(c, "Awake");
                    if (c.m_Destroyed || c.m_Dying || !IsLiveActive(go)) return;
                }
                bool wantEnabled = c.EnabledFlag;
                if (wantEnabled && !c.m_EnabledCalled)
                {
                    c.m_EnabledCalled = true;
                    Hook(c, x => x.EngineEnable(), "OnEnable");
                    if (c is MonoBehaviour mb)
                    {
                        if (!mb.m_Started && !StartQueue.Contains(mb)) StartQueue.Add(mb);
                        Call(c, "OnEnable");
                    }
                }
                else if (!wantEnabled && c.m_EnabledCalled)
                {
                    Disable(c);
                }
            }
            else
            {
                if (c.m_EnabledCalled) Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutinesInternal();
            }
        }

        static void Disable(Component c)
        {
            c.m_EnabledCalled = false;
            Hook(c, x => x.EngineDisable(), "OnDisable");
            if (c is MonoBehaviour) Call(c, "OnDisable");
        }

        // ---------------- Start ----------------
        internal static void RunStarts()
        {
            while (StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = StartQueue.ToArray();
                StartQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Started || mb.m_Destroyed || mb.m_Dying || !mb.m_EnabledCalled) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
        }

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            double due = Time.s_Time + Math.Max(0f, t);
            for (int i = 0; i < PendingDestroys.Count; i++)
            {
                if (ReferenceEquals(PendingDestroys[i].Key, obj))
                {
                    if (due < PendingDestroys[i].Value) PendingDestroys[i] = new KeyValuePair<Object, double>(obj, due);
                    return;
                }
            }
            PendingDestroys.Add(new KeyValuePair<Object, double>(obj, due));
        }

        internal static void ProcessPendingDestroys()
        {
            if (PendingDestroys.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < PendingDestroys.Count; i++)
            {
                if (PendingDestroys[i].Value <= Time.s_Time + 1e-6)
                {
                    due.Add(PendingDestroys[i].Key);
                    PendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj.m_Dying) return;
            s_NeedsCompact = true;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                c.m_Dying = true;
                if (c.m_EnabledCalled) Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutinesInternal();
                if (c.m_Awoken)
                {
                    Hook(c, x => x.EngineDestroy(), "OnDestroy");
                    if (c is MonoBehaviour) Call(c, "OnDestroy");
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                return;
            }
            obj.m_Dying = true;
            if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
            obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject g in all) g.m_Dying = true;
            // OnDisable for everything that was enabled, then OnDestroy for everything that was awoken.
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    c.m_Dying = true;
                    if (c.m_EnabledCalled) Disable(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutinesInternal();
                }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!c.m_Awoken) continue;
                    Hook(c, x => x.EngineDestroy(), "OnDestroy");
                    if (c is MonoBehaviour) Call(c, "OnDestroy");
                }
            Transform p = root.transform.m_Parent;
            if (!ReferenceEquals(p, null)) { p.m_Children.Remove(root.transform); root.transform.m_Parent = null; }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
        }

        internal static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform t in g.transform.m_Children) Collect(t.gameObject, into);
        }

        internal static void Compact()
        {
            if (!s_NeedsCompact) return;
            s_NeedsCompact = false;
            Objects.RemoveAll(o => o.m_Destroyed);
            GameObjects.RemoveAll(o => o.m_Destroyed);
            Components.RemoveAll(o => o.m_Destroyed);
            Behaviours.RemoveAll(o => o.m_Destroyed);
        }

        // ---------------- search ----------------
        static bool Matches(Object o, Type type, bool includeInactive)
        {
            if (o.m_Destroyed || !type.IsInstanceOfType(o)) return false;
            if (o is GameObject g) return !g.m_IsAsset && (includeInactive || g.activeInHierarchy);
            if (o is Component c)
            {
                GameObject cg = c.m_GameObject;
                return !ReferenceEquals(cg, null) && !cg.m_IsAsset && !cg.m_Destroyed && (includeInactive || cg.activeInHierarchy);
            }
            return !o.m_IsAsset;
        }

        internal static Object FindFirst(Type type, bool includeInactive)
        {
            IList src = SourceFor(type);
            for (int i = 0; i < src.Count; i++)
            {
                var o = (Object)src[i];
                if (Matches(o, type, includeInactive)) return o;
            }
            return null;
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            IList src = SourceFor(type);
            for (int i = 0; i < src.Count; i++)
            {
                var o = (Object)src[i];
                if (Matches(o, type, includeInactive)) list.Add(o);
            }
            return list;
        }

        static IList SourceFor(Type type)
        {
            if (typeof(MonoBehaviour).IsAssignableFrom(type)) return Behaviours;
            if (typeof(Component).IsAssignableFrom(type)) return Components;
            if (type == typeof(GameObject)) return GameObjects;
            return Objects;
        }

        // ---------------- reset ----------------
        internal static void DestroyEverything()
        {
            DeferDepth = 0;
            foreach (GameObject g in GameObjects.ToArray())
                if (!g.m_Destroyed && ReferenceEquals(g.transform.m_Parent, null))
                {
                    try { DestroyNow(g); } catch (Exception e) { LogException(e, "Reset"); }
                }
            foreach (GameObject g in GameObjects.ToArray())
                if (!g.m_Destroyed) { try { DestroyNow(g); } catch (Exception e) { LogException(e, "Reset"); } }
            foreach (Object o in Objects)
                if ((o is Component || o is GameObject) && !o.m_Destroyed) o.m_Destroyed = true;
            Objects.Clear();
            GameObjects.Clear();
            Components.Clear();
            Behaviours.Clear();
            StartQueue.Clear();
            PendingDestroys.Clear();
            CoroutineScheduler.Clear();
            s_NeedsCompact = false;
        }
    }
}
