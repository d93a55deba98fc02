// Stand-in for SimpleJSON (the game's fork of the small JSON library): JSONArray, a JSON array, with the fork's AddBracket and UniqueItem (an array written as an object).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A list of nodes. Items added with a key keep it. The fork's callers build saved objects as
    /// an array with AddBracket and UniqueItem holding one RemoveBracket JSONClass per key
    /// ({key: value} without braces); written, that is the object {"key1":value1,"key2":value2},
    /// and reading such an array by key or through ChildrenDict sees that same object.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly List<JSONNode> m_list = new List<JSONNode>();
        readonly List<string> m_keys = new List<string>();

        /// <summary>
        /// The fork's flag: the array is written between braces instead of square brackets, as an
        /// object whose members are the items (a RemoveBracket JSONClass gives its members, any
        /// other item is written under its key).
        /// </summary>
        public bool AddBracket { get; set; }

        /// <summary>The fork's flag: one item per key; adding under a key already there replaces that item in place.</summary>
        public bool UniqueItem { get; set; }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_list.Count)
                    return new JSONLazyCreator(this, null);
                return m_list[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_list.Count)
                    Add(null, value);
                else
                    m_list[aIndex] = value ?? new JSONData((string)null);
            }
        }

        /// <summary>
        /// Reading by key looks into the object the array is written as (AddBracket); a plain array
        /// has no keys. Writing by key adds the item under that key.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                if (AddBracket && aKey != null)
                {
                    foreach (KeyValuePair<string, JSONNode> member in Members)
                    {
                        if (member.Key == aKey)
                            return member.Value;
                    }
                }
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override int Count
        {
            get { return m_list.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (ReferenceEquals(aItem, null))
                aItem = new JSONData((string)null);
            if (UniqueItem && !string.IsNullOrEmpty(aKey))
            {
                int index = m_keys.IndexOf(aKey);
                if (index >= 0)
                {
                    m_list[index] = aItem;
                    return;
                }
            }
            m_list.Add(aItem);
            m_keys.Add(aKey);
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_list.Count)
                return null;
            JSONNode node = m_list[aIndex];
            m_list.RemoveAt(aIndex);
            m_keys.RemoveAt(aIndex);
            return node;
        }

        public override JSONNode Remove(string aKey)
        {
            int index = aKey == null ? -1 : m_keys.IndexOf(aKey);
            return index < 0 ? null : Remove(index);
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_list.Count; i++)
            {
                if (ReferenceEquals(m_list[i], aNode))
                    return Remove(i);
            }
            return null;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (JSONNode node in m_list.ToArray())
                    yield return node;
            }
        }

        /// <summary>The members of the object an AddBracket array is written as; null for a plain array.</summary>
        public override Dictionary<string, JSONNode> ChildrenDict
        {
            get
            {
                if (!AddBracket)
                    return null;
                Dictionary<string, JSONNode> result = new Dictionary<string, JSONNode>();
                foreach (KeyValuePair<string, JSONNode> member in Members)
                    result[member.Key] = member.Value;
                return result;
            }
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return Childs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The (key, value) pairs the array gives once written between braces.</summary>
        IEnumerable<KeyValuePair<string, JSONNode>> Members
        {
            get
            {
                for (int i = 0; i < m_list.Count; i++)
                {
                    JSONClass spliced = m_list[i] as JSONClass;
                    if (!ReferenceEquals(spliced, null) && spliced.RemoveBracket)
                    {
                        foreach (KeyValuePair<string, JSONNode> member in spliced.Members)
                            yield return member;
                    }
                    else
                    {
                        yield return new KeyValuePair<string, JSONNode>(m_keys[i] ?? "", m_list[i]);
                    }
                }
            }
        }

        internal override void WriteTo(StringBuilder aSb)
        {
            aSb.Append(AddBracket ? '{' : '[');
            bool first = true;
            for (int i = 0; i < m_list.Count; i++)
            {
                JSONNode item = m_list[i];
                JSONClass spliced = item as JSONClass;
                bool bare = !ReferenceEquals(spliced, null) && spliced.RemoveBracket;
                if (bare && spliced.Count == 0)
                    continue;
                if (!first)
                    aSb.Append(',');
                first = false;
                if (AddBracket && !bare)
                {
                    WriteString(aSb, m_keys[i] ?? "");
                    aSb.Append(':');
                }
                item.WriteTo(aSb);
            }
            aSb.Append(AddBracket ? '}' : ']');
        }
    }
}
