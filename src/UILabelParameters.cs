using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Fills the bracketed fields of its label's text ("[NAME]", "[0]"...) with Parameters, in
/// order: the first field takes the first parameter, and so on. The label's text is taken again
/// whenever it is given a new one, and the fields are filled again whenever Parameters change.
/// </summary>
public class UILabelParameters : MonoBehaviour
{
    public List<string> Parameters = new List<string>();

    private UILabel m_label;
    /// <summary>
    /// Text the label was given, before the fields were filled.
    /// </summary>
    private string m_sourceText;
    /// <summary>
    /// Text written to the label last time.
    /// </summary>
    private string m_shownText;
    private string m_shownParameters;

    /// <summary>
    /// text with its bracketed fields filled by parameters in order; fields beyond the
    /// parameters stay as they are.
    /// </summary>
    public static string GetParameterText(string text, List<string> parameters)
    {
        if (string.IsNullOrEmpty(text) || parameters == null || parameters.Count == 0)
        {
            return text;
        }

        StringBuilder result = new StringBuilder();
        int next = 0;
        int index = 0;
        while (index < text.Length)
        {
            int open = text.IndexOf('[', index);
            int close = open < 0 ? -1 : text.IndexOf(']', open + 1);
            if (open < 0 || close < 0 || next >= parameters.Count)
            {
                result.Append(text, index, text.Length - index);
                break;
            }
            result.Append(text, index, open - index);
            result.Append(parameters[next]);
            ++next;
            index = close + 1;
        }
        return result.ToString();
    }

    private void LateUpdate()
    {
        if (m_label == null)
        {
            m_label = GetComponent<UILabel>();
            if (m_label == null)
            {
                return;
            }
        }

        string original = m_label.OriginalText;
        if (original != m_shownText)
        {
            m_sourceText = original;
        }
        string parameters = Parameters == null ? string.Empty : string.Join("\n", Parameters.ToArray());
        if (original == m_shownText && parameters == m_shownParameters)
        {
            return;
        }
        if (string.IsNullOrEmpty(m_sourceText))
        {
            return;
        }

        // The source is localized here, so the filled text is written as it is.
        bool localized = m_label.LocalisationAvailable;
        string text = localized ? Localization.instance.Get(m_sourceText) : m_sourceText;
        text = GetParameterText(text, Parameters);
        m_label.LocalisationAvailable = false;
        m_label.text = text;
        m_label.LocalisationAvailable = localized;
        m_shownText = m_label.OriginalText;
        m_shownParameters = parameters;
    }
}
