/**
Panel GUI d'une liste de classement 16 entrées + 1 entrée en dehors de la liste
**/
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;




public class ColorWarRankingPanel : MonoBehaviour 
{

    public List<RankingUIEntryContainer> EntryContainer; // ordonné
    public GameObject OutsidePanel;
    public RankingUIEntryContainer OutsideEntry; // joueur
    public GameObject ComputingText;
    
    private List<RankingEntry> m_Entries;
    private string m_symbolName;
    private int m_myValue;
    private int m_tickValue;
    private int m_tickRank; 

    public void Awake()
    {
        // Appends the sixteen child boards ColorWarRankingBoard_0 to _15 in order, so board i
        // shows list position i + 1; each child must exist.
        for (int j = 0; j < 16; ++j)
        {
            EntryContainer.Add(transform.FindChild("ColorWarRankingBoard_" + j).GetComponent<RankingUIEntryContainer>());
        }
    }
	
    /// <summary>
    /// Builds the display list from a rank-ordered server ladder, adds the player at most once and
    /// passes the result to CreateUIEntries. With values 50, 40, 30 and myValue 45, the player
    /// takes the rank of the row worth 40, and that row and each later one move down one rank
    /// through decal.
    /// </summary>
    public void Populate(JSONArray entryCompact, string symboleName, int myValue, int tickRank, int tickValue)
    {
        m_symbolName = symboleName;
        m_myValue = myValue;

        m_tickValue = tickValue;
        m_tickRank = tickRank;
        m_Entries = new List<RankingEntry>();

        // copy from entryCompact
        bool added = false;
        int decal = 0;
        if (entryCompact != null)
        {
            for (int i = 1; i < entryCompact.Count + 1; ++i)
            {
                // Only a positive value can place the player, at the first row whose value it
                // equals or beats.
                JSONNode entry = entryCompact[i - 1];
                // detect if player is inside
                if (!added && m_myValue >= entry["value"].AsInt && m_myValue > 0)
                {
                    added = true;

                    RankingEntry myEntry = new RankingEntry(GameTools.Player, i);
                    myEntry.Rank = entry["rank"].AsInt;
                    ++decal;

                    myEntry.Elo = m_myValue;

                    // added "20 -" pour que les plus bas rang soient affiché en début de liste
                    myEntry.SortParameter = 20 - myEntry.Rank;

                    myEntry.MedalsID = GameTools.Player.GetAllMedals();
                    myEntry.TitleID = GameTools.Player.CurrentTitle;
                    m_Entries.Add(myEntry);   
                }


                RankingEntry newEntry = new RankingEntry(entry);

                // added "20 -" pour que les plus bas rang soient affiché en début de liste
                newEntry.Rank = entry["rank"].AsInt + decal;
                newEntry.Elo = (int)entry["value"].AsFloat;
                newEntry.SortParameter = 20 - newEntry.Rank;
                // ne copie pas le joueur à rejouer
                if (string.Compare(GameTools.Player.Name, newEntry.Name, true) == 0)
                {
                    // A row with the player's name, compared ignoring case, is dropped if the
                    // player was already inserted by value; otherwise it stands in for the player
                    // and blocks any later insertion.
                    if (!added)
                        m_Entries.Add(newEntry);
                    added = true;
                }
                else
                {                    
                    m_Entries.Add(newEntry);
                }

            }
        }

        m_Entries.Sort();
        // added tells CreateUIEntries whether the player is in the list or needs the separate
        // outside row.
        CreateUIEntries(added);

    }
   
    private void CreateUIEntries(bool isPlayerInside)
    {
        // The computing text shows only while the list is empty.
        ComputingText.SetActive(m_Entries.Count <= 0);

        for (int i = 0; i < m_Entries.Count; i++)
        {
            // Entries beyond the available boards are not drawn.
            if (i >= EntryContainer.Count)
            {
                continue;
            }
            RankingUIEntryContainer container = EntryContainer[i];
            if (container != null)
            {
                container.gameObject.SetActive(true);

                container.PointSymbol.spriteName = m_symbolName;
                OutsideEntry.PointSymbol.spriteName = m_symbolName;

                container.Initialise(m_Entries[i]);
                // Shows the list position, not the ladder's rank field.
                container.RankLabel.text = (i + 1).ToString();
            }
        }

        OutsidePanel.SetActive(!isPlayerInside && m_Entries.Count > 0);

        // Estimates a rank for a player outside the list; the default 10000 prints as 9999+. If
        // the last row is positive, Mathf.Lerp (t clamped to 0..1) moves from the last position
        // toward tickRank. With 16 rows, tickRank 200, myValue 30, tickValue 10 and last value 40,
        // t = 1 - 20/40 = 0.5, giving 107. A zero value with positive tickRank uses tickRank.
        if (!isPlayerInside && m_Entries.Count > 0)
        {
            int pseudoRank = 10000;
            if (m_Entries[m_Entries.Count - 1].JsonNode["value"].AsInt > 0)
            {
                // compute with difference between myValue and max tickValue of scrolled list
                pseudoRank = (int)Mathf.Lerp(
                                    m_Entries.Count-1, 
                                    m_tickRank, 
                                    1f - ((float)(m_myValue - m_tickValue) / 
                                          (float)m_Entries[m_Entries.Count -1].JsonNode["value"].AsInt ));
            }

            if (m_myValue == 0 && m_tickRank > 0)
            {
                pseudoRank = m_tickRank;
            }
                           

            string rankText = pseudoRank.ToString();
            if (pseudoRank > 9999)
            {
                rankText = "9999+";
            }

            OutsideEntry.Initialise(GameTools.Player.Name, m_myValue, GameTools.Player.ColorID, GameTools.Player.CurrentTitle , GameTools.Player.GetAllMedals(), GameTools.Player.HasHiddenItem("Gold_Name"), false);
            OutsideEntry.RankLabel.text = rankText;
        }

        // disable others
        for (int i = m_Entries.Count; i < 16; i++)
        {
            // Hides the unused boards up to the sixteen found in Awake; with sixteen or more
            // entries none are hidden.
            RankingUIEntryContainer container = EntryContainer[i];
            container.gameObject.SetActive(false);
        }
    }




   
}
