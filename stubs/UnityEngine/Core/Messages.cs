// Stand-in for Unity's SendMessage (internal): calls the method of that name (no parameter, or one parameter that
// accepts the value) on every MonoBehaviour of the object (also disabled ones), as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class CoreMessages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] Candidates(Type t, string name)
        {
            if (!s_Cache.TryGetValue(t, out var dict)) { dict = new Dictionary<string, MethodInfo[]>(); s_Cache[t] = dict; }
            if (dict.TryGetValue(name, out var arr)) return arr;
            var list = new List<MethodInfo>();
            for (Type c = t; c != null && c != typeof(MonoBehaviour); c = c.BaseType)
                foreach (MethodInfo m in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
            arr = list.ToArray();
            dict[name] = arr;
            return arr;
        }

        internal static void Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            if (!Object.IsAlive(go)) return;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Pick(Candidates(c.GetType(), methodName), value, hasValue);
                if (m == null) continue;
                received = true;
                object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
                try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }
                catch (Exception e) { EngineCore.LogException(e, "SendMessage " + c.GetType().Name + "." + methodName + " on '" + go.name + "'"); }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static MethodInfo Pick(MethodInfo[] candidates, object value, bool hasValue)
        {
            MethodInfo noArg = null;
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (noArg == null) noArg = m; continue; }
                // One-parameter methods are skipped when no value is sent, and Unity instead logs
                // an error that the function requires a parameter.
                if (!hasValue) continue;
                Type pt = ps[0].ParameterType;
                if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) return m;
            }
            return noArg;
        }
    }
}
