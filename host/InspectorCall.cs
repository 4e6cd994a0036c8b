using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// An inspector (persistent) UnityEvent entry as the prefab holds it: on Awake it adds "target.method(arg)" to the
        /// event of the source (Button.onClick, NsEventTrigger.m_onSelect ...). Runtime listeners are not copied by
        /// Instantiate, persistent ones are: this component is, with its references pointing into the copy.
        /// </summary>
        public sealed class InspectorCall : MonoBehaviour
        {
            public enum Arg { None, Int, Bool, Object, String }

            public Component source;
            public string eventName;
            public Component target;
            public string method;
            public Arg argKind;
            public int intArg;
            public bool boolArg;
            public string stringArg;
            public Object objectArg;

            private void Awake()
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                Type st = source.GetType();
                var unityEvent = (UnityEvent)(st.GetProperty(eventName, flags)?.GetValue(source) ?? st.GetField(eventName, flags).GetValue(source));
                Type[] types = argKind == Arg.None ? Type.EmptyTypes : new[] { argKind == Arg.Int ? typeof(int) : argKind == Arg.Bool ? typeof(bool) : argKind == Arg.String ? typeof(string) : objectArg.GetType() };
                object[] args = argKind == Arg.None ? null : new[] { argKind == Arg.Int ? intArg : argKind == Arg.Bool ? boolArg : argKind == Arg.String ? stringArg : (object)objectArg };
                MethodInfo mi = target.GetType().GetMethod(method, flags, null, types, null);
                Component t = target;
                unityEvent.AddListener(() => mi.Invoke(t, args));
            }
        }

        /// <summary>Adds an inspector call "target.method(arg)" to the event of the source.</summary>
        public static void Call(Component source, string eventName, Component target, string method,
            InspectorCall.Arg kind = InspectorCall.Arg.None, int i = 0, bool b = false, Object o = null, string s = null)
        {
            var call = source.gameObject.AddComponent<InspectorCall>();
            call.source = source; call.eventName = eventName; call.target = target; call.method = method;
            call.argKind = kind; call.intArg = i; call.boolArg = b; call.objectArg = o; call.stringArg = s;
        }
    }
}
