/*
 * Holds one replay entry read from a JSON game description, plus a static list of all entries that
 * is saved to and loaded from a per-player Replays folder under the persistent data path. Each
 * entry is its own JSON file named by a GUID. Saving first trims the list to the MAX_REPLAYS
 * newest entries by date, deleting the dropped entries' files, and then writes only files that do
 * not exist yet. Loading clears the list and rebuilds it from every file in the folder, keeping
 * each file name so a later save skips rewriting it.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public class GamePlayedInformation : IComparable<GamePlayedInformation>
{
    public const int MAX_REPLAYS = 20;
    public static List<GamePlayedInformation> GamePlayedInformations = new List<GamePlayedInformation>();

    public string Attacker;
    public int AttackerID;
    public JSONNode GameDescriptions;
    public DateTime Date;
    public string ScoreDefender;
    public bool DefenderVictory = false;
    public int NbAreas;
    public int NbAreasWon;
    public int AttackerStep;
    public int Elo = 500;
    public int ColorId;
    public string SoldierSkin;
    public int EloChangeDefender;
    public string FileName;
    public int AreaID;
    public int XpWon;
    public SafeInt MedalsWon;
    public JSONNode Version;

    /// <summary>
    /// The date and elo arguments are fallbacks used only when the JSON lacks "date" or
    /// "elo_defender". A JSON date is parsed with en-US culture and the fallback with the invariant
    /// culture; Elo stays 500 without "attacker_elo", and the casts need the node to be a JSON
    /// object.
    /// </summary>
    public GamePlayedInformation(JSONNode node, string date, int elo)
    {
        Attacker = node["name"];
        AttackerID = node["id"].AsInt;
        ColorId = node["color"].AsInt;
        AreaID = node["map_attacked"].AsInt;
        if (!node["win"].AsBool)
        {
            DefenderVictory = true;
        }
        ScoreDefender = node["defender_score"];
        AttackerStep = node["attacker_step"].AsInt;

        if (((JSONClass)node).Has("date"))
        {
            Date = DateTime.Parse(node["date"], new CultureInfo("en-US"));
        }
        else
        {
            Date = DateTime.Parse(date, CultureInfo.InvariantCulture);
        }
        if (((JSONClass)node).Has("attacker_elo"))
        {
            Elo = node["attacker_elo"].AsInt;
        }

        if (((JSONClass)node).Has("elo_defender"))
        {
            EloChangeDefender = node["elo_defender"].AsInt;
        }
        else
        {
            EloChangeDefender = elo;
        }

        SoldierSkin = node["SoldierSkin"];
        GameDescriptions = node;
    }

    /// <summary>
    /// Writes the date and defender elo change into the stored JSON so a reloaded file keeps them,
    /// which changes GameDescriptions itself.
    /// </summary>
    public string GetStringDefinition()
    {
        GameDescriptions.Add("date", new JSONData(Date.ToString(new CultureInfo("en-US"))));
        GameDescriptions.Add("elo_defender", new JSONData(EloChangeDefender));
        return GameDescriptions.ToString();
    }

    public static void SaveToDisk()
    {
        CheckDirectory();
        // Sort uses CompareTo, oldest date first, so the leading entries are the ones dropped:
        // with 23 entries the first 3 files are deleted and removed.
        if (GamePlayedInformations.Count > MAX_REPLAYS)
        {
            GamePlayedInformations.Sort();
            for (int i = 0; i < GamePlayedInformations.Count - MAX_REPLAYS; ++i)
            {
                if (!string.IsNullOrEmpty(GamePlayedInformations[i].FileName))
                {
                    string filePath = Path.Combine(Application.persistentDataPath, GetReplaysDirectory() + "/" + GamePlayedInformations[i].FileName);
                    File.Delete(filePath);
                }
            }
            GamePlayedInformations.RemoveRange(0, GamePlayedInformations.Count - MAX_REPLAYS);
        }
        foreach (GamePlayedInformation info in GamePlayedInformations)
        {
            if (string.IsNullOrEmpty(info.FileName))
            {
                info.FileName = Guid.NewGuid().ToString();
            }
            string filePath = Path.Combine(Application.persistentDataPath, GetReplaysDirectory() + "/" + info.FileName);
            // Files that already exist are not rewritten, so changes to an entry after its first
            // save do not reach disk.
            if (!File.Exists(filePath))
            {
                File.WriteAllText(filePath, info.GetStringDefinition());
            }
        }
    }

    public static void LoadFromDisk()
    {
        CheckDirectory();
        GamePlayedInformations.Clear();
        List<string> input = new List<string>();
        List<string> names = new List<string>();
        foreach (string file in Directory.GetFiles(Path.Combine(Application.persistentDataPath, GetReplaysDirectory() + "/")))
        {
            input.Add(File.ReadAllText(file));
            names.Add(Path.GetFileName(file));
        }

        for (int i = 0; i < input.Count; ++i)
        {
            try
            {
            	// A file without "date" falls back to parsing "error", which throws; the catch
            	// logs it and the file is left out of the list.
            	var info = new GamePlayedInformation(SimpleJSON.JSON.Parse(input[i]), "error", -42);
            	info.FileName = names[i];
            	GamePlayedInformations.Add(info);
            }
            catch(Exception e)
            {
                Debug.LogError("error when loading game from disk at:  "+Path.Combine(Application.persistentDataPath, GetReplaysDirectory() + "/") + e.ToString());
            }
        }
    }

    private static void CheckDirectory()
    {
        // Creates the per-player folder on first use so the file calls below have a target.
        if (!Directory.Exists(Path.Combine(Application.persistentDataPath, GetReplaysDirectory())))
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, GetReplaysDirectory()));
        }
    }

    /// <summary>
    /// The folder name depends on the hash of the player's pseudo, so each pseudo sees its own
    /// replays.
    /// </summary>
    static private string GetReplaysDirectory()
    {
        return "Replays" + GameTools.GetPlayerPseudo().GetHashCode(); 
    }

    /// <summary>
    /// Orders entries by date, ascending.
    /// </summary>
    public int CompareTo(GamePlayedInformation other)
    {
        return Date.CompareTo(other.Date);
    }
}
