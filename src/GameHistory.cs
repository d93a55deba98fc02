/*
 * Records gameplay actions between StartRecord and StopRecord, merging close LoseSoldier events,
 * and turns them into an '@'-separated string whose times are normalized to the recording span.
 * CreateFromText rebuilds a history from that string, so a loaded history holds times from 0 to 1
 * rather than game times. Query methods find capture start and end actions, map the number of
 * capture starts to a progression value, and total item-caused soldier losses per item type by
 * looking up each loss's position on the currently selected opponent map.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

class GameHistory
{
    /// <summary>
    /// Separates the count and each action record; splitting uses only its first character.
    /// </summary>
    private const string Separator = "@";

    float m_startTimer;
    float m_endTimer;
    bool  m_isRecording;

    List<GameAction> m_actions;

    public GameHistory()
    {
        m_actions = new List<GameAction>();
    }


    public List<GameAction> Actions
    {
        get { return m_actions; }
    }

    /// <summary>
    /// Out-of-range indexes return null instead of throwing.
    /// </summary>
    public GameAction GetAction(int index)
    {
        if (index >= m_actions.Count || index < 0)
        {
            return null;
        }
        return m_actions[index];
    }

    public int ActionsCount
    {
        get { return m_actions.Count; }
    }

    /// <summary>
    /// Null on an empty history; AddAction relies on this for its first action.
    /// </summary>
    public GameAction LastGameAction
    {
        get
        {
            if (m_actions.Count == 0)
                return null;

            return m_actions[m_actions.Count - 1];
        }
    }


    public static GameHistory CreateFromText(string description)
    {
        GameHistory history = new GameHistory();

        string[] splitString = description.Split(Separator[0]);
        int index = int.Parse(splitString[0]);
        for (int i = 1; i < splitString.Length; ++i)
        {
            // The record string ends with a separator, so the last segment is empty and is skipped
            // here along with "#" markers.
            if (string.IsNullOrEmpty(splitString[i]) || splitString[i] == "#")
                continue;

            GameAction ga = GameAction.CreateFromText(splitString[i]);
            history.m_actions.Add(ga);
        }
        return history;
    }

    public void StartRecord()
    {
        m_startTimer = Time.time;
        m_isRecording = true;
    }

    public void StopRecord()
    {
        m_endTimer = Time.time;
        m_isRecording = false;
    }

    /// <summary>
    /// Actions arriving outside recording are dropped. A LoseSoldier within 5 seconds of a previous
    /// LoseSoldier entry is added to it: at t=10 with 2 and t=13 with 1 the entry becomes 3, but
    /// t=16 starts a new entry, because the kept entry keeps its first timer of 10.
    /// </summary>
    public void AddAction(GameAction action)
    {
        if (!m_isRecording)
            return;

        GameAction gameAction = LastGameAction;
        if (gameAction != null && action.IsCumulativeGameAction() &&
            gameAction.ActionType == action.ActionType && (action.Timer - gameAction.Timer) < 5)
        {
            gameAction.Value += action.Value;
            return;
        }

        m_actions.Add(action);

    }

	/// <summary>
	/// Returns -1 when no capture has started.
	/// </summary>
	public int GetFirstCaptureIndex()
	{
		for(int i =0; i < m_actions.Count; ++i)
		{
			if(m_actions[i].ActionType == GameAction.GameActionType.CapturePointStart)
			{
				return i;
			}
		}
		return -1;
	}

    public int GetFirstCaptureEndIndex()
    {
        for (int i = 0; i < m_actions.Count; ++i)
        {
            if (m_actions[i].ActionType == GameAction.GameActionType.CapturePointEnd)
            {
                return i;
            }
        }
        return -1;
    }

	/// <summary>
	/// Searches backward for the last CapturePointStart after the first CapturePointEnd. With no
	/// end the start index is -1, so the whole list is searched and the result can equal the first
	/// capture index.
	/// </summary>
	public int GetSecondCaptureIndex()
	{
		int index = GetFirstCaptureEndIndex ();
		for(int i =m_actions.Count-1; i > index; --i)
		{
			if(m_actions[i].ActionType == GameAction.GameActionType.CapturePointStart)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Only the number of capture starts decides the result, and the end count matters only with
	/// exactly one start: 0 starts give 0.25, 1 gives 1.25 or 2.25 once any end exists, 2 or 3 give
	/// 3.25, and 4 or more fall back to 0.25.
	/// </summary>
	public float GetProgression()
	{
		int nb_capturepoint_start = 0;
		int nb_capturepoint_end = 0;
		foreach(GameAction action in Actions)
		{
			if(action.ActionType == GameAction.GameActionType.CapturePointStart)
			{
				nb_capturepoint_start++;
			}
            if (action.ActionType == GameAction.GameActionType.CapturePointEnd)
            {
                nb_capturepoint_end++;
            }            
		}

        if (nb_capturepoint_start == 0)
        {
            return 0.25f;
        }
        else if (nb_capturepoint_start == 1)
        {
            return (nb_capturepoint_end > 0) ? 2.25f : 1.25f;
        }
        else if (nb_capturepoint_start == 2 || nb_capturepoint_start == 3)
        {
            return 3.25f;
        }
        return 0.25f;
	}


    /// <summary>
    /// Example: a LoseSoldier of 3 at normalized 0.1 and a LoseSoldierFromItem of 1 at position 17
    /// at 0.5 give "2@0 3 0.1@4 1 17 0.5@". StopRecord must run first so the end time is set;
    /// Unity's InverseLerp clamps to 0–1 and returns 0 when start and end are equal.
    /// </summary>
    public string SaveToText()
    {
        string output = m_actions.Count + Separator;
        foreach (GameAction action in Actions)
        {
            double normalizedTimer = System.Math.Round(GetNormalizedTimer(action.Timer) , 2);
            output = output + (int)action.ActionType + " " + action.Value + " ";
            if (action.Value2 != null)
            {
                output = output + action.Value2 + " ";
            }
            output = output + normalizedTimer + Separator;
        }
        return output;
    }

    /// <summary>
    /// Merges every later LoseSoldierFromItem with the same Value2 into the earliest one, which
    /// keeps its timer. The inner loop runs backward so RemoveAt(j) never shifts an entry that is
    /// still to be visited, and it removes only entries after i.
    /// </summary>
    public void GatherActions()
    {
        for (int i = 0; i < m_actions.Count; ++i)
        {
            GameAction currentAction = m_actions[i];
            if (currentAction.ActionType != GameAction.GameActionType.LoseSoldierFromItem)
                continue;
            
            for (int j = m_actions.Count - 1; j > i; --j)
            {
                GameAction action = m_actions[j];
                if (action.ActionType != GameAction.GameActionType.LoseSoldierFromItem)
                    continue;
                
                if (currentAction.Value2 == action.Value2)
                {
                    currentAction.Value += action.Value;
                    m_actions.RemoveAt(j);
                }
            }
        }
    }

    private float GetNormalizedTimer(float time)
    {
        return Mathf.InverseLerp(m_startTimer, m_endTimer, time);
    }

    /// <summary>
    /// Sums Value per item type found at each loss's encoded position on the selected opponent map,
    /// then sorts by kills in descending order; List.Sort is unstable, so equal totals come back in
    /// no fixed order.
    /// </summary>
    private List<KeyValuePair<int,int>> CreateDeadlyUnitDictionnary()
    {
        Dictionary<int, int> dico = new Dictionary<int, int>();

        foreach(GameAction ga in m_actions)
        {
            if (ga.ActionType != GameAction.GameActionType.LoseSoldierFromItem)
                continue;

            int index = (int)ga.Value2;//encoded position
  
            int itemType = LevelAttack.OpponentMapDescription.GetItemAt(LevelAttack.CurrentMapToAttackSelected , index);
            
            if (!dico.ContainsKey(itemType))
            {
                dico.Add(itemType, 0);
            }

            dico[itemType] = dico[itemType] + ga.Value;
        }

        List<KeyValuePair<int, int>> list = dico.ToList();
        list.Sort((firstPair, nextPair) => nextPair.Value.CompareTo(firstPair.Value));
        return list;
    }
    /// <summary>
    /// Walks the sorted list from its end, so the JSON array runs from fewest to most kills, each
    /// entry as {"unit_id", "kills"}.
    /// </summary>
    internal JSONNode GetDangerousUnits()
    {
        JSONArray ja = new JSONArray();
        var list = CreateDeadlyUnitDictionnary();
        for (int i = list.Count - 1; i >= 0; --i)
        {
            JSONClass dico = new JSONClass();
            dico.Add("unit_id", new JSONData(list[i].Key));
            dico.Add("kills", new JSONData(list[i].Value));
            ja.Add(dico);
        }

        return ja;
    }

    /// <summary>
    /// The first entry of the descending list is the item type with most kills; -1 when no loss
    /// came from an item.
    /// </summary>
    public int GetDeadliestUnitID()
    {
        var list = CreateDeadlyUnitDictionnary();

        if (list.Count > 0)
        {
            return list[0].Key;
        }
        else
        {
            return -1;
        }
    }
}
