// Stand-in for Unity's UnityEngine.ScriptableObject: data objects made by CreateInstance (with the serializer's defaults,
// then Awake and OnEnable) or loaded by Resources.Load from JSON.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Create(type);
            if (so != null) Wake(so);
            return so;
        }

        internal static ScriptableObject Create(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("CreateInstance: '" + type + "' is not a concrete ScriptableObject type");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            CoreSerializer.ApplyDefaults(so);
            return so;
        }

        internal static void Wake(ScriptableObject so)
        {
            EngineCore.Call(so, "Awake");
            EngineCore.Call(so, "OnEnable");
        }
    }
}
