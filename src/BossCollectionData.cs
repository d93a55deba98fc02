/*
 * Keeps a map from boss module ID to an upgrade bitmask and can fill it from the player's
 * collection, load it from JSON or write it to JSON. In the mask, bit i (value 2^i) means upgrade
 * i + 1 is owned, and -1 means the module is unknown. Initialise must run first, because it is the
 * only place that creates the dictionary.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class BossCollectionData
{
    #region Members members
    private Dictionary<int, int> m_unlockedUpgrades;
    #endregion

    #region Constructor
    public BossCollectionData()
    {

    }
    #endregion
    #region Monobehaviour functions
    private void Start()
    {
    }
    #endregion

    #region Create & Load
    public void Initialise()
    {
        m_unlockedUpgrades = new Dictionary<int, int>();
        // Scans IDs 800 to 899 and records only the items the collection reports as owned.
        for (int i = 800; i < 900; ++i)
        {
            if (CollectionManager.HasItem(i, false))
            {
                m_unlockedUpgrades.Add(i, CollectionManager.GetUpgradeIndex(i));
            }
        }

    }
    #endregion

    #region Create default
    public void CreateDefault()
    {
        m_unlockedUpgrades.Clear();
    }
    #endregion
    #region Useful functions

    /// <summary>
    /// Returns -1 when the module is absent, the same value used to mean not unlocked.
    /// </summary>
    public int GetUpgrades(int iD)
    {
        if (m_unlockedUpgrades.ContainsKey(iD))
        {
            return m_unlockedUpgrades[iD];
        }
        return -1;
    }
    #endregion

    #region Load

    #region Load Json
    /// <summary>
    /// Expects an object keyed by module ID strings, each entry holding an "Upgrade" integer, which
    /// is the shape ToNode writes; keys that do not parse as integers are skipped.
    /// </summary>
    public void LoadFromJson(JSONNode node)
    {
        m_unlockedUpgrades.Clear();
        
        JSONArray Keys = node.AsArray;

        foreach (KeyValuePair<string, JSONNode> Datas in node.ChildrenDict)
        {
            JSONNode ModuleDatas = Datas.Value;

            int Key = 0;
            if (int.TryParse(Datas.Key, out Key))
            {
                m_unlockedUpgrades.Add(Key, ModuleDatas["Upgrade"].AsInt);
            }
        }
    }

   
    #endregion
    #endregion
    #region Save

    /// <summary>
    /// upgradeIndex must be from 0 to 3, since the mask holds three upgrades. Index 0 on an
    /// existing module only raises a negative value to 0; a new module with index 0 stores
    /// (int)2^-1 = 0.
    /// </summary>
    public void UnlockModule(int moduleID, int upgradeIndex)
    {
        if (m_unlockedUpgrades.ContainsKey(moduleID))
        {
            bool[] upgarades = GetUpgradeArray(m_unlockedUpgrades[moduleID]);
            if (m_unlockedUpgrades[moduleID] < 0)
            {
                m_unlockedUpgrades[moduleID] = 0;
            }
            if (upgradeIndex == 0)
            {
                // already base up
            }
            else
            {
                // Adds the bit only when it is not already set, so unlocking twice never carries
                // into a higher bit.
                if (!upgarades[upgradeIndex - 1])
                {
                    m_unlockedUpgrades[moduleID] += (int)Mathf.Pow(2, upgradeIndex - 1);
                }
            }
        }
        else
        {
            m_unlockedUpgrades.Add(moduleID, (int)Mathf.Pow(2, upgradeIndex - 1));
        }

        JSONClass node = ToNode();
    }

    #region Save JSON
    public JSONClass ToNode()
    {
        JSONClass ModuleKeys = new JSONClass();

        foreach (KeyValuePair<int, int> upgrade in m_unlockedUpgrades)
        {
            JSONClass ModuleDatas = new JSONClass();
            ModuleDatas.Add("Upgrade", new JSONData(upgrade.Value));

            ModuleKeys.Add(upgrade.Key.ToString(), ModuleDatas);

        }

        return ModuleKeys;
    }
    #endregion
    #endregion

    /// <summary>
    /// Splits the mask greedily from the highest bit; entry 5 takes 4 and then 1, giving [true,
    /// false, true]. A negative entry gives all false.
    /// </summary>
    public bool[] GetUpgradeArray(int entry)
    {
        int current = entry;
        bool[] toReturn = new bool[3];
        for (int i = 2; i >= 0; --i)
        {
            if (Mathf.Pow(2, i) <= current)
            {
                toReturn[i] = true;
                current -= (int)Mathf.Pow(2, i);
            }
        }

        return toReturn;
    }

    public bool HasUpgrade(int id, int upgradeIndex)
    {
        // base upgrade
        if (upgradeIndex == 0)
        {
            // Index 0 is the base module: any stored value, negative included, counts as owned.
            return m_unlockedUpgrades.ContainsKey(id);
        }


        if (!m_unlockedUpgrades.ContainsKey(id))
            return false;
        // Index 1 to 3 reads bit 0 to 2 of the stored mask.
        bool[] upGrades = GetUpgradeArray(m_unlockedUpgrades[id]);

        return upGrades[upgradeIndex - 1];
    }
}
