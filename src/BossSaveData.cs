/*
 * Holds the equipped module ID and upgrade form for each boss slot and moves them to and from
 * JSON. Save writes six slots under fixed keys, may set an achievement flag, and sends the tree
 * through NetworkWrapper. Load reads the same keys back from a node or from a locally stored
 * string. IsBossFull checks the movement and weapon slots against the player's collection. Body is
 * not set by either constructor and is not written by Save.
 */
using SimpleJSON;
using UnityEngine;

public class BossSaveData
{
    public ModuleSaveData Legs;
    
    public ModuleSaveData Body;
    
    public ModuleSaveData LongCannon;
    
    public ModuleSaveData Cannon0;

    public ModuleSaveData Cannon1;

    public ModuleSaveData FrontDeco;

    public ModuleSaveData BackDeco;

    /// <summary>
    /// Every slot starts empty: ModuleSaveData ignores an ID of -1, so Id stays 0 and no catalogue
    /// lookup happens.
    /// </summary>
    public BossSaveData()
    {
        Legs = new ModuleSaveData(-1);
        LongCannon = new ModuleSaveData(-1);
        Cannon0 = new ModuleSaveData(-1);
        Cannon1 = new ModuleSaveData(-1);
        FrontDeco = new ModuleSaveData(-1);
        BackDeco = new ModuleSaveData(-1);
    }

    /// <summary>
    /// Copies the ID and upgrade of each slot, and a null source slot becomes empty with Basic. The
    /// decoration slots copy only the ID, so their upgrade is the enum default. IDs above 0 trigger
    /// a catalogue lookup that rebuilds the prefab path.
    /// </summary>
    public BossSaveData(BossSaveData clone)
    {
        if (clone == null)
        {
            Legs = new ModuleSaveData(-1);
            LongCannon = new ModuleSaveData(-1);
            Cannon0 = new ModuleSaveData(-1);
            Cannon1 = new ModuleSaveData(-1);
            FrontDeco = new ModuleSaveData(-1);
            BackDeco = new ModuleSaveData(-1);
            return;
        }

        Legs = new ModuleSaveData(clone.Legs == null ? -1 : clone.Legs.Id);
        Legs.Upgrade = clone.Legs == null ? BossMonoBehavior.BossPartCannonType.Basic : clone.Legs.Upgrade;
        LongCannon = new ModuleSaveData(clone.LongCannon == null ? -1 : clone.LongCannon.Id);
        LongCannon.Upgrade = clone.LongCannon == null ? BossMonoBehavior.BossPartCannonType.Basic : clone.LongCannon.Upgrade;
        Cannon0 = new ModuleSaveData(clone.Cannon0 == null ? -1 : clone.Cannon0.Id);
        Cannon0.Upgrade = clone.Cannon0 == null ? BossMonoBehavior.BossPartCannonType.Basic : clone.Cannon0.Upgrade;
        Cannon1 = new ModuleSaveData(clone.Cannon1 == null ? -1 : clone.Cannon1.Id);
        Cannon1.Upgrade = clone.Cannon1 == null ? BossMonoBehavior.BossPartCannonType.Basic : clone.Cannon1.Upgrade;
        FrontDeco = new ModuleSaveData(clone.FrontDeco == null ? -1 : clone.FrontDeco.Id);
        BackDeco = new ModuleSaveData(clone.BackDeco == null ? -1 : clone.BackDeco.Id);
    }

    public static BossSaveData EmptyData
    {
        get
        {
            return new BossSaveData();
        }
    }

    /// <summary>
    /// Cannon1 and both decoration slots share ID 851, and every upgrade stays at the enum default.
    /// </summary>
    public static BossSaveData DefaultData
    {
        get
        {
            BossSaveData data = new BossSaveData();
            data.Legs = new ModuleSaveData(800);
            data.LongCannon = new ModuleSaveData(900);
            data.Cannon0 = new ModuleSaveData(850);
            data.Cannon1 = new ModuleSaveData(851);
            data.FrontDeco = new ModuleSaveData(851);
            data.BackDeco = new ModuleSaveData(851);
            return data;
        }
    }

    /// <summary>
    /// The non-short-circuit &amp;= still checks every slot, and any empty slot (Id 0) makes the
    /// result false. Decoration slots are not required.
    /// </summary>
    public bool IsBossFull(BossCollectionData data)
    {
        bool result = true;

        result &= (Legs != null && Legs.Id > 0 && data.HasUpgrade(Legs.Id, (int)Legs.Upgrade));
        result &= (LongCannon != null && LongCannon.Id > 0 && data.HasUpgrade(LongCannon.Id, (int)LongCannon.Upgrade));
        result &= (Cannon0 != null && Cannon0.Id > 0 && data.HasUpgrade(Cannon0.Id, (int)Cannon0.Upgrade));
        result &= (Cannon1 != null && Cannon1.Id > 0 && data.HasUpgrade(Cannon1.Id, (int)Cannon1.Upgrade));

        return result;
    }

    public void Save()
    {
        JSONClass root = new JSONClass();

        // These keys must match the ones Load(JSONNode) reads; Legs is written as "Leg" and
        // LongCannon as "Long".
        root.Add("Leg", Legs.ToNode());
        root.Add("Long", LongCannon.ToNode());
        root.Add("Cannon0", Cannon0.ToNode());
        root.Add("Cannon1", Cannon1.ToNode());
        root.Add("FrontDeco", FrontDeco.ToNode());
        root.Add("BackDeco", BackDeco.ToNode());
        root.Name = "definition";

        // Set only when a decoration slot is non-empty and the tutorial step is past 4.
        if (((FrontDeco != null && FrontDeco.Id != 0) || (BackDeco != null && BackDeco.Id != 0)) && (GameTools.Player.BossTutoStep > 4))
        {
            SuccesManager.Instance.SetVarData("AP038", 1, true);
        }

        // The result comes back through SaveBossHandler, which does nothing with it.
        NetworkWrapper.Instance.UpdateBoss(root, SaveBossHandler);        
    }
    
    public void SaveBossHandler(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
    { 
    }
    
    public void Load()
    {
        // Returns without changing anything when the stored text does not parse to a node.
        JSONNode node = JSON.Parse(PlayerPrefs.GetString("LocalBoss"));

        if (node == null)
        {
            return;
        }

        Load(node);
    }

    /// <summary>
    /// Each slot rebuilds its prefab path from the catalogue as it reads its ID.
    /// </summary>
    public void Load(JSONNode node) 
    {
        Legs.LoadFormJson(node["Leg"]);
        LongCannon.LoadFormJson(node["Long"]);
        Cannon0.LoadFormJson(node["Cannon0"]);
        Cannon1.LoadFormJson(node["Cannon1"]);
        FrontDeco.LoadFormJson(node["FrontDeco"]);
        BackDeco.LoadFormJson(node["BackDeco"]);
    }

    /// <summary>
    /// Checks only the movement and weapon slots, and the first match wins in Legs, Long, Cannon0,
    /// Cannon1 order. Any other ID, including a decoration's, gives Basic.
    /// </summary>
    public BossMonoBehavior.BossPartCannonType GetUpgradeForModule(int iD) 
    {
        if (Legs.Id == iD)
        {

            return Legs.Upgrade;
        }

        if (LongCannon.Id == iD)
        {
            return LongCannon.Upgrade;
        }

        if (Cannon0.Id == iD)
        {
            return Cannon0.Upgrade;
        }

        if (Cannon1.Id == iD)
        {
            return Cannon1.Upgrade;
        }

        return BossMonoBehavior.BossPartCannonType.Basic;
    }
}
