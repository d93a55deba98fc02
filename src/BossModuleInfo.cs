/*
 * Holds the editor-filled catalogue of boss modules, grouped into movement, short-range,
 * long-range, front and back decoration lists, and answers lookups by numeric ID. GetModuleInfo
 * finds the tagged scene object or instantiates one from Resources, so callers reach a catalogue
 * through one static call. Awake stamps the module type on the movement, short and long entries,
 * while the two decoration lists keep their serialized type. Lookups lazily merge all five lists
 * into one cached list and return the first entry whose ID matches, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossModuleInfo : MonoBehaviour 
{
	public List<ModuleInfo> MoveInfos;

    public List<ModuleInfo> ShortRangeInfos;

    public List<ModuleInfo> LongRangeInfos;

    public List<ModuleInfo> FrontDecoInfos;

    public List<ModuleInfo> BackDecoInfos;

    /// <summary>
    /// Built on the first lookup and never rebuilt, so entries added to the public lists later are
    /// not found by GetModule.
    /// </summary>
    private List<ModuleInfo> m_allModules;

    public void Awake()
    {
        foreach (var info in MoveInfos)
        {
            info.ModuleType = ModuleType.MOVE;
        }

        foreach (var info in ShortRangeInfos)
        {
            info.ModuleType = ModuleType.SHORT;
        }

        foreach (var info in LongRangeInfos)
        {
            info.ModuleType = ModuleType.LONG;
        }
    }

    /// <summary>
    /// When no object tagged BossInfo exists, the BossModuleInfo prefab is loaded and instantiated;
    /// the result is null if that object has no BossModuleInfo component.
    /// </summary>
    public static BossModuleInfo GetModuleInfo() 
    { 
        GameObject root = GameObject.FindWithTag("BossInfo");
        if (root == null) 
        {
            root = Instantiate(Resources.Load("BossInfo/BossModuleInfo")) as GameObject;
        }
        return root.GetComponent<BossModuleInfo>();
    }

    public ModuleInfo GetModule(int id) 
    {
        if (m_allModules == null)
        {
            buildAllModulesList();
        }

        for (int i = 0; i < m_allModules.Count; i++)
        {
            if (m_allModules[i].ID == id)
            {
                return m_allModules[i];
            }
        }

        return null;
    }

	/// <summary>
	/// Searches the merged list by ID alone, exactly as GetModule(int) does, so a repeated ID
	/// resolves to the earliest entry in merge order.
	/// </summary>
	public ModuleInfo GetModule(ModuleType moduleType, int id)
	{
        if (m_allModules == null)
        {
            buildAllModulesList();
        }

        for (int i = 0; i < m_allModules.Count; i++)
        {
            if (m_allModules[i].ID == id)
            {
                return m_allModules[i];
            }
        }

        return null;
	}

    /// <summary>
    /// Merge order is movement, short, long, front, back, and it decides which entry wins when IDs
    /// repeat.
    /// </summary>
    private void buildAllModulesList()
    {
        m_allModules = new List<ModuleInfo>();
        m_allModules.AddRange(MoveInfos);
        m_allModules.AddRange(ShortRangeInfos);
        m_allModules.AddRange(LongRangeInfos);
        m_allModules.AddRange(FrontDecoInfos);
        m_allModules.AddRange(BackDecoInfos);
    }

    /// <summary>
    /// Linear search of a single list, returning the first entry with the ID or null when none
    /// matches.
    /// </summary>
    private ModuleInfo GetModuleInList(List<ModuleInfo> infos, int id)
	{
		for (int i = 0; i < infos.Count; i++) 
		{
			if(infos[i].ID == id)
			{
				return infos[i];
			}
		}

		return null;
	}

}


[System.Serializable]
public class ModuleInfo
{
	public string Name;
	public string SpriteName;
	public int ID;
    public List<PreviewTextureInfo> PreviewTextureInfo;
    public string PreviewTextureName;
    /// <summary>
    /// Bit field of owned upgrade forms; BossModuleRoot treats a value of zero or more as owning
    /// the basic form.
    /// </summary>
    public int UpgradeField;
    public bool HasUpgrade = true;
	public ModuleType ModuleType;
    /// <summary>
    /// Decodes the low three bits from the highest power down. Example: 5 → 4 fits, result[2] true,
    /// 1 left; 2 does not fit; 1 fits, result[0] true → [true, false, true]. A value of 8 or more
    /// sets all three flags, and a negative value sets none.
    /// </summary>
    public bool[] GetUpgradeArray()
    {
        int value = UpgradeField;
        bool[] result = new bool[3];
        for (int i = 2; i >= 0; i--)
        {
            if (Mathf.Pow(2, i) <= value)
            {
                result[i] = true;
                value -= (int)Mathf.Pow(2, i);
            }
        }
        return result;
    }
}



[System.Serializable]
public class PreviewTextureInfo
{
    /// <summary>
    /// Pairs an upgrade form with how many numbered preview images exist for it; GetPreviewTextures
    /// reads these entries.
    /// </summary>
    public BossMonoBehavior.BossPartCannonType Upgrade;
    public int PreviewTextureCount;
}
