/*
 * Stores one boss slot's module ID, upgrade form and derived prefab path, and converts them to and
 * from a JSON object with ID and Upgrade keys. Whenever the module changes, the prefab path is
 * rebuilt from a folder chosen by ID range plus the catalogue entry's name. Sorting orders
 * instances by descending ID.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ModuleSaveData : IComparable<ModuleSaveData>
{
    public string PrefabPath { get; private set; }

    public int Id { get; private set; }

    public BossMonoBehavior.BossPartCannonType Upgrade;

    public ModuleSaveData() 
    {
 
    }

    /// <summary>
    /// IDs of 0 or less leave Id at 0 and PrefabPath null, with no catalogue lookup.
    /// </summary>
    public ModuleSaveData(int moduleID = -1) 
    {
        if (moduleID > 0) 
        {
            LoadModule(moduleID);
        }
    }

    /// <summary>
    /// Id is kept even when the lookup fails or the ID is 900 or more; PrefabPath is then empty.
    /// </summary>
    public void LoadModule(int id)
    {
        Id = id;

        ModuleInfo info = BossModuleInfo.GetModuleInfo().GetModule(id);
        string folder = GetFolderFromID(id);

        if (string.IsNullOrEmpty(folder) || info == null)
        {
            PrefabPath = string.Empty;
        }
        else
        {
            PrefabPath = GetFolderFromID(id) + info.Name;
        }
    }

    /// <summary>
    /// Unlike LoadModule, this does not check for an empty folder, so an ID of 900 or more yields
    /// just the module name.
    /// </summary>
    public void ChangeModule(EquipedModuleInfo info)
    {
        Id = info.Info.ID;
        PrefabPath = GetFolderFromID(Id) + info.Info.Name;
        Upgrade = info.Upgrade;
    }

    /// <summary>
    /// Below 820 legs, 820–839 cannon, 840–859 long cannon, 860–879 back decoration, 880–899 front
    /// decoration, 900 and up none. Example: 851 falls in the long-cannon folder.
    /// </summary>
    private string GetFolderFromID(int id)
    {
        if (id < 820)
        {
            return "BossGeneric/Legs/";
        }
        else if (id < 840)
        {
            return "BossGeneric/Cannon/";
        }
        else if (id < 860)
        {
            return "BossGeneric/LongCannon/";
        }
        else if (id < 880)
        {
            return "BossGeneric/Deco_back/";
        }
        else if (id < 900)
        {
            return "BossGeneric/Deco_front/";
        }

        return string.Empty;
    }

    /// <summary>
    /// The ID is read first so LoadModule can rebuild the path, and then the upgrade is set.
    /// </summary>
    public void LoadFormJson(JSONNode node)
    {
        if (node == null)
        {
            Id = 0;
            Upgrade = BossMonoBehavior.BossPartCannonType.Basic;

            return;
        }

        Id = node["ID"].AsInt;

        LoadModule(Id);
        Upgrade = (BossMonoBehavior.BossPartCannonType)node["Upgrade"].AsInt;
    }

    public JSONClass ToNode()
    {
        JSONClass root = new JSONClass();

        root.Add("ID", new JSONData(Id));
        root.Add("Upgrade", new JSONData((int)Upgrade));

        return root;
    }

    /// <summary>
    /// Returns the other ID minus this one, so larger IDs sort first. Example: this 800, other 850
    /// → 50.
    /// </summary>
    public int CompareTo(ModuleSaveData other)
    {
        if (other.Id == Id)
        {
            return 0;
        }

        return other.Id - Id;
    }
}
