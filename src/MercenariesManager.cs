/*
 * Holds the mercenary list set in the inspector and static lookups over it. Awake registers the
 * instance and fills TexturesByItem from every entry, disabled ones included, and only then strips
 * the disabled entries. So texture lookup still resolves disabled mercenaries, while the searches
 * by Index and by ScriptType see only enabled ones. Static queries go through Instance and
 * MercenarySelected, where -1 means none. GetMercenaryAgainst maps an enemy item type to the
 * mercenary type that counters it, and MercenaryInfos carries the per-mercenary values that
 * Mercenary reads at spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MercenariesManager : MonoBehaviour
{
    public static MercenariesManager Instance;
    public List<MercenaryInfos> Mercenaries;
    /// <summary>
    /// -1 means no selection; GetCurrentMercenary then returns null without searching.
    /// </summary>
    public static int MercenarySelected = -1;
    /// <summary>
    /// Static, so it outlives any one manager; Awake clears it before refilling.
    /// </summary>
    public static Dictionary<int, string> TexturesByItem = new Dictionary<int, string>();
    private static MercenaryInfos s_currentMercenary;

    public static MercenaryInfos GetCurrentMercenary()
    {
        if (MercenarySelected == -1)
        {
            return null;
        }

        // Refreshes the cached s_currentMercenary on each call; the result is null when no
        // instance exists or no enabled entry has that Index.
        s_currentMercenary = GetMercenary(MercenarySelected);
        return s_currentMercenary;
    }

    public int GetMercenaryId(string mercenaryName)
    {
        foreach (MercenaryInfos mercenary in Mercenaries)
        {
            // The comparison ignores case, so "Boomer" matches "boomer"; the returned value is the
            // entry's Index field, not its list position, and -1 means not found.
            if (string.Compare(mercenary.Name, mercenaryName, true) == 0)
            {
                return mercenary.Index;
            }
        }

        return -1;
    }

    void OnDestroy()
    {
        // Clearing the static reference makes the static lookups fall back to their null or -1
        // results once this manager is gone.
        Instance = null;
    }

    void Awake()
    {
        Instance = this;
        // Index values must be unique across the whole list, disabled entries included, because
        // Dictionary.Add throws on a repeated key.
        TexturesByItem.Clear();
        foreach (MercenaryInfos mercenary in Mercenaries)
        {
            TexturesByItem.Add(mercenary.Index, mercenary.UITextureName);
        }

        // Walking backwards keeps RemoveAt from shifting entries that have not been visited yet.
        for (int i = Mercenaries.Count - 1; i >= 0; --i)
        {
            if (!Mercenaries[i].Enabled)
            {
                Mercenaries.RemoveAt(i);
            }
        }
    }

    public void Initialize()
    {
        s_currentMercenary = null;
    }

    public static bool HasMercenary(MercenaryType type)
    {
        // With no selection (-1) the search finds nothing, and false is returned, unless some
        // entry uses Index -1.
        MercenaryInfos currentMercenary = GetMercenary(MercenarySelected);
        if (currentMercenary == null)
        {
            return false;
        }

        return currentMercenary.ScriptType == type;
    }

    public static MercenaryInfos GetMercenary(int index)
    {
        if (Instance == null)
        {
            return null;
        }

        foreach (MercenaryInfos merc in Instance.Mercenaries)
        {
            if (merc.Index == index)
            {
                return merc;
            }
        }

        return null;
    }

    public static int GetMercenaryIndex(MercenaryType type)
    {
        if (Instance == null)
        {
            return -1;
        }

        // Returns the Index of the first enabled entry with a matching ScriptType.
        for (int i = 0; i < Instance.Mercenaries.Count; ++i)
        {
            MercenaryInfos mercenaryInfos = Instance.Mercenaries[i];
            if (mercenaryInfos.ScriptType == type)
            {
                return mercenaryInfos.Index;
            }
        }

        return -1;
    }

    public static MercenaryInfos GetMercenaryInfos(MercenaryType type)
    {
        // Requires Instance to be set, since it reads Instance.Mercenaries directly.
        foreach (MercenaryInfos merc in Instance.Mercenaries)
        {
            if (merc.ScriptType == type)
            {
                return merc;
            }
        }

        return null;
    }

    public static string GetMercenaryTexture(int index)
    {
        // Indexes of disabled mercenaries resolve here too, because the dictionary is filled
        // before they are removed; an unknown index is logged and gets a fixed fallback texture
        // name.
        if (!TexturesByItem.ContainsKey(index))
        {
            Logger.LogError("can't find item " + index, LogLevel.Error, "NONE");
            return "Mercenari_0004";
        }

        return TexturesByItem[index];
    }

    /// <summary>
    /// This will return the mercenary against the given item.
    /// </summary>
    /// <param name="itemIndex">like MacroTileInfos.Index</param>
    public MercenaryInfos GetMercenaryAgainst(int itemIndex)
    {
        // A negative index yields null; otherwise the item is resolved through MacroItemInfos and
        // dispatched on its MicroItem.
        if (itemIndex >= 0)
        {
            return GetMercenaryAgainst(MacroItemInfos.Instance.GetItemFromIndex(itemIndex).MicroItem);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// This will return the mercenary against the item.
    /// </summary>
    public MercenaryInfos GetMercenaryAgainst(CommonLoader.SpecialItem itemType)
    {
        // Several item types share one counter, for example Tesla and Bomb both map to AntiMine,
        // and any unlisted type falls to Normal; the result is null when no enabled mercenary has
        // the mapped type.
        switch (itemType)
        {
            case CommonLoader.SpecialItem.Tesla:
            case CommonLoader.SpecialItem.Bomb:
                return GetMercenaryInfos(MercenaryType.AntiMine);
            case CommonLoader.SpecialItem.Soldiers:
            case CommonLoader.SpecialItem.Bunker:
                return GetMercenaryInfos(MercenaryType.AntiTriangle);
            case CommonLoader.SpecialItem.Canon:
                return GetMercenaryInfos(MercenaryType.AntiCanon);
            case CommonLoader.SpecialItem.DalleTrap:
            case CommonLoader.SpecialItem.Geyser:
                return GetMercenaryInfos(MercenaryType.AntiGeyserAndDalle);
            case CommonLoader.SpecialItem.RotoTank:
            case CommonLoader.SpecialItem.Tank:
                return GetMercenaryInfos(MercenaryType.AntiTank);
            case CommonLoader.SpecialItem.Ruche:
                return GetMercenaryInfos(MercenaryType.AntiFlyer);
            case CommonLoader.SpecialItem.Sniper:
                return GetMercenaryInfos(MercenaryType.SniperTarget);
            case CommonLoader.SpecialItem.Turret:
                return GetMercenaryInfos(MercenaryType.AntiTurret);
            case CommonLoader.SpecialItem.Turtle:
                return GetMercenaryInfos(MercenaryType.AntiTurtle);
            case CommonLoader.SpecialItem.Van:
                return GetMercenaryInfos(MercenaryType.AntiVannon);
            default:
                return GetMercenaryInfos(MercenaryType.Normal);
        }
    }

    /// <summary>
    /// Serializable so Unity can store the entries in the inspector list; Mercenary reads these
    /// values when it initializes, is placed and takes its team information.
    /// </summary>
    [Serializable]
    public class MercenaryInfos
    {
        public bool Enabled = true;
        public bool TemporaryGift;
        public int Index;
        public string Name;
        public string TextureName;
        public int UpgradeIndex;
        /// <summary>
        /// Used as a multiplier on the team shoot range rather than added: 1.2 turns a range of 10
        /// into 12, and 0 gives 0.
        /// </summary>
        public float ShootRangePercentToAdd;
        public float ShootRate;
        public float SoldierSpeedToAdd;
        public string ShootName = "Shoot_0001";
        public float UnitSizeX = 4f;
        public float UnitSizeY = 4f;
        public Vector3 DrawingOffset;
        public int SortingOffset;
        public MercenaryType ScriptType;
        public string UITextureName;
        private string m_description;
        public string Description;
    }
}
