// Stand-in for SimpleJSON (the game's fork of the small JSON library): JSONClass, a JSON object (members kept in order), with the fork's RemoveBracket and ChildKeyAsInt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        readonly List<string> m_keys = new List<string>();
        readonly Dictionary<string, JSONNode> m_dict = new Dictionary<string, JSONNode>();

        /// <summary>
        /// The fork's flag: the object is written as its members alone, without the braces, so
        /// they are spliced into the enclosing node (a JSONArray with AddBracket).
        /// </summary>
        public bool RemoveBracket { get; set; }

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_keys.Count)
                    return new JSONLazyCreator(this, null);
                return m_dict[m_keys[aIndex]];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_keys.Count)
                    Add(null, value);
                else
                    m_dict[m_keys[aIndex]] = value ?? new JSONData((string)null);
            }
        }

        public override int Count
        {
            get { return m_keys.Count; }
        }

        /// <summary>Adds or replaces the member; with no key the item gets a unique key of its own.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (ReferenceEquals(aItem, null))
                aItem = new JSONData((string)null);
            if (string.IsNullOrEmpty(aKey))
                aKey = Guid.NewGuid().ToString();
            if (!m_dict.ContainsKey(aKey))
                m_keys.Add(aKey);
            m_dict[aKey] = aItem;
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode node;
            if (aKey == null || !m_dict.TryGetValue(aKey, out node))
                return null;
            m_dict.Remove(aKey);
            m_keys.Remove(aKey);
            return node;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_keys.Count)
                return null;
            return Remove(m_keys[aIndex]);
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_keys.Count; i++)
            {
                if (ReferenceEquals(m_dict[m_keys[i]], aNode))
                    return Remove(m_keys[i]);
            }
            return null;
        }

        public bool Has(string aKey)
        {
            return aKey != null && m_dict.ContainsKey(aKey);
        }

        /// <summary>
        /// The fork's helper: the key of the member at that position read as an int (objects keyed
        /// by index, e.g. {"3":120,"5":80}); 0 when there is no such member or the key is not a number.
        /// </summary>
        public int ChildKeyAsInt(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_keys.Count)
                return 0;
            int result;
            int.TryParse(m_keys[aIndex], NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
            return result;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (string key in m_keys.ToArray())
                    yield return m_dict[key];
            }
        }

        public override Dictionary<string, JSONNode> ChildrenDict
        {
            get
            {
                Dictionary<string, JSONNode> result = new Dictionary<string, JSONNode>();
                foreach (string key in m_keys)
                    result[key] = m_dict[key];
                return result;
            }
        }

        internal IEnumerable<KeyValuePair<string, JSONNode>> Members
        {
            get
            {
                foreach (string key in m_keys)
                    yield return new KeyValuePair<string, JSONNode>(key, m_dict[key]);
            }
        }

        internal override void WriteTo(StringBuilder aSb)
        {
            if (!RemoveBracket)
                aSb.Append('{');
            bool first = true;
            foreach (string key in m_keys)
            {
                if (!first)
                    aSb.Append(',');
                first = false;
                WriteString(aSb, key);
                aSb.Append(':');
                m_dict[key].WriteTo(aSb);
            }
            if (!RemoveBracket)
                aSb.Append('}');
        }
    }
}
