// Stand-in for UnityEngine (engine core): TextAsset - a data file served by Resources.Load.
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds raw bytes; text decodes them as UTF-8 after skipping a leading byte-order mark.
    /// </summary>
    public class TextAsset : Object
    {
        byte[] m_bytes;

        public TextAsset()
        {
            m_bytes = new byte[0];
        }

        public TextAsset(string text)
        {
            m_bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(string name, byte[] bytes)
        {
            m_name = name;
            m_bytes = bytes;
        }

        public string text
        {
            get
            {
                int start = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, start, m_bytes.Length - start);
            }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
