/*
 * Holds one achievement: its state, its current step out of TotalStepCount, a description per
 * step, and parallel per-step reward lists indexed by step. Getters without an argument read the
 * entry for CurrentStep. Most of them clamp the index to the last step or return 0 past the end of
 * the list. OnCollectReward grants the current step's rewards, advances the step, marks the
 * success Completed after the last one and notifies SuccesManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class Success : System.IComparable<Success>
{

    public SuccesState State;
    public int CurrentStep;
    public bool NeedRefreshVisual;
    /// <summary>
    /// The default of 3 is replaced by setSteps. Several getters clamp their index to
    /// TotalStepCount - 1.
    /// </summary>
    public int TotalStepCount = 3;

    public SuccesCat Category;
    public string ID;

    public string Title;
    public List<string> Description;//on ne crée pas de dictionnaire car ça empêche la sérialisation de la classe

    public bool IsHidden;
    public bool IsDisable;

    #region rewards
    public List<SafeInt> SoftCurrencyReward;
    public List<int> HardCurrencyReward;
    public List<int> XPReward;
    public List<int> CardReward;
    public List<CommonLoader.SpecialItem> ItemsRewardStep;//1 next item by step, but can be 0 (not refresh current data) or -1 (item disable)
    public List<int> ItemsRewardStepAmound;
    public List<int> ItemsRewardStep_upgrade;
    #endregion

    #region vars related to steps
    public List<int> VarStepData;//fait le lien entre le nombre de caractères dans la description et le nombre d'étape de validation du succès
    #endregion
    /// <summary>
    /// Every reward list starts empty, so the count-guarded getters return 0 rather than throwing.
    /// Description is not created here.
    /// </summary>
    public Success()
    {
        XPReward = new List<int>();
        CardReward = new List<int>();
        SoftCurrencyReward = new List<SafeInt>();
        HardCurrencyReward = new List<int>();
        ItemsRewardStepAmound = new List<int>();
        ItemsRewardStep = new List<CommonLoader.SpecialItem>();
        ItemsRewardStep_upgrade = new List<int>();
        VarStepData = new List<int>();
        CurrentStep = 0;
    }

    public string GetTitle()
    {
        return Title;
    }
    public string GetDescription()
    {
        // A hidden success that is still locked returns a fixed text key instead of its real
        // description.
        if (IsHidden && State == SuccesState.Locked)
        {
            return "AHD";
        }
        // The index is clamped so a finished success keeps showing its last text. With
        // TotalStepCount 3 and CurrentStep 3, it reads Description[2].
        return Description[Mathf.Min(CurrentStep, TotalStepCount - 1)];
    }


    /// <summary>
    /// Meta status is decided only by matching Title against three fixed values. It chooses the
    /// prefab and the init path in SuccesManagerUI.
    /// </summary>
    public bool IsMetaSucces()
    {
        return Title == "AD013T" || Title == "AP012T" || Title == "AA015T";
    }

    #region recompenses
    public int GetSoftReward()
    {
        return GetSoftReward(CurrentStep);
    }
    public int GetSoftReward(int step)
    {
        // Steps beyond the list yield 0. The SafeInt entry is cast to int.
        if (SoftCurrencyReward.Count > step) return (int)SoftCurrencyReward[step];
        return 0;
    }
    public int GetVarStep()
    {
        if (VarStepData.Count > CurrentStep) return VarStepData[CurrentStep];
        // If no threshold is defined for the current step, int.MaxValue is returned.
        return int.MaxValue;
    }

    public int GetHardReward()
    {
        return GetHardReward(CurrentStep);
    }
    public int GetHardReward(int step)
    {
        if (HardCurrencyReward.Count > step) return HardCurrencyReward[step];
        return 0;
    }

    public int GetCardReward()
    {
        return GetCardReward(CurrentStep);
    }
    public int GetCardReward(int Steps)
    {
        // The guard checks the raw step, but the read is clamped. With 3 entries and Steps 1, it
        // reads index 1.
        if (CardReward.Count > Steps)
            return CardReward[Mathf.Min(Steps, TotalStepCount - 1)];
        return 0;
    }
    public int GetXpReward()
    {
        return GetXpReward(CurrentStep);
    }
    public int GetXpReward(int Steps)
    {
        if (XPReward.Count > Steps)
            return XPReward[Mathf.Min(Steps, TotalStepCount - 1)];
        return 0;
    }

    #region parseur
    /// <summary>
    /// An unrecognised code leaves Category unchanged.
    /// </summary>
    public void SetCategory(string CatDef)
    {
        if (CatDef == "PRO") Category = SuccesCat.Progress;
        if (CatDef == "DEF") Category = SuccesCat.Defence;
        if (CatDef == "ATK") Category = SuccesCat.Attack;

    }
    public void setSteps(string str)
    {
        // If parsing fails, TryParse writes 0 into TotalStepCount, replacing the default.
        int.TryParse(str, out TotalStepCount);
    }
    #endregion
    #endregion

    #region Items
    public CommonLoader.SpecialItem GetItemReward()
    {
        return GetItemReward(CurrentStep);
    }
    public CommonLoader.SpecialItem GetItemReward(int steps)
    {
        // Unlike the currency getters there is no count guard, so each item list needs an entry
        // for every step up to TotalStepCount - 1.
        return ItemsRewardStep[Mathf.Min(steps, TotalStepCount - 1)];
    }

    public int GetItemRewardUpgrade()
    {
        return GetItemRewardUpgrade(CurrentStep);
    }
    public int GetItemRewardUpgrade(int step)
    {
        return ItemsRewardStep_upgrade[Mathf.Min(step, TotalStepCount - 1)];
    }

    public int GetItemRewardAmound()
    {
        return GetItemRewardAmound(CurrentStep);
    }
    public int GetItemRewardAmound(int step)
    {
        return ItemsRewardStepAmound[Mathf.Min(step, TotalStepCount - 1)];
    }
    #endregion
    #region reward release script

    /// <summary>
    /// handle everything when a new reward is released, needed ingame
    /// </summary>
    public void OnCollectReward()
    {
        AudioController.Play("Gui_Achievements_Buy");

        if (ID == "AD012" && GameTools.Player.TutorialStep < 3)//premier trophé collecté : tuto
        {
            GameTools.Player.TutorialStep = 3;
        }
        if (ID == "AP001" && GameTools.Player.TutorialStep < 7)//premier trophé collecté : tuto
        {
            GameTools.Player.TutorialStep = 7;
        }

        // After collecting, the success goes back to Locked for its next step, unless the step
        // increment below completes it.
        State = SuccesState.Locked;
        int xp = GetXpReward();
        DailyQuestSingleton.Instance.PushDailyQuest("M2014", xp);
        ScoringLevel.XPToAdd += xp;
        ScoringLevel.MedalToAdd += GetSoftReward();
        #region Card
        // GetCardReward is re-read on every iteration, and each card adds 1 to the AP020 counter.
        for (int k = 0; k < GetCardReward(); k++)
        {
            LootPlatinium();
        }
        #endregion

        Inventory playerInventory = LevelCreation.Instance.Inventory;
        Dictionary<ItemInfos, int> itemUpdated = new Dictionary<ItemInfos, int>();
        // If no ItemInfos is found, no item is added, but the inventory count update and network
        // push still run, with an empty dictionary.
        ItemInfos itemInfos = GetItemInfo(GetItemReward(), GetItemRewardUpgrade());
        if (itemInfos != null)
        {
            itemUpdated.Add(itemInfos, GetItemRewardAmound());
            // The item is added once per unit of the step's amount.
            for (int i = 0; i < GetItemRewardAmound(); i++)
                playerInventory.AddItem(itemInfos);
        }
        LevelCreation.Instance.UpdateInventoryCount(itemUpdated);
        NetworkWrapper.Instance.UpdatePlayerInventory(playerInventory.ToNode(), null);

        // The step advances only after every reward getter above has read the step being
        // collected. With TotalStepCount 3, going from 2 to 3 sets Completed.
        CurrentStep++;
        if (CurrentStep >= TotalStepCount)
        {
            State = SuccesState.Completed;
        }
        SuccesManager.Instance.NeedSaveSucces(this);
        if (State == SuccesState.Completed)
        {
            // A completed success adds 1 to its category's counter in SuccesManager.
            if (Category == SuccesCat.Attack) SuccesManager.Instance.AddVarData("AA099", 1);
            if (Category == SuccesCat.Defence) SuccesManager.Instance.AddVarData("AD099", 1);
            if (Category == SuccesCat.Progress) SuccesManager.Instance.AddVarData("AP099", 1);
        }
    }
    void LootPlatinium()
    {
        SuccesManager.Instance.AddVarData("AP020", 1);
    }

    ItemInfos GetItemInfo(CommonLoader.SpecialItem item, int upgrade)
    {
        return MacroItemInfos.Instance.GetItemFromType(item, upgrade);
    }
    #endregion

    #region IComparable implementation
    public int CompareTo(Success other)
    {
        // The operands are swapped, giving descending ID order, so "AP001" sorts before "AD012".
        return other.ID.CompareTo(this.ID);
    }
    #endregion
}
