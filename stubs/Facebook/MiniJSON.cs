// Stand-in for the Facebook SDK for Unity (sign-in service): Facebook.MiniJSON.Json, a real JSON reader and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
    /// <summary>
    /// Reads JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long (numbers without
    /// fraction or exponent), double, bool and null, and writes such values back as JSON.
    /// </summary>
    public static class Json
    {
        /// <summary>Returns the value read, or null when the text is null or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            Parser parser = new Parser(json);
            try
            {
                parser.SkipWhite();
                object value = parser.ReadValue();
                parser.SkipWhite();
                return parser.AtEnd ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, obj);
            return builder.ToString();
        }

        private sealed class Parser
        {
            private readonly string m_text;
            private int m_pos;

            public Parser(string text)
            {
                m_text = text;
            }

            public bool AtEnd
            {
                get { return m_pos >= m_text.Length; }
            }

            public void SkipWhite()
            {
                while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                {
                    m_pos++;
                }
            }

            private char Peek()
            {
                if (m_pos >= m_text.Length)
                {
                    throw new FormatException("Unexpected end of JSON");
                }
                return m_text[m_pos];
            }

            private void Expect(string word)
            {
                if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) != 0)
                {
                    throw new FormatException("Unexpected token in JSON");
                }
                m_pos += word.Length;
            }

            public object ReadValue()
            {
                char c = Peek();
                switch (c)
                {
                    case '{':
                        return ReadObject();
                    case '[':
                        return ReadArray();
                    case '"':
                        return ReadString();
                    case 't':
                        Expect("true");
                        return true;
                    case 'f':
                        Expect("false");
                        return false;
                    case 'n':
                        Expect("null");
                        return null;
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ReadNumber();
                        }
                        throw new FormatException("Unexpected character in JSON");
                }
            }

            private Dictionary<string, object> ReadObject()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                m_pos++;
                SkipWhite();
                if (Peek() == '}')
                {
                    m_pos++;
                    return result;
                }
                while (true)
                {
                    SkipWhite();
                    if (Peek() != '"')
                    {
                        throw new FormatException("Expected a key in JSON object");
                    }
                    string key = ReadString();
                    SkipWhite();
                    Expect(":");
                    SkipWhite();
                    result[key] = ReadValue();
                    SkipWhite();
                    char c = Peek();
                    m_pos++;
                    if (c == '}')
                    {
                        return result;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' or '}' in JSON object");
                    }
                }
            }

            private List<object> ReadArray()
            {
                List<object> result = new List<object>();
                m_pos++;
                SkipWhite();
                if (Peek() == ']')
                {
                    m_pos++;
                    return result;
                }
                while (true)
                {
                    SkipWhite();
                    result.Add(ReadValue());
                    SkipWhite();
                    char c = Peek();
                    m_pos++;
                    if (c == ']')
                    {
                        return result;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' or ']' in JSON array");
                    }
                }
            }

            private string ReadString()
            {
                StringBuilder builder = new StringBuilder();
                m_pos++;
                while (true)
                {
                    char c = Peek();
                    m_pos++;
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    char escaped = Peek();
                    m_pos++;
                    switch (escaped)
                    {
                        case '"': builder.Append('"'); break;
                        case '\\': builder.Append('\\'); break;
                        case '/': builder.Append('/'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'u':
                            if (m_pos + 4 > m_text.Length)
                            {
                                throw new FormatException("Bad unicode escape in JSON");
                            }
                            int code;
                            if (!int.TryParse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                throw new FormatException("Bad unicode escape in JSON");
                            }
                            builder.Append((char)code);
                            m_pos += 4;
                            break;
                        default:
                            throw new FormatException("Bad escape in JSON string");
                    }
                }
            }

            private object ReadNumber()
            {
                int start = m_pos;
                while (m_pos < m_text.Length && "+-0123456789.eE".IndexOf(m_text[m_pos]) >= 0)
                {
                    m_pos++;
                }
                string token = m_text.Substring(start, m_pos - start);
                long whole;
                if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0
                    && long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                {
                    return whole;
                }
                double number;
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                throw new FormatException("Bad number in JSON");
            }
        }

        private static void WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    builder.Append(':');
                    WriteValue(builder, entry.Value);
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    first = false;
                    WriteValue(builder, item);
                }
                builder.Append(']');
            }
            else if (value is float)
            {
                builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double)
            {
                builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is decimal)
            {
                builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int
                || value is uint || value is long || value is ulong)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(builder, value.ToString());
            }
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
