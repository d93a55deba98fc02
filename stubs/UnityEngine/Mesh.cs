// Stand-in for UnityEngine (engine): Mesh, vertex data held as set, with bounds and normals worked out from it.
namespace UnityEngine
{
    /// <summary>
    /// Keeps vertices, normals and triangles as private copies; bounds change only through
    /// RecalculateBounds or the setter, whereas Unity also recomputes them when triangles are
    /// assigned.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private int[] m_triangles = new int[0];

        /// <summary>A copy of the vertices, as in Unity.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_normals.Clone(); }
            set { m_normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public int[] triangles
        {
            get { return (int[])m_triangles.Clone(); }
            set { m_triangles = value != null ? (int[])value.Clone() : new int[0]; }
        }

        /// <summary>
        /// uv is kept and returned without copying, unlike Unity's copies.
        /// </summary>
        public Vector2[] uv { get; set; } = new Vector2[0];

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            for (int i = 1; i < m_vertices.Length; i++) b.Encapsulate(m_vertices[i]);
            bounds = b;
        }

        /// <summary>Each vertex normal is the normalized sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] normals = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                if (a >= normals.Length || b >= normals.Length || c >= normals.Length) continue;
                Vector3 n = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                normals[a] += n;
                normals[b] += n;
                normals[c] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            m_normals = normals;
        }
    }
}
