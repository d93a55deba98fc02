/*
 * Holds one daily quest's progress and reward, and syncs it to the server through NetworkWrapper
 * on each change. Advance and Reset change CurrentValue, VerifyQuest moves the quest to Unlocked
 * once GetCurrentValue reaches TresholdValue, and OnCollectReward marks it Completed and queues
 * the reward on ScoringLevel.
 */
using System.Collections.Generic;

public class DailyQuest
{
    public SuccesState State;
    
    public string ID; // Id Mission have the same id in the bead
    public string Localisation;
    public int TresholdValue;
    
    public int CurrentValue;
    public int rewardCount;
    public DailyRewardType DailyRewardType;

    public int QuestColor;

    public void Advance(int amount)
    {
        CurrentValue += amount;
        StoreQuest();
        VerifyQuest();
    }

    public void Reset()
    {
        CurrentValue = 0;
        StoreQuest();
    }

    public void VerifyQuest()
    {
        // A Completed quest is never moved back; reaching exactly the threshold, e.g. 5 of 5, is
        // enough to unlock.
        int cq = GetCurrentValue();
        if (cq >= TresholdValue && State != SuccesState.Completed)
        {
            State = SuccesState.Unlocked;
        }
    }

    public int GetCurrentValue()
    {
        // For M3011, CurrentValue packs flags as powers of two (see
        // DailyQuestManager.CheckParticularAdvanceQuest), so progress is the number of set flags;
        // 5 (1 + 4) counts as 2.
        if(ID == "M3011")
        {
            if(CurrentValue == 0)
            {
                return 0;
            }

            List<bool> bList = GameTools.GetListFromConcatID(CurrentValue, GlobalsVariables.ConcatMapCount);
            int c = 0;
            for (int i = 0; i < bList.Count; i++)
            {
                if (bList[i])
                {
                    c++;
                }
            }
            return c;
        }
        return CurrentValue;
    }

    public void StoreQuest()
    {
        NetworkWrapper.Instance.UpdateDailyQuest(ID, CurrentValue, (int)State, null);
    }

    public void OnCollectReward()
    {
        AudioController.Play("Gui_Achievements_Buy");
        State = SuccesState.Completed;

        // Only the accumulator matching DailyRewardType grows; CARD and any other type add nothing
        // here.
        ScoringLevel.XPToAdd += (DailyRewardType == DailyRewardType.XP) ? rewardCount : 0;
        ScoringLevel.MedalToAdd += (DailyRewardType == DailyRewardType.SOFT) ? rewardCount : 0;
        ScoringLevel.PrismToAdd += (DailyRewardType == DailyRewardType.HARD) ? rewardCount : 0;

        NetworkWrapper.Instance.UpdateDailyQuest(ID, CurrentValue, (int)State, UpdateDailyQuestResult);
    }

    private void UpdateDailyQuestResult(HttpServiceJSONCall.ConnectionState connectionState, SimpleJSON.JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            return;
        }
    }
}
