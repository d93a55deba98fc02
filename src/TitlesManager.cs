using System.Collections.Generic;

/// <summary>
/// Player titles by id, filled from the collection sheet (items of type Title). Id 0 is "no
/// title".
/// </summary>
public class TitlesManager
{
    /// <summary>
    /// A title: its id and the text shown for it.
    /// </summary>
    public class TitleInfos
    {
        public int ID;
        public string Title;
    }

    private static TitlesManager s_instance;

    private readonly Dictionary<int, TitleInfos> m_titles = new Dictionary<int, TitleInfos>();

    public static TitlesManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new TitlesManager();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Adds a title, or renames it when the sheet is read again.
    /// </summary>
    public void SetTitle(int id, string title)
    {
        TitleInfos infos;
        if (!m_titles.TryGetValue(id, out infos))
        {
            infos = new TitleInfos();
            infos.ID = id;
            m_titles.Add(id, infos);
        }
        infos.Title = title;
    }

    /// <summary>
    /// The title with this id, or null if the sheet has none.
    /// </summary>
    public TitleInfos GetTitle(int id)
    {
        TitleInfos infos;
        m_titles.TryGetValue(id, out infos);
        return infos;
    }

    /// <summary>
    /// The text of a title; empty for no title or an id the sheet has not given.
    /// </summary>
    public string GetTitleText(int id)
    {
        TitleInfos infos = GetTitle(id);
        return infos != null ? infos.Title : string.Empty;
    }
}
