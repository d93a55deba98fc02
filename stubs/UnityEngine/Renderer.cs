// Stand-in for UnityEngine (engine): Renderer, a component that would draw its GameObject; holds its materials and flags.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_sharedMaterials = new Material[0];

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>Visible while enabled on an active GameObject (there is no view frustum test here).</summary>
        public bool isVisible
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>A unit box at the transform's position, scaled by its world scale.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 s = t.lossyScale;
                return new Bounds(t.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
            set
            {
                if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
                else m_sharedMaterials = (Material[])m_sharedMaterials.Clone();
                m_sharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_sharedMaterials.Clone(); }
            set { m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>
        /// The renderer's own copy of its first material, made on first use as in Unity (the shared one is left alone).
        /// </summary>
        public Material material
        {
            get
            {
                if (m_sharedMaterials.Length == 0) m_sharedMaterials = new Material[1];
                m_sharedMaterials[0] = OwnCopy(m_sharedMaterials[0]);
                return m_sharedMaterials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                m_sharedMaterials = (Material[])m_sharedMaterials.Clone();
                for (int i = 0; i < m_sharedMaterials.Length; i++) m_sharedMaterials[i] = OwnCopy(m_sharedMaterials[i]);
                return (Material[])m_sharedMaterials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material OwnCopy(Material shared)
        {
            if (shared != null && ReferenceEquals(shared.m_instanceOwner, this)) return shared;
            Material copy = shared != null ? new Material(shared) : new Material(Shader.Find("Diffuse"));
            copy.name = (shared != null ? shared.name : "Default-Diffuse") + " (Instance)";
            copy.m_instanceOwner = this;
            return copy;
        }
    }
}
