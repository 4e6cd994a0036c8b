// Stand-in for Unity's SRP Core volume framework (UnityEngine.Rendering.Volume, VolumeProfile, VolumeComponent):
// a volume holds a profile of components whose parameters keep what the game sets; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;

        // The parameter fields of this component, in declaration order.
        public IReadOnlyList<VolumeParameter> parameters
        {
            get
            {
                var list = new List<VolumeParameter>();
                for (Type t = GetType(); t != null && t != typeof(VolumeComponent); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(VolumeParameter).IsAssignableFrom(f.FieldType))
                        {
                            var p = (VolumeParameter)f.GetValue(this);
                            if (p != null) list.Add(p);
                        }
                    }
                }
                return list;
            }
        }

        public void SetAllOverridesTo(bool state)
        {
            foreach (VolumeParameter p in parameters) p.SetOverride(state);
        }
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            T c = CreateInstance<T>();
            c.SetAllOverridesTo(overrides);
            components.Add(c);
            return c;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c is T t) { component = t; return true; }
            }
            component = null;
            return false;
        }
    }

    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        public VolumeProfile sharedProfile;

        private VolumeProfile m_InternalProfile;

        // Unity gives the volume its own copy of the shared profile here; the stand-in uses the shared profile
        // itself (or a new empty one), so what a host or test puts in sharedProfile is what the game reads.
        public VolumeProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = sharedProfile != null ? sharedProfile : ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return m_InternalProfile;
            }
        }
    }
}
