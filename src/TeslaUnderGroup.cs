/*
 * Runs one looped chain of tesla field members that fire one after another. FindUnderGroup groups
 * the members and ComputeFirstChildren orders them by Index; it must run before Update. Each time
 * its timer expires, Update moves a window one step along that order: lightning starts at the
 * current member, feedback starts two ahead and lightning stops behind. OnDestroyChild and
 * Unregister relink the chain or shut it down as members go.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class TeslaUnderGroup
{
    public TeslaFieldBehavior First;
    public int StartIndex;
    public bool OnScreen;
    /// <summary>
    /// Counts every undergroup built; each new one takes the next value as its index, and Update
    /// checks that index's parity.
    /// </summary>
    public static int UndergroupsCount;

    int m_underGroupIndex;
    float m_timer;
    float m_nextActionTime;
    bool m_disabled;
    int m_currentIndex;
    bool m_launched;

    /// <summary>
    /// Window around CurrentIndex: slots 0 to 4 hold the current member and the next four, slot 5
    /// holds the member two back and slot 6 the one just behind.
    /// </summary>
    TeslaFieldBehavior[] m_currentTeslaList = new TeslaFieldBehavior[7];
    List<TeslaFieldBehavior> m_teslaMembers = new List<TeslaFieldBehavior>();

    //Tesla Sorted by index
    public List<TeslaFieldBehavior> SortedMemberList = new List<TeslaFieldBehavior>();

    public TeslaUnderGroup(List<TeslaFieldBehavior> members)
    {
        foreach (var member in members)
            member.UnderGroup = this;

        m_teslaMembers.AddRange(members);
        m_underGroupIndex = UndergroupsCount++;
    }

    /// <summary>
    /// Returns the undergroup in group that already holds groupedTeslas[0]; otherwise it builds one
    /// from groupedTeslas without duplicates and adds it to group. groupedTeslas must not be empty.
    /// </summary>
    public static TeslaUnderGroup FindUnderGroup(TeslaGroup group, List<TeslaFieldBehavior> groupedTeslas)
    {
        foreach (var underGroup in group.UnderGroups)
        {
            if (underGroup.ContainsMember(groupedTeslas[0]))
                return underGroup;
        }

        var listTeslaFieldBehavior = new List<TeslaFieldBehavior>();

        foreach (var tesla in groupedTeslas)
        {
            if (!listTeslaFieldBehavior.Contains(tesla))
                listTeslaFieldBehavior.Add(tesla);
        }

        var undergGroup = new TeslaUnderGroup(listTeslaFieldBehavior);

        group.UnderGroups.Add(undergGroup);

        return undergGroup;
    }

    //Update undergroup Tesla each frame
    public void Update()
    {
        // While a sweep percentage is set, only undergroups with an odd index keep stepping.
        if ((GlobalsVariables.TeslaSweepedPercent > 0.0f && m_underGroupIndex % 2 == 0) || m_disabled)
            return;
     
        m_timer += Time.deltaTime;
        if (m_timer < m_nextActionTime && !m_disabled)
            return;

        m_timer = 0.0f;

        // With TeslaSize 1, or fewer than three members, the member just behind stops lightning
        // after a longer delay; with TeslaSize 2 the member two back stops, so a longer trail
        // stays lit.
        if (GlobalsVariables.TeslaSize == 1 || SortedMemberList.Count < 3)
        {
            if (!m_currentTeslaList[0].IsLast)
                m_currentTeslaList[6].StopLightning(First.ThunderLifeTime * (GlobalsVariables.TeslaSpeed + 0.5f));
        }
        else if (GlobalsVariables.TeslaSize == 2)
        {
            if (!m_currentTeslaList[6].IsLast)
                m_currentTeslaList[5].StopLightning(First.ThunderLifeTime);
        }

        if (!m_currentTeslaList[0].IsLast)
        {
            m_currentTeslaList[0].LaunchLightning(0.0f);
            m_currentTeslaList[1].StopFeedBack(First.ThunderLifeTime);
        }
        else
        {
            m_currentTeslaList[0].FeedbackFinished = true;
        }

        if (m_currentTeslaList[6].IsLast)
            m_currentTeslaList[5].StopLightning(First.ThunderLifeTime);

        m_currentTeslaList[2].StartFeedBack(GlobalsVariables.TeslaSpeed);
        // Advancing rebuilds the window, so the check below reads the new current member: the last
        // one waits ThunderLifeTime, any other waits DelayChangingPlot scaled by TeslaSpeed.
        CurrentIndex++;

        if (m_currentTeslaList[0].IsLast)
            m_nextActionTime = First.ThunderLifeTime;
        else
            m_nextActionTime = First.DelayChangingPlot * GlobalsVariables.TeslaSpeed;
    }

    void LaunchFeedBack()
    {
    }

    /// <summary>
    /// Values at or past the member count reset to 0 rather than wrap. With 5 members and index 0
    /// the window holds members 0, 1, 2, 3 and 4, then 3 and 4 in the slots behind.
    /// </summary>
    public int CurrentIndex
    {
        get { return m_currentIndex; }
        set
        {
            if (value >= SortedMemberList.Count)
                m_currentIndex = 0;
            else
                m_currentIndex = value;

            m_currentTeslaList[0] = SortedMemberList[m_currentIndex];
            m_currentTeslaList[1] = SortedMemberList[(m_currentIndex + 1) % SortedMemberList.Count];
            m_currentTeslaList[2] = SortedMemberList[(m_currentIndex + 2) % SortedMemberList.Count];
            m_currentTeslaList[3] = SortedMemberList[(m_currentIndex + 3) % SortedMemberList.Count];
            m_currentTeslaList[4] = SortedMemberList[(m_currentIndex + 4) % SortedMemberList.Count];

            //back of 2 index
            m_currentTeslaList[5] = SortedMemberList[mod((m_currentIndex - 2), SortedMemberList.Count)];
            //back of 1 index
            m_currentTeslaList[6] = SortedMemberList[mod((m_currentIndex - 1), SortedMemberList.Count)];
        }
    }

    /// <summary>
    /// Keeps the remainder in 0 to m - 1: mod(-2, 5) is 3, where -2 % 5 gives -2.
    /// </summary>
    int mod(int x, int m)
    {
        int r = x % m;
        return r >= 0 ? r : r + m;
    }

    //desactive undergroup by the last tesla
    public void Unregister(TeslaFieldBehavior tesla)
    {
        // Only the given tesla stays flagged as first, and every member is told the group is gone
        // before the chain is disabled.
        for (var i = 0; i < SortedMemberList.Count; i++)
        {
            SortedMemberList[i].IsFirst = SortedMemberList[i] == tesla;
            SortedMemberList[i].OnGroupDestroy();
        }

        CurrentIndex = 0;
        m_disabled = true; 
    }

    /// <summary>
    /// With more than one member left, the order is rebuilt and any member whose NextPoint was the
    /// removed tesla is linked to its successor; otherwise each remaining member stops, runs
    /// DestroyPlot and the chain is disabled.
    /// </summary>
    public void OnDestroyChild(TeslaFieldBehavior tesla)
    {
        m_teslaMembers.Remove(tesla);
       
        if (m_teslaMembers.Count > 1)
        {
            ComputeFirstChildren();

            for (var i = m_teslaMembers.Count - 1; i >= 0; i--)
            {
                SortedMemberList[i].OnGroupDestroy();
                
                if (SortedMemberList[i].NextPoint == tesla)
                    SortedMemberList[i].NextPoint = SortedMemberList[(i + 1) % SortedMemberList.Count];
            }
        }
        else
        {
            for (var i = m_teslaMembers.Count - 1; i >= 0; i--)
            {
                m_teslaMembers[i].StopLightning(0.0f);
                m_teslaMembers[i].StartCoroutine(m_teslaMembers[i].DestroyPlot());
                m_teslaMembers.RemoveAt(i);
            }

            m_disabled = true;
        }

        CurrentIndex = 0;
    }

    bool ContainsMember(TeslaFieldBehavior teslaFieldBehavior)
    {
        return m_teslaMembers.Contains(teslaFieldBehavior);
    }

    internal void ComputeFirstChildren()
    {
        // Index order sets the firing order; the last member is marked as extremity and linked
        // back to First, which closes the loop. Needs at least one member.
        SortedMemberList = m_teslaMembers.OrderBy(o => o.Index).ToList();
        First = SortedMemberList[0];
        First.IsFirst = true;
        SortedMemberList[SortedMemberList.Count - 1].IsExtremity = true;
        SortedMemberList[SortedMemberList.Count - 1].NextPoint = First;
        m_nextActionTime = First.DelayChangingPlot * GlobalsVariables.TeslaSpeed;
        CurrentIndex = 0;
    }

    internal void ComputeOnScreen()
    {
        // True when any member is on screen, false when there are no members.
        OnScreen = false;
      
        foreach (var m_teslaMember in m_teslaMembers)
            OnScreen |= m_teslaMember.OnScreen;
    }
}
