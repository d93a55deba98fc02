/*
 * Drives the boss-assembly screen's six module slots, loading a saved boss into them and writing
 * equipped slots back into save data. Load looks up each nonzero saved ID in the catalogue and
 * places it in its slot, then calls Initialise, which wires the movement, both short and the long
 * slot to redraw the upgrade panel and clicks the long slot. GetSaveData copies a slot into its
 * save entry only when the selected upgrade is owned, then saves. A slot whose upgrade is not
 * owned leaves its previous entry untouched.
 */
using UnityEngine;

public class BossModuleRoot : MonoBehaviour 
{
    public ModuleUpgradeRoot UpgradeRoot;

    public ModuleSlot MoveModule;
	
	public ModuleSlot ShortModuleLeft;
	
	public ModuleSlot ShortModuleRight;
	
	public ModuleSlot LongModule;

    public ModuleSlot FrontModule;

    public ModuleSlot BackModule;

	private string m_legsPath = "BossGeneric/Legs/";
	
	private string m_bodyPath = "BossGeneric/";
	
	private string m_longPath = "BossGeneric/LongCannon/";
	
	private string m_shortPath = "BossGeneric/Cannon/";

    /// <summary>
    /// Only the movement, short and long slots get the redraw callback; the front and back slots
    /// are left unwired.
    /// </summary>
    public void Initialise()
    {
        MoveModule.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        ShortModuleLeft.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        ShortModuleRight.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        LongModule.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        LongModule.OnClic();
    }

    public BossSaveData GetSaveData(BossSaveData data, BossCollectionData collection)
    {
        // Movement uses a looser check than the other slots: the collection must report an upgrade
        // value of zero or more for the ID, whatever form is selected.
        if (MoveModule.HasInfo() && collection.GetUpgrades(MoveModule.GetInfo().Info.ID) >= 0)
        {
            data.Legs.ChangeModule(MoveModule.GetInfo());
        }

        // The left short slot is stored as Cannon1 and the right as Cannon0, and Load maps them
        // back the same way.
        if (ShortModuleLeft.HasInfo())
        {
            bool ownUpgrade = OwnUpgrade(ShortModuleLeft);
            if (ownUpgrade)
            {
                data.Cannon1.ChangeModule(ShortModuleLeft.GetInfo());
            }
        }

        if (ShortModuleRight.HasInfo())
        {
            bool ownUpgrade = OwnUpgrade(ShortModuleRight);
            if (ownUpgrade)
            {
                data.Cannon0.ChangeModule(ShortModuleRight.GetInfo());
            }
        }

        if (LongModule.HasInfo())
        {
            bool ownUpgrade = OwnUpgrade(LongModule);
            if (ownUpgrade)
            {
                data.LongCannon.ChangeModule(LongModule.GetInfo());
            }
        }

        if (FrontModule.HasInfo())
        {
            bool ownUpgrade = OwnUpgrade(FrontModule);
            if (ownUpgrade)
            {
                data.FrontDeco.ChangeModule(FrontModule.GetInfo());
            }
        }

        if (BackModule.HasInfo())
        {
            bool ownUpgrade = OwnUpgrade(BackModule);
            if (ownUpgrade)
            {
                data.BackDeco.ChangeModule(BackModule.GetInfo());
            }
        }

        // Save runs on every call, even when no slot was copied, so the data is sent each time.
        data.Save();

        return data;
    }

    /// <summary>
    /// The upgrade enum's integer minus one picks a bit. Integer value 0 gives index -1 and counts
    /// as owned when UpgradeField is zero or more. Value 2 reads result[1], which is set when
    /// UpgradeField has its 2 bit, e.g. a field of 3.
    /// </summary>
    private bool OwnUpgrade(ModuleSlot slot)
    {
        int index = (int)slot.GetInfo().Upgrade - 1;
        bool ownUpgrade = false;
        if (index == -1)
        {
            ownUpgrade = slot.GetInfo().Info.UpgradeField >= 0;
        }
        else
        {
            ownUpgrade = slot.GetInfo().Info.GetUpgradeArray()[index];
        }

        return ownUpgrade;
    }

	/// <summary>
	/// Only an ID of exactly 0 skips a slot. Empty save entries have Id 0, because ModuleSaveData
	/// ignores the -1 it is built with.
	/// </summary>
	public void Load(BossSaveData bossData, BossModuleInfo infos)
    {
        if (bossData == null)
        {
            return;
        }

		if (bossData.Legs.Id != 0) 
		{
			MoveModule.ChangeModule(infos.GetModule(MoveModule.ModuleType, bossData.Legs.Id));
		}

		if (bossData.Cannon0.Id != 0) 
		{
			ShortModuleRight.ChangeModule(infos.GetModule(ShortModuleRight.ModuleType, bossData.Cannon0.Id));
		}

		if (bossData.Cannon1.Id != 0) 
		{
			ShortModuleLeft.ChangeModule(infos.GetModule(ShortModuleLeft.ModuleType, bossData.Cannon1.Id));
		}

		if (bossData.LongCannon.Id != 0) 
		{
			LongModule.ChangeModule(infos.GetModule(LongModule.ModuleType, bossData.LongCannon.Id));
		}

        if (bossData.FrontDeco.Id != 0)
        {
            FrontModule.ChangeModule(infos.GetModule(FrontModule.ModuleType, bossData.FrontDeco.Id));
        }

        if (bossData.BackDeco.Id != 0)
        {
            BackModule.ChangeModule(infos.GetModule(BackModule.ModuleType, bossData.BackDeco.Id));
        }

        // Reached only with non-null data, so the callbacks are wired and the long slot clicked
        // only after a load.
        Initialise();
	}

}
