// Stand-in for UnityEngine (engine): Texture, the base of images (size and sampling settings only).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width
        {
            get { return m_width; }
        }

        public virtual int height
        {
            get { return m_height; }
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }
}
