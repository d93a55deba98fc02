// Stand-in for SimpleJSON (the game's fork of the small JSON library): JSONNode, the base of every node, with the parser and the conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a JSON tree. Reading a key or an index that is not there gives a node that
    /// compares equal to null and reads as ""/0/false; writing through it creates the value in
    /// its parent.
    /// </summary>
    public class JSONNode
    {
        /// <summary>The name the node is sent under when it is passed as a parameter.</summary>
        public string Name { get; set; }

        /// <summary>A string value is written as it is, without quotes or escapes (it holds JSON text already).</summary>
        public virtual bool DontEscape { get; set; }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { Assign(new JSONData(value)); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            Add(null, aItem);
        }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return aNode;
        }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        /// <summary>The members of an object by key, in order; null for a node that is not an object.</summary>
        public virtual Dictionary<string, JSONNode> ChildrenDict
        {
            get { return null; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public int AsInt
        {
            get
            {
                string s = Value;
                int v;
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                    return v;
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return (int)d;
                return 0;
            }
            set { Assign(new JSONData(value)); }
        }

        public long AsLong
        {
            get
            {
                string s = Value;
                long v;
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                    return v;
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return (long)d;
                return 0;
            }
            set { Assign(new JSONData(value)); }
        }

        public float AsFloat
        {
            get
            {
                float v;
                if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    return v;
                return 0f;
            }
            set { Assign(new JSONData(value)); }
        }

        public double AsDouble
        {
            get
            {
                double v;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    return v;
                return 0.0;
            }
            set { Assign(new JSONData(value)); }
        }

        /// <summary>"true"/"false", a number (non-zero is true), else any non-empty text is true.</summary>
        public bool AsBool
        {
            get
            {
                string s = Value;
                bool v;
                if (bool.TryParse(s, out v))
                    return v;
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return d != 0.0;
                return !string.IsNullOrEmpty(s);
            }
            set { Assign(new JSONData(value)); }
        }

        /// <summary>Gives the node the value of a scalar: a JSONData takes it over, a missing node is created with it.</summary>
        internal virtual void Assign(JSONData aData)
        {
        }

        internal virtual void WriteTo(StringBuilder aSb)
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        /// <summary>A missing node, a JSON null, or no node at all.</summary>
        internal static bool IsNullNode(JSONNode aNode)
        {
            if (ReferenceEquals(aNode, null))
                return true;
            if (aNode is JSONLazyCreator)
                return true;
            JSONData data = aNode as JSONData;
            return !ReferenceEquals(data, null) && data.IsNull;
        }

        #region conversions and comparison

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return IsNullNode(d) ? null : d.Value;
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONData(n);
        }

        public static implicit operator int(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0 : d.AsInt;
        }

        public static implicit operator JSONNode(long n)
        {
            return new JSONData(n);
        }

        public static implicit operator long(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0 : d.AsLong;
        }

        public static implicit operator JSONNode(float n)
        {
            return new JSONData(n);
        }

        public static implicit operator float(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0f : d.AsFloat;
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONData(n);
        }

        public static implicit operator double(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0.0 : d.AsDouble;
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONData(b);
        }

        public static implicit operator bool(JSONNode d)
        {
            return ReferenceEquals(d, null) ? false : d.AsBool;
        }

        /// <summary>
        /// Null, a missing node and a JSON null are all equal to each other; a node compared with a
        /// string is equal when its value is that text (RankingEntry tests a value against "Null");
        /// otherwise nodes are equal only to themselves.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = IsNullNode(a);
            bool bNull = ReferenceEquals(b, null) || (b is JSONNode && IsNullNode((JSONNode)b));
            if (aNull || bNull)
                return aNull && bNull;
            string text = b as string;
            return text != null && a.Value == text;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region writer and parser

        internal static string Escape(string aText)
        {
            StringBuilder sb = new StringBuilder(aText.Length + 2);
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        internal static void WriteString(StringBuilder aSb, string aText)
        {
            aSb.Append('"').Append(Escape(aText ?? "")).Append('"');
        }

        /// <summary>
        /// Parses a JSON text: objects, arrays, strings with escapes, numbers, true/false, null.
        /// Empty text or a top level that is not an object or an array gives null; an unclosed
        /// string or a stray closing bracket throws.
        /// It reads the text as a stream of tokens, as the library always did: a value may be made
        /// of quoted and bare pieces, so the server's answers that hold a saved object inside
        /// quotes without escaping it ("items":"{"id0":{"count":3}}") read as one text value,
        /// {id0:{count:3}}, which parses again as an object (bare keys and values are accepted).
        /// A value with a quoted piece is a string; a bare value is a number, true/false, null,
        /// or else text.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
                return null;
            Stack<JSONNode> stack = new Stack<JSONNode>();
            JSONNode ctx = null;
            JSONNode root = null;
            StringBuilder token = new StringBuilder();
            bool hasToken = false;
            bool tokenQuoted = false;
            string tokenName = null;
            bool quoteMode = false;
            int i = 0;
            while (i < aJSON.Length)
            {
                char c = aJSON[i];
                if (quoteMode)
                {
                    if (c == '"')
                    {
                        quoteMode = false;
                    }
                    else if (c == '\\' && i + 1 < aJSON.Length)
                    {
                        i++;
                        char e = aJSON[i];
                        switch (e)
                        {
                            case 'n': token.Append('\n'); break;
                            case 'r': token.Append('\r'); break;
                            case 't': token.Append('\t'); break;
                            case 'b': token.Append('\b'); break;
                            case 'f': token.Append('\f'); break;
                            case 'u':
                                int code;
                                if (i + 4 < aJSON.Length && int.TryParse(aJSON.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                                {
                                    token.Append((char)code);
                                    i += 4;
                                }
                                else
                                {
                                    token.Append(e);
                                }
                                break;
                            default: token.Append(e); break;
                        }
                    }
                    else
                    {
                        token.Append(c);
                    }
                    i++;
                    continue;
                }
                switch (c)
                {
                    case '{':
                    case '[':
                        JSONNode node = c == '{' ? (JSONNode)new JSONClass() : new JSONArray();
                        if (!ReferenceEquals(ctx, null))
                            ctx.Add(tokenName, node);
                        else if (ReferenceEquals(root, null))
                            root = node;
                        stack.Push(node);
                        ctx = node;
                        tokenName = null;
                        token.Length = 0;
                        hasToken = false;
                        tokenQuoted = false;
                        break;
                    case '}':
                    case ']':
                        if (stack.Count == 0)
                            throw new Exception("JSON Parse: too many closing brackets at " + i);
                        if (hasToken)
                            ctx.Add(tokenName, MakeValue(token.ToString(), tokenQuoted));
                        stack.Pop();
                        ctx = stack.Count > 0 ? stack.Peek() : null;
                        tokenName = null;
                        token.Length = 0;
                        hasToken = false;
                        tokenQuoted = false;
                        break;
                    case ':':
                        tokenName = token.ToString();
                        token.Length = 0;
                        hasToken = false;
                        tokenQuoted = false;
                        break;
                    case ',':
                        if (hasToken && !ReferenceEquals(ctx, null))
                            ctx.Add(tokenName, MakeValue(token.ToString(), tokenQuoted));
                        tokenName = null;
                        token.Length = 0;
                        hasToken = false;
                        tokenQuoted = false;
                        break;
                    case '"':
                        quoteMode = true;
                        hasToken = true;
                        tokenQuoted = true;
                        break;
                    default:
                        if (!char.IsWhiteSpace(c))
                        {
                            token.Append(c);
                            hasToken = true;
                        }
                        break;
                }
                i++;
            }
            if (quoteMode)
                throw new Exception("JSON Parse: Quotation marks seems to be messed up.");
            return root;
        }

        static JSONNode MakeValue(string aToken, bool aQuoted)
        {
            if (aQuoted)
                return new JSONData(aToken);
            switch (aToken)
            {
                case "true": return new JSONData(true);
                case "false": return new JSONData(false);
                case "null": return new JSONData((string)null);
            }
            double d;
            if (double.TryParse(aToken, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsNaN(d) && !double.IsInfinity(d))
                return JSONData.FromNumberText(aToken);
            return new JSONData(aToken);
        }

        #endregion
    }
}
