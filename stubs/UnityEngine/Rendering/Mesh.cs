// Stand-in for Unity's UnityEngine.Mesh and MeshFilter: a mesh keeps the vertices set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(m_vertices);
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            m_vertices = inVertices != null ? inVertices.ToArray() : new Vector3[0];
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [System.NonSerialized] private bool m_instanced;

        // As in Unity, reading `mesh` gives this filter its own copy of the shared mesh (an empty one if none).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_instanced = true; }
                if (!m_instanced)
                {
                    Mesh src = m_Mesh;
                    m_Mesh = new Mesh { name = src.name + " Instance", vertices = src.vertices };
                    m_instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_instanced = true; }
        }
    }
}
