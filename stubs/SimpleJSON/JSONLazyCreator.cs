// Stand-in for SimpleJSON (the game's fork of the small JSON library): JSONLazyCreator, the node read at a key or index that is not there.
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Compares equal to null and reads as ""/0/false. Writing a value through it (Value, As*,
    /// an indexer, Add) creates the node in the parent it was read from, under its key.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        JSONNode m_parent;
        readonly string m_key;
        JSONNode m_created;

        public JSONLazyCreator(JSONNode aParent, string aKey)
        {
            m_parent = aParent;
            m_key = aKey;
        }

        T Create<T>(T aNode) where T : JSONNode
        {
            if (!ReferenceEquals(m_parent, null))
            {
                if (m_key == null)
                    m_parent.Add(aNode);
                else
                    m_parent.Add(m_key, aNode);
                m_parent = null;
            }
            m_created = aNode;
            return aNode;
        }

        JSONClass CreatedClass
        {
            get { return m_created as JSONClass ?? Create(new JSONClass()); }
        }

        JSONArray CreatedArray
        {
            get { return m_created as JSONArray ?? Create(new JSONArray()); }
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null); }
            set { CreatedArray.Add(value); }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { CreatedClass.Add(aKey, value); }
        }

        public override void Add(JSONNode aItem)
        {
            CreatedArray.Add(aItem);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null)
                CreatedArray.Add(aItem);
            else
                CreatedClass.Add(aKey, aItem);
        }

        internal override void Assign(JSONData aData)
        {
            JSONData data = m_created as JSONData;
            if (!ReferenceEquals(data, null))
                data.Assign(aData);
            else
                Create(aData);
        }

        /// <summary>Inside a written container it stands as null.</summary>
        internal override void WriteTo(StringBuilder aSb)
        {
            aSb.Append("null");
        }

        /// <summary>Alone it reads as "".</summary>
        public override string ToString()
        {
            return "";
        }
    }
}
