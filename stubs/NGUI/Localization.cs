// Stand-in for NGUI (UI toolkit): Localization, the key -> text table of the current language, read from a 'key = value' TextAsset.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization s_instance;

    /// <summary>
    /// The language used when none has been chosen and saved yet.
    /// </summary>
    public string startingLanguage = "English";

    /// <summary>
    /// The language files known in advance; a language not among them is looked up with
    /// Resources.Load of its name.
    /// </summary>
    public TextAsset[] languages;

    Dictionary<string, string> m_dictionary = new Dictionary<string, string>();
    string m_language;

    /// <summary>
    /// The Localization of the scene, or a new one (kept across scene loads) if there is none.
    /// </summary>
    public static Localization instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = Object.FindObjectOfType(typeof(Localization)) as Localization;
                if (s_instance == null)
                {
                    GameObject go = new GameObject("_Localization");
                    Object.DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<Localization>();
                }
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Name of the current language. Setting it loads that language's file, saves the choice
    /// in PlayerPrefs ("Language") and sends OnLocalize to every label. The first read picks
    /// the saved language, else startingLanguage.
    /// </summary>
    public string currentLanguage
    {
        get
        {
            if (m_language == null)
                Load(PlayerPrefs.GetString("Language", startingLanguage));
            return m_language;
        }
        set
        {
            if (m_language != value && Load(value))
            {
                PlayerPrefs.SetString("Language", m_language);
                foreach (UILabel label in Object.FindObjectsOfType(typeof(UILabel)))
                    label.OnLocalize(this);
            }
        }
    }

    /// <summary>
    /// The text for the key in the current language, or the key itself when it has none.
    /// </summary>
    public string Get(string key)
    {
        if (m_language == null)
            Load(PlayerPrefs.GetString("Language", startingLanguage));
        string value;
        if (key != null && m_dictionary.TryGetValue(key, out value))
            return value;
        return key;
    }

    /// <summary>
    /// Whether the current language has a text for the key.
    /// </summary>
    public bool Has(string key)
    {
        if (m_language == null)
            Load(PlayerPrefs.GetString("Language", startingLanguage));
        return key != null && m_dictionary.ContainsKey(key);
    }

    void Awake()
    {
        if (s_instance == null)
            s_instance = this;
    }

    void OnDestroy()
    {
        if (s_instance == this)
            s_instance = null;
    }

    bool Load(string language)
    {
        if (string.IsNullOrEmpty(language))
        {
            m_language = "";
            m_dictionary.Clear();
            return true;
        }
        TextAsset asset = null;
        if (languages != null)
        {
            foreach (TextAsset candidate in languages)
            {
                if (candidate != null && candidate.name == language)
                {
                    asset = candidate;
                    break;
                }
            }
        }
        if (asset == null)
            asset = Resources.Load(language, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            if (m_language == null)
                m_language = "";
            return false;
        }
        m_dictionary = Parse(asset.text);
        m_language = language;
        return true;
    }

    /// <summary>
    /// Reads 'key = value' lines. Blank lines, lines starting with // and lines without '=' are
    /// skipped; key and value are trimmed, and a literal \n in a value becomes a line break.
    /// </summary>
    static Dictionary<string, string> Parse(string text)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if (text == null)
            return dictionary;
        foreach (string rawLine in text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("//"))
                continue;
            int equal = line.IndexOf('=');
            if (equal <= 0)
                continue;
            string key = line.Substring(0, equal).Trim();
            string value = line.Substring(equal + 1).Trim().Replace("\\n", "\n");
            dictionary[key] = value;
        }
        return dictionary;
    }
}
