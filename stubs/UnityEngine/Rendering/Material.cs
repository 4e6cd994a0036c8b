// Stand-in for Unity's UnityEngine.Material and UnityEngine.Shader: a material keeps the properties set on it
// (by name or by Shader.PropertyToID id); a few HDRP/Lit defaults answer unset reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        // Stable ids: the same name always gives the same id within a run.
        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            lock (s_ids)
            {
                int id;
                if (!s_ids.TryGetValue(name, out id))
                {
                    id = s_ids.Count + 1;
                    s_ids.Add(name, id);
                }
                return id;
            }
        }

        // Every shader name is found (one Shader object per name).
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_shaders)
            {
                Shader s;
                if (!s_shaders.TryGetValue(name, out s) || s == null)
                {
                    // Unity's Shader.Find returns null when no shader by that name is available;
                    // this stub makes a new Shader for any non-null name and returns it.
                    s = new Shader();
                    s.name = name;
                    s_shaders[name] = s;
                }
                return s;
            }
        }
    }

    public class Material : Object
    {
        private Dictionary<int, object> m_props = new Dictionary<int, object>();

        /// <summary>
        /// The shader argument is ignored here, so the material keeps no shader; Unity builds the
        /// material's properties from that shader.
        /// </summary>
        public Material(Shader shader) { }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                m_props = new Dictionary<int, object>(source.m_props);
            }
        }

        private static readonly int s_color = Shader.PropertyToID("_Color");
        private static readonly int s_mainTex = Shader.PropertyToID("_MainTex");

        // Values an HDRP/Lit material has before anything is set.
        private static object Default(int id)
        {
            if (id == Shader.PropertyToID("_BaseColor") || id == s_color) return Color.white;
            if (id == Shader.PropertyToID("_EmissiveColor")) return Color.black;
            if (id == Shader.PropertyToID("_SmoothnessRemapMax")) return 1f;
            return null;
        }

        private T Get<T>(int id, T fallback)
        {
            object v;
            if ((m_props.TryGetValue(id, out v) || (v = Default(id)) != null) && v is T) return (T)v;
            return fallback;
        }

        private void Set(int id, object value)
        {
            m_props[id] = value;
        }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(s_mainTex); } set { SetTextureOffset(s_mainTex, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(s_mainTex); } set { SetTextureScale(s_mainTex, value); } }

        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, new Color(0f, 0f, 0f, 0f)); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Set(nameID, value); }

        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get(nameID, 0f); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Set(nameID, value); }

        // Texture offset/scale are kept under "<name>_ST" as Unity does (xy = scale, zw = offset).
        private static int ST(int nameID) { return Shader.PropertyToID("@" + nameID + "_ST"); }
        public Vector2 GetTextureOffset(int nameID) { Vector4 st = Get(ST(nameID), new Vector4(1f, 1f, 0f, 0f)); return new Vector2(st.z, st.w); }
        public void SetTextureOffset(int nameID, Vector2 value) { Vector4 st = Get(ST(nameID), new Vector4(1f, 1f, 0f, 0f)); Set(ST(nameID), new Vector4(st.x, st.y, value.x, value.y)); }
        public Vector2 GetTextureScale(int nameID) { Vector4 st = Get(ST(nameID), new Vector4(1f, 1f, 0f, 0f)); return new Vector2(st.x, st.y); }
        public void SetTextureScale(int nameID, Vector2 value) { Vector4 st = Get(ST(nameID), new Vector4(1f, 1f, 0f, 0f)); Set(ST(nameID), new Vector4(value.x, value.y, st.z, st.w)); }
    }
}
