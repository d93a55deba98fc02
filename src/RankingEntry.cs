/*
 * Holds one leaderboard row, built from a server JSON entry or from a live NetworkPlayer, and
 * sorts rows by SortParameter with the highest first. OlderRank falls back to the current rank
 * when no earlier rank is known, so such rows show no rank change. SetParameter updates rank and
 * Elo together and keeps SortParameter equal to Elo.
 */
using System.Collections.Generic;
using SimpleJSON;

public class RankingEntry : System.IComparable<RankingEntry>
{
    public int Elo = 0;
    public int SortParameter = 0;
    public string Name = "";
    public int Rank = 0;
    public int OlderRank = 0;
    public JSONNode JsonNode;
    public int TitleID = 0;
    public List<int> MedalsID;
    public HiddenCollectionManager HiddenCollection;

    public RankingEntry(JSONNode entry)
    {
        JsonNode = entry;
        Elo = entry["player_elo"].AsInt;
        Rank = entry["player_global_rank"].AsInt;
        Name = (string) entry["player_name"];
        if (entry["player_current_title"] != null)
        {
            TitleID = entry["player_current_title"].AsInt;
        }
        // MedalsID stays null unless this branch runs.
        if (entry["player_current_grade_medals"] != null)
        {
            MedalsID = StringToInts((string) entry["player_current_grade_medals"]);
        }
        // A previous rank equal to the text "Null" counts as unknown and is replaced by the
        // current rank.
        if (entry["player_older_global_rank"] == "Null")
        {
            OlderRank = Rank;
        }
        else
        {
            OlderRank = entry["player_older_global_rank"].AsInt;
        }
        HiddenCollection = new HiddenCollectionManager((string)entry["player_hidden_collection"]);
        SortParameter = Elo;
    }

    public RankingEntry(NetworkPlayer player,int realTimeRank,int StartRank) : this (player,realTimeRank)
    {
        OlderRank = StartRank;
    }

    public RankingEntry(NetworkPlayer player, int realTimeRank)
    {
        Name = player.Name;
        Elo = player.Elo;
        SortParameter= Elo;
        // A GlobalRankOnTick of zero means no earlier rank, so the live rank is used instead.
        if (player.GlobalRankOnTick == 0)
        {
            OlderRank = realTimeRank;
        }
        else
        {
            OlderRank = player.GlobalRankOnTick;
        }
        Rank = realTimeRank;
    }

    /// <summary>
    /// True only when a hidden collection exists and holds "Gold_Name"; rows built from a
    /// NetworkPlayer have no collection and give false.
    /// </summary>
    public bool colorName { get { return HiddenCollection != null ? HiddenCollection.HasItem("Gold_Name") : false; } }

    /// <summary>
    /// Parses "3 12 7" into [3, 12, 7]; null, empty or "null" gives an empty list, and a
    /// non-numeric token makes int.Parse throw.
    /// </summary>
    List<int> StringToInts(string strList)
    {
        List<int> ints = new List<int>();
        if (!string.IsNullOrEmpty(strList) && strList != "null")
        {
            string[] splitted = strList.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in splitted)
            {
                int val = int.Parse(s);
                ints.Add(val);
            }
        }
        return ints;
    }

    public void SetParameter(int realTimeRank, int elo)
    {
        Rank = realTimeRank;
        // Only fills OlderRank when it was never set, so a starting rank given earlier is kept
        // across updates.
        if (OlderRank == 0)
        {
            OlderRank = Rank;
        }

        Elo = elo;
        SortParameter = Elo;
    }

    public int CompareTo(RankingEntry other)
    {
        // Compares other against this, reversing the order so sorting puts higher values first.
        return other.SortParameter.CompareTo(SortParameter);
    }
}
