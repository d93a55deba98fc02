// Stand-in for SimpleJSON (the game's fork of the small JSON library): JSONData, a scalar value (string, number, boolean or null).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Holds a scalar as text with a kind tag that picks how WriteTo writes it: a JSON null as
    /// null, a string quoted and escaped unless DontEscape is set, numbers and booleans bare; a
    /// non-finite float or double is tagged as a string, so it is written quoted.
    /// </summary>
    public class JSONData : JSONNode
    {
        enum Kind
        {
            String,
            Number,
            Bool,
            Null,
        }

        string m_data;
        Kind m_kind;

        /// <summary>A string value; a null string gives a JSON null.</summary>
        public JSONData(string aData)
        {
            m_data = aData;
            m_kind = aData == null ? Kind.Null : Kind.String;
        }

        public JSONData(int aData)
        {
            SetNumber(aData.ToString(CultureInfo.InvariantCulture));
        }

        public JSONData(long aData)
        {
            SetNumber(aData.ToString(CultureInfo.InvariantCulture));
        }

        public JSONData(float aData)
        {
            SetNumber(aData.ToString(CultureInfo.InvariantCulture));
        }

        public JSONData(double aData)
        {
            SetNumber(aData.ToString(CultureInfo.InvariantCulture));
        }

        public JSONData(bool aData)
        {
            m_data = aData ? "true" : "false";
            m_kind = Kind.Bool;
        }

        internal static JSONData FromNumberText(string aText)
        {
            JSONData result = new JSONData(0);
            result.m_data = aText;
            return result;
        }

        void SetNumber(string aText)
        {
            // NaN and infinities have no JSON form: they are kept as text.
            double d;
            bool finite = double.TryParse(aText, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            m_data = aText;
            m_kind = finite ? Kind.Number : Kind.String;
        }

        internal bool IsNull
        {
            get { return m_kind == Kind.Null; }
        }

        /// <summary>The value as text; "" for a JSON null.</summary>
        public override string Value
        {
            get { return m_kind == Kind.Null ? "" : m_data; }
            set
            {
                m_data = value;
                m_kind = value == null ? Kind.Null : Kind.String;
            }
        }

        internal override void Assign(JSONData aData)
        {
            m_data = aData.m_data;
            m_kind = aData.m_kind;
        }

        internal override void WriteTo(StringBuilder aSb)
        {
            switch (m_kind)
            {
                case Kind.Null:
                    aSb.Append("null");
                    break;
                case Kind.String:
                    if (DontEscape)
                        aSb.Append(m_data);
                    else
                        WriteString(aSb, m_data);
                    break;
                default:
                    aSb.Append(m_data);
                    break;
            }
        }
    }
}
