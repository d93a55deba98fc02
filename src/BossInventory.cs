/*
 * Builds and shows the scrollable picker of boss modules. Initialise creates one selector object
 * per module for each of the five categories and applies the saved upgrades to the equipped ones.
 * FillInventory then shows the selectors of a single category. ResetCategory refreshes unlock and
 * upgrade state from the collection and save data that were passed in. CenterModule and Update
 * together scroll the drag panel smoothly until the chosen selector is centred.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossInventory : MonoBehaviour
{
    #region Members
    public GameObject ModuleSelectorPrefab;

    public UIGrid InventoryGrid;
    public UIDraggablePanel DragPanel;
    public UIPanel Panel;

    [HideInInspector]
    [NonSerialized]
    public ModuleSlot CurrentEditedSlot;

    private UIPanel m_dragUIPanel;
    private ModuleSelector m_moduleToCenter = null;
    private bool m_dragAutoEnable = false;

    private BossModuleInfo m_moduleInfos;
    private ModuleType m_curentType;
    private BossCollectionData m_collectionData;
    private BossSaveData m_saveData;

    private List<GameObject> m_MoveModuls;
    private List<GameObject> m_ShortModuls;
    private List<GameObject> m_LongModuls;
    private List<GameObject> m_backDeco;
    private List<GameObject> m_frontDeco;
    #endregion

    public void Initialise(BossModuleInfo infos, BossSaveData data, BossCollectionData collectionData)
    {
        // On a second call, the previous move, short and long lists are refreshed before the new
        // lists replace them.
        if (m_initialised)
        {
            ResetCategory(ModuleType.MOVE, null);
            ResetCategory(ModuleType.SHORT, null);
            ResetCategory(ModuleType.LONG, null);
        }
        m_initialised = true;

        m_moduleInfos = infos;
        m_collectionData = collectionData;
        m_saveData = data;

        m_MoveModuls = CreateModuleSelector(m_moduleInfos.MoveInfos);
        m_ShortModuls = CreateModuleSelector(m_moduleInfos.ShortRangeInfos);
        m_LongModuls = CreateModuleSelector(m_moduleInfos.LongRangeInfos);
        m_backDeco = CreateModuleSelector(m_moduleInfos.BackDecoInfos);
        m_frontDeco = CreateModuleSelector(m_moduleInfos.FrontDecoInfos);

        // A saved ID with no matching module gives null here, and that slot is skipped.
        EquipedModuleInfo Legs = GetEquipedInfo(infos.GetModule(data.Legs.Id), ModuleType.MOVE);
        if (Legs != null)
        {
            Legs.Upgrade = data.Legs.Upgrade;
        }

        EquipedModuleInfo cannon0 = GetEquipedInfo(infos.GetModule(data.Cannon0.Id), ModuleType.SHORT);
        if (cannon0 != null)
        {
            cannon0.Upgrade = data.Cannon0.Upgrade;
        }
        EquipedModuleInfo cannon1 = GetEquipedInfo(infos.GetModule(data.Cannon1.Id), ModuleType.SHORT);
        if (cannon1 != null)
        {
            cannon1.Upgrade = data.Cannon1.Upgrade;
        }

        EquipedModuleInfo longCannon = GetEquipedInfo(infos.GetModule(data.LongCannon.Id), ModuleType.LONG);
        if (longCannon != null)
        {
            longCannon.Upgrade = data.LongCannon.Upgrade;
        }

        // Hides every grid child, including the selectors just created, so nothing shows until
        // FillInventory.
        ClearInventory();
    }

    #region Initialisation
    public void ResetCollection(BossCollectionData collectionDatas)
    {
        m_collectionData = collectionDatas;
    }

    public void SetSaveData(BossSaveData bossData)
    {
        m_saveData = bossData;
    }

    public void FillInventory(ModuleType moduleType, EquipedModuleInfo currentInfo, ModuleSlot forbiddenSelector)
    {
        ClearInventory();

        switch (moduleType)
        {
            case ModuleType.MOVE:
                EnableCategory(m_MoveModuls, currentInfo, string.Empty);
                break;
            case ModuleType.SHORT:
                // For short-range slots, the module equipped in the other slot is left out of the
                // list, so one module cannot fill both slots. forbiddenSelector must be non-null
                // here.
                string forbiddenModule = (forbiddenSelector.GetInfo() == null ? string.Empty : forbiddenSelector.GetInfo().Info.Name);
                EnableCategory(m_ShortModuls, currentInfo, forbiddenModule);
                break;
            case ModuleType.LONG:
                EnableCategory(m_LongModuls, currentInfo, string.Empty);
                break;
            case ModuleType.FRONT_DECO:
                EnableCategory(m_frontDeco, currentInfo, string.Empty);
                break;
            case ModuleType.BACK_DECO:
                EnableCategory(m_backDeco, currentInfo, string.Empty);
                break;
        }

        m_curentType = moduleType;
    }

    /// <summary>
    /// Each selector is placed 64 local units to the right of the previous one and starts with its
    /// owned upgrade mask, or -1 if the module is not owned.
    /// </summary>
    private List<GameObject> CreateModuleSelector(List<ModuleInfo> infos)
    {
        List<GameObject> newModules = new List<GameObject>();

        int i = 0;
        foreach (ModuleInfo info in infos)
        {
            GameObject newModule = Instantiate(ModuleSelectorPrefab) as GameObject;
            newModule.transform.parent = InventoryGrid.transform;
            newModule.transform.localPosition = new Vector3(i * 64, 0, 0);
            newModule.transform.localScale = new Vector3(1, 1, 1);

            newModule.GetComponent<ModuleSelector>().Initialise(info, m_collectionData.GetUpgrades(info.ID));

            newModules.Add(newModule);

            ++i;
        }


        return newModules;
    }
    #endregion

    private void ClearInventory()
    {
        for (int i = InventoryGrid.transform.childCount - 1; i >= 0; --i)
        {
            InventoryGrid.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void EnableCategory(List<GameObject> modules, EquipedModuleInfo currentInfo, string forbiddenModule)
    {
        bool sel = false;
        ModuleSelector select = null;
        foreach (GameObject mod in modules)
        {
            ModuleSelector sector = mod.GetComponent<ModuleSelector>();
            // An empty forbidden name lets every module through.
            if (forbiddenModule == string.Empty || forbiddenModule != sector.GetModuleName())
            {
                mod.SetActive(true);
                // If several selectors match, the last one is selected.
                bool current = currentInfo != null ? sector.GetEquipedInfo().Info.ID == currentInfo.Info.ID : false;
                if (current)
                {
                    select = sector;
                    sel = true;
                }
            }
        }
        // Makes the UIGrid re-lay out the now visible children.
        InventoryGrid.repositionNow = true;
        if (select != null)
        {
            select.OnSelection();
        }
        else
        {
            // With no current module, centring on null scrolls the panel back to its origin.
            CenterModule(null);
        }
    }

    #region Reset Category
    public void ResetCategory(ModuleType moduleType, EquipedModuleInfo currentInfo)
    {
        switch (moduleType)
        {
            case ModuleType.MOVE:
                ResetCategory(m_MoveModuls, currentInfo);
                break;
            case ModuleType.SHORT:
                ResetCategory(m_ShortModuls, currentInfo);
                break;
            case ModuleType.LONG:
                ResetCategory(m_LongModuls, currentInfo);
                break;
            case ModuleType.FRONT_DECO:
                ResetCategory(m_frontDeco, currentInfo);
                break;
            case ModuleType.BACK_DECO:
                ResetCategory(m_backDeco, currentInfo);
                break;
        }
    }

    private void ResetCategory(List<GameObject> modules, EquipedModuleInfo currentInfo)
    {
        foreach (GameObject moduleObj in modules)
        {
            ModuleSelector module = moduleObj.GetComponent<ModuleSelector>();
            // Reloads unlock state from the collection data on every call, so purchases made since
            // Initialise are shown.
            module.CheckUnlockedModule(m_collectionData.GetUpgrades(module.GetEquipedInfo().Info.ID));
            if (module.GetEquipedInfo() == null)
            {
                return;
            }

            bool current = currentInfo != null ? module.GetEquipedInfo().Info.ID == currentInfo.Info.ID : false;
            if (current)
            {
                //Do not rebuild all
                module.GetEquipedInfo().Upgrade = m_saveData.GetUpgradeForModule(module.GetEquipedInfo().Info.ID);
                module.UpgradeRoot.RedrawUpgrade(currentInfo);
            }
            else
            {
                module.Outline.SetActive(false);
            }
        }
    }
    #endregion


    public EquipedModuleInfo GetEquipedInfo(ModuleInfo info, ModuleType type)
    {
        if (info == null)
        {
            return null;
        }
        return GetEquipedInfo(info.ID, type);
    }

    public EquipedModuleInfo GetEquipedInfo(int ID, ModuleType type)
    {
        // -1 is the ID used for an empty slot.
        if (ID == -1)
        {
            return null;
        }

        switch (type)
        {
            case ModuleType.MOVE: return GetItemInList(m_MoveModuls, ID);
            case ModuleType.SHORT: return GetItemInList(m_ShortModuls, ID);
            case ModuleType.LONG: return GetItemInList(m_LongModuls, ID);
            case ModuleType.BACK_DECO: return GetItemInList(m_backDeco, ID);
            case ModuleType.FRONT_DECO: return GetItemInList(m_frontDeco, ID);
        }
        return null;
    }

    public GameObject GetModule(int ID, ModuleType type)
    {
        if (ID == -1)
        {
            return null;
        }

        switch (type)
        {
            case ModuleType.MOVE: return GetObjectInList(m_MoveModuls, ID);
            case ModuleType.SHORT: return GetObjectInList(m_ShortModuls, ID);
            case ModuleType.LONG: return GetObjectInList(m_LongModuls, ID);
            case ModuleType.BACK_DECO: return GetObjectInList(m_backDeco, ID);
            case ModuleType.FRONT_DECO: return GetObjectInList(m_frontDeco, ID);
        }
        return null;
    }

    /// <summary>
    /// Linear search returning the first selector whose module ID matches, or null.
    /// </summary>
    private GameObject GetObjectInList(List<GameObject> modules, int id)
    {
        foreach (GameObject go in modules)
        {
            ModuleSelector sel = go.GetComponent<ModuleSelector>();
            if (sel.GetEquipedInfo().Info.ID == id)
            {
                return go;
            }
        }
        return null;
    }
    private EquipedModuleInfo GetItemInList(List<GameObject> modules, int id)
    {
        foreach (GameObject go in modules)
        {
            ModuleSelector sel = go.GetComponent<ModuleSelector>();
            if (sel.GetEquipedInfo().Info.ID == id)
            {
                return go.GetComponent<ModuleSelector>().GetEquipedInfo();
            }
        }
        return null;
    }

    private bool m_initialised = false;

    #region Centrering
    // Centering functions
    public void CenterModule(ModuleSelector moduleToCenter)
    {
        m_moduleToCenter = moduleToCenter;

        DragPanel.restrictWithinPanel = false;

        if (m_dragUIPanel == null)
        {
            m_dragUIPanel = DragPanel.GetComponent<UIPanel>();
        }

        m_dragAutoEnable = true;

    }

    public void Update()
    {
        Vector3 CenterVector = Vector3.zero;
        if (m_moduleToCenter != null)
        {
            CenterVector = m_moduleToCenter.transform.localPosition;
        }
        // Each frame stops the drag momentum and moves the panel 30% of the way towards the
        // target. From 0 towards x = 128 the steps are 38.4, then 65.28, and so on.
        if (m_dragAutoEnable)
        {

            DragPanel.StopPanel();

            // Checked before the move, so one more step runs after the gap falls below 1 unit.
            if ((CenterVector + DragPanel.transform.localPosition).magnitude < 1.0f)
            {
                m_dragAutoEnable = false;
            }


            Vector3 newPosition = Vector3.Lerp(-DragPanel.transform.localPosition, CenterVector, 0.3f);
            // The panel moves opposite to the selector's position, so the selector ends up at the
            // panel's origin.
            DragPanel.transform.localPosition = -newPosition;



            Vector4 clip = m_dragUIPanel.clipRange;
            // The clip centre moves with the content so the visible window follows the scroll.
            clip.x = newPosition.x;
            m_dragUIPanel.clipRange = clip;

        }

    }
    #endregion
}
