// Stand-in for UnityEngine (engine): Material, a shader and the named properties set on it (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Far less than Unity's Material: no SetInt, keywords, render queue or shader passes.
    /// </summary>
    public class Material : Object
    {
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        /// <summary>The renderer that made this material as its own copy (Renderer.material).</summary>
        internal Renderer m_instanceOwner;

        /// <summary>The placeholder that the engine makes for an asset it does not have (Resources.Load).</summary>
        private Material()
            : this(Shader.Find("Diffuse"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            // Every material starts with a white _Color and an empty _MainTex whatever the shader;
            // in Unity the shader decides which properties exist.
            m_colors["_Color"] = Color.white;
            m_textures["_MainTex"] = null;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            // True for any name stored through SetColor, SetFloat, SetVector or SetTexture; Unity
            // answers from the shader's property list.
            return m_colors.ContainsKey(propertyName) || m_floats.ContainsKey(propertyName)
                || m_vectors.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }

        public float GetFloat(string propertyName)
        {
            float f;
            return m_floats.TryGetValue(propertyName, out f) ? f : 0f;
        }

        public void SetVector(string propertyName, Vector4 vector) { m_vectors[propertyName] = vector; }

        public Vector4 GetVector(string propertyName)
        {
            Vector4 v;
            return m_vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
        }

        public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }

        public Vector2 GetTextureScale(string propertyName)
        {
            Vector2 v;
            return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_colors = new Dictionary<string, Color>(mat.m_colors);
            m_floats = new Dictionary<string, float>(mat.m_floats);
            m_vectors = new Dictionary<string, Vector4>(mat.m_vectors);
            m_textures = new Dictionary<string, Texture>(mat.m_textures);
            m_offsets = new Dictionary<string, Vector2>(mat.m_offsets);
            m_scales = new Dictionary<string, Vector2>(mat.m_scales);
        }
    }
}
