// Stand-in for Unity's UnityEngine.Renderer / MeshRenderer (engine module): keeps enabled, materials and
// shadow settings; draws nothing. `material`/`materials` give this renderer's own copies, as in Unity.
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

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_instanced = false; }
        }

        // Unity copies the shared materials the first time `material(s)` is read. A renderer with no
        // material gets a plain default one here (a real mesh always has one).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[] { new Material(Shader.Find("HDRP/Lit")) { name = "Default-Material" } };
                Instance();
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { sharedMaterials = value; m_instanced = true; }
        }

        public void GetMaterials(List<Material> m)
        {
            m.Clear();
            m.AddRange(materials);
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
