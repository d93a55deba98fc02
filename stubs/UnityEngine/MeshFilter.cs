// Stand-in for UnityEngine (engine): MeshFilter, the component holding a GameObject's mesh.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        private Mesh m_sharedMesh;
        private bool m_ownsMesh;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set
            {
                m_sharedMesh = value;
                m_ownsMesh = false;
            }
        }

        /// <summary>The filter's own copy of the mesh, made on first use (an empty mesh when there is none).</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_ownsMesh)
                {
                    Mesh copy = new Mesh();
                    if (m_sharedMesh != null)
                    {
                        copy.name = m_sharedMesh.name + " Instance";
                        copy.vertices = m_sharedMesh.vertices;
                        copy.normals = m_sharedMesh.normals;
                        copy.triangles = m_sharedMesh.triangles;
                        copy.uv = m_sharedMesh.uv;
                        copy.bounds = m_sharedMesh.bounds;
                    }
                    m_sharedMesh = copy;
                    m_ownsMesh = true;
                }
                return m_sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
