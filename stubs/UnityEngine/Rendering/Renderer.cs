// Stand-in for Unity's UnityEngine.Renderer / MeshRenderer (engine module): keeps enabled, materials and
// shadow settings; draws nothing. `material`/GetMaterials give this renderer's own copies, as in Unity.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        [SerializeField] private Material[] m_Materials = new Material[0];
        [System.NonSerialized] private bool m_instanced;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                // Arrays are never changed in place: a copy made by Instantiate may share them.
                Material[] a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
                a[0] = value;
                m_Materials = a;
            }
        }

        // Unity copies the shared materials the first time `material` or GetMaterials reads them. A renderer with no
        // material gets a plain default one here (a real mesh always has one).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[] { new Material(Shader.Find("HDRP/Lit")) { name = "Default-Material" } };
                Instance();
                return m_Materials[0];
            }
        }

        public void GetMaterials(List<Material> m)
        {
            m.Clear();
            Instance();
            m.AddRange(m_Materials);
        }

        private void Instance()
        {
            if (m_instanced) return;
            m_instanced = true;
            var a = new Material[m_Materials.Length];
            for (int i = 0; i < a.Length; i++)
            {
                Material src = m_Materials[i];
                a[i] = src != null ? new Material(src) { name = src.name + " (Instance)" } : null;
            }
            m_Materials = a;
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
