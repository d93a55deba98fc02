/*
 * Builds the day's DailyQuest list from server JSON and routes gameplay progress into it. Create
 * pairs each quest definition with saved progress, replaces untranslated ones with placeholders
 * and pads the list to three. CheckAdvanceQuest and CheckParticularAdvanceQuest advance matching
 * Locked quests and update the AP027 and AP028 counters in SuccesManager, using m_lastSuccesDate
 * from SetLastQuestSucces. Update shows the quest button when the feature is enabled and toggles
 * the notification pastille when a reward is claimable.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class DailyQuestManager
{
    public List<DailyQuest> DailyQuests;

    private bool m_needShowPatille;

    public bool NeedShowPastille { get { return m_needShowPatille; } set { m_needShowPatille = value; } }

    private DateTime m_lastSuccesDate;

    /// <summary>
    /// Pastille state from the previous Update, so the pastille is only switched on a change.
    /// </summary>
    private bool m_previousPastilleActive = false;

    private NewPastilleBehavior Pastille;

    /// <summary>
    /// The GameObject named DailyQuestItemPastille must exist in the scene when this runs; it is
    /// hidden until CheckDrawPastille decides otherwise.
    /// </summary>
    public void Create(JSONNode node, int color, JSONNode currentQuestNode)
    {
        DailyQuests = new List<DailyQuest>();

        GameObject go = GameObject.Find("DailyQuestItemPastille");

        Pastille = go.GetComponent<NewPastilleBehavior>();
        go.SetActive(false);

        Dictionary<string, int> questAvancement = new Dictionary<string, int>();
        Dictionary<string, int> questVariableCount = new Dictionary<string, int>();
        // Saved progress keyed by quest ID: state_id becomes the quest's SuccesState and
        // variable_count its CurrentValue.
        if(currentQuestNode != null && currentQuestNode.ChildrenDict != null)
        {
            foreach(KeyValuePair<string,JSONNode> kvp in currentQuestNode.ChildrenDict)
            {
                JSONNode nod = kvp.Value;
                questAvancement.Add(kvp.Key, nod["state_id"].AsInt);
                questVariableCount.Add(kvp.Key, nod["variable_count"].AsInt);
            }
        }

        foreach (var kvp in node.ChildrenDict)
        {
            string key = kvp.Key;

            // NOT TRANSLTED !!!;
            if (TranslationBase.Instance.GetTranslationFor(key) == key)
            {
                DailyQuest dq = new DailyQuest();
                dq.ID = "QUEST_UNAVAILABLE";
                dq.Localisation = "QUEST_UNAVAILABLE";
                DailyQuests.Add(dq);

                Logger.LogError("Can't find translation for mission : '" + key + "'");
                continue;
            }

            JSONNode value = kvp.Value;

            DailyQuest quest = new DailyQuest();
            quest.ID = key;

            quest.TresholdValue = value["quantity"].AsInt;

            // Any other reward_type string leaves DailyRewardType at its default.
            string type = value["reward_type"];
            if (type == "XP")
            {
                quest.DailyRewardType = DailyRewardType.XP;
            }
            else if (type == "SC")
            {
                quest.DailyRewardType = DailyRewardType.SOFT;
            }
            else if (type == "HC")
            {
                quest.DailyRewardType = DailyRewardType.HARD;
            }

            quest.Localisation = kvp.Key;
            
            if(value["color_offset"] != null)
                quest.QuestColor = (value["color_offset"].AsInt + color) % 6;
            else
                quest.QuestColor = -1;

            quest.rewardCount = value["reward_quantity"].AsInt;

            if (questAvancement.ContainsKey(key))
            {
                quest.State = (SuccesState)questAvancement[key];
                quest.CurrentValue = questVariableCount[key];
            }

            DailyQuests.Add(quest);

            // Re-checks loaded progress so a quest already at its threshold shows as claimable.
            quest.VerifyQuest();
        }
        // Fake item
        if(node.ChildrenDict.Count < 3)
        {
            for (int i = node.ChildrenDict.Count; i < 3; i++)
            {
                DailyQuest dq = new DailyQuest();
                dq.ID = "QUEST_UNAVAILABLE";
                dq.Localisation = "QUEST_UNAVAILABLE";
                DailyQuests.Add(dq);
            }
        }

        // No saved progress means a fresh set: flag the pastille and store the first quest's
        // initial values.
        if (currentQuestNode == null || currentQuestNode.ChildrenDict == null || currentQuestNode.ChildrenDict.Count == 0)
        {
            NeedShowPastille = true;
            SetEmptyQuest();
        }
    }

    private void SetEmptyQuest()
    {
        if (DailyQuests.Count > 0)
        {
            DailyQuests[0].StoreQuest();
        }
    }

    public void Update(GameObject dailyQuestButton)
    {
        CheckDrawPastille(dailyQuestButton);
    }

    private void CheckDrawPastille(GameObject dailyQuestButton)
    {
        bool needDraw = NeedDrawPatille();
        bool DrawPastille = needDraw && GlobalsVariables.DailyQuestEnable;

        // Reveals the quest button with a bump once the feature is enabled.
        if(GlobalsVariables.DailyQuestEnable && !dailyQuestButton.activeSelf)
        {
            dailyQuestButton.SetActive(true);
            GenericTool.TweenScaleBumpIn(dailyQuestButton, Vector3.one);
        }

        if (m_previousPastilleActive != DrawPastille)
        {
            if (DrawPastille)
            {
                Pastille.gameObject.SetActive(true);
                Pastille.setNewIcon();
            }
            else
            {
                Pastille.gameObject.SetActive(false);
            }
        }
        m_previousPastilleActive = DrawPastille;
    }

    private bool NeedDrawPatille()
    {
        bool leave = true;

        if (GameTools.Player == null)
        {
            return false;
        }

        // Tooltip flag 6 being true suppresses the pastille, even when a reward is waiting.
        bool displayTooltip = GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null &&
                          GameTools.Player.ToolTipsNeeded.Count > 6 && GameTools.Player.ToolTipsNeeded[6] == leave;

        return (NeedShowPastille || HasCompleteOnQuest()) && (!displayTooltip);
    }

    private bool HasCompleteOnQuest()
    {
        if(GameTools.Player == null)
        {
            return false;
        }

        return HasCompleteOneQuest();
    }

    public void SetLastQuestSucces(string str)
    {
        // An empty string or the literal "null" with its quotes resets to DateTime.MinValue, so
        // any server date counts as many days later.
        if (!string.IsNullOrEmpty(str) && str != "\"null\"")
        {
            m_lastSuccesDate = GameTools.ParseDate(str);
        }
        else
        {
            m_lastSuccesDate = DateTime.MinValue;
        }
    }

    public void VerifyDailyQuestSucces()
    {
        DateTime currentTime = GameTools.Player.ServerTime;

        // Two or more calendar days since the last success reset AP028, e.g. last success on day
        // 10 and today day 12.
        if ((currentTime.Date - m_lastSuccesDate.Date).Days >= 2)
        {
            SuccesManager.Instance.SetVarData("AP028", 0);
        }
    }

    public void CheckAdvanceQuest(string questID, int amount, int color = -1)
    {
        if(DailyQuests == null)
        {
            return;
        }

        // Non-Locked quests are counted before and after advancing, to tell whether this call
        // unlocked one.
        int prevCompleteValue = 0;
        foreach(DailyQuest dq in DailyQuests)
        {
           if(dq.State != SuccesState.Locked)
           {
                prevCompleteValue ++;
           }
        }

        foreach(DailyQuest dq in DailyQuests)
        {
            // IDs match case-insensitively; only Locked quests advance, and when both the call and
            // the quest carry a color they must match.
            if(string.Compare(questID, dq.ID, true) == 0)
            {
                if (dq.State == SuccesState.Locked)
                {
                    if (color == -1 || (dq.QuestColor == -1 || color == dq.QuestColor))
                    {
                        dq.Advance(amount);
                    }
                }
            } 
        }

        int currentValue = 0;
        foreach(DailyQuest dq in DailyQuests)
        {
            if(dq.State != SuccesState.Locked)
            {
                currentValue ++;
            }
        }
        // AP027 gets the number of unlocked or completed quests; AP028 is bumped only when that
        // number grew.
        SuccesManager.Instance.SetVarData("AP027", currentValue);

        if(currentValue > prevCompleteValue)
        {
            CheckQuestSuccesDayByDay();
        }
    }

    private void CheckQuestSuccesDayByDay()
    {
        DateTime currentTime = GameTools.Player.ServerTime;

        // A new unlock on a later day than the last success adds one to AP028; on the same day it
        // adds one only while AP028 is still 0, e.g. right after a reset.
        if ((currentTime.Date - m_lastSuccesDate.Date).Days >= 1)
        {
            SuccesManager.Instance.AddVarData("AP028", 1);
        }
        else if (SuccesManager.Instance.GetVarData("AP028") == 0)
        {
            SuccesManager.Instance.AddVarData("AP028", 1);
        }
    }

    public void CheckParticularAdvanceQuest(string mission, int newIndex)
    {
        if (DailyQuests == null)
            return;

        foreach(DailyQuest dq in DailyQuests)
        {
            if(string.Compare(mission, dq.ID, true) == 0)
            {
                if(dq.State == SuccesState.Locked)
                {
                    // For M3011, CurrentValue is rebuilt from the flag list as a sum of powers of
                    // two: [true] plus newIndex 2 gives [true, false, true] = 1 + 4 = 5.
                    if(mission == "M3011")
                    {
                        int count = dq.CurrentValue;
                        List<bool> bList = GameTools.GetListFromConcatID(count, GlobalsVariables.ConcatMapCount);
                        // Extends the list with false so newIndex is in range.
                        while (bList.Count < (newIndex + 1))
                            bList.Add(false);
                        bList[newIndex] = true;

                        count = 0;
                        for(int i = 0; i < bList.Count; i++)
                        {
                            if (bList[i])
                            {
                                count += (int)Mathf.Pow(2, i);
                            }
                        }

                        dq.CurrentValue = count;
                        dq.VerifyQuest();
                        dq.StoreQuest();
                    }
                }
            }
        }
        VerifyDailyQuestSucces();
    }

    public void ResetQuest(string questID)
    {
        if (DailyQuests == null)
        {
            return;
        }

        foreach (DailyQuest dq in DailyQuests)
        {
            if (string.Compare(questID, dq.ID, true) == 0)
            {
                dq.Reset();
            }
        }
    }

    /// <summary>
    /// True when at least one quest's reward is claimable but not yet collected.
    /// </summary>
    public bool HasCompleteOneQuest()
    {
        if (DailyQuests == null)
        {
            return false;
        }

        foreach (DailyQuest dq in DailyQuests)
        {
            if (dq.State == SuccesState.Unlocked)
            {
                return true;
            }
        }
        return false;
    }
}
