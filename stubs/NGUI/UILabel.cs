// Stand-in for NGUI (UI toolkit): UILabel, a text widget; text set on it is looked up as a localization key unless LocalisationAvailable is off.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
    }

    public UIFont font;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    /// <summary>
    /// While true, text given to the label is treated as a localization key: the label shows
    /// the current language's text for it (the key itself when there is none). Turned off for
    /// names and numbers that must be shown as they are.
    /// </summary>
    public bool LocalisationAvailable = true;

    string m_text = "";
    string m_originalText;

    /// <summary>
    /// The text shown. Setting it keeps the given string as OriginalText and shows its
    /// localized text (see LocalisationAvailable).
    /// </summary>
    public string text
    {
        get { return m_text; }
        set
        {
            m_originalText = value;
            m_text = Localized(value);
        }
    }

    /// <summary>
    /// The source string (key) last given to the label, before localization.
    /// </summary>
    public string OriginalText
    {
        get { return m_originalText; }
        set { text = value; }
    }

    /// <summary>
    /// Sent by Localization when the language changes: the source string is looked up again.
    /// </summary>
    public void OnLocalize(Localization localization)
    {
        if (LocalisationAvailable && !string.IsNullOrEmpty(m_originalText))
            m_text = localization.Get(m_originalText);
    }

    string Localized(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value ?? "";
        if (!LocalisationAvailable)
            return value;
        return Localization.instance.Get(value);
    }
}
