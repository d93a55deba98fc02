using System;
using UnityEngine;

/// <summary>
/// Orders by matching factor only; it never returns 0, so equal factors still get a fixed order,
/// and comparing an item with itself reports -1.
/// </summary>
public class SplitCandidate : IComparable<SplitCandidate>
{
    public int m_id;
    public float m_matchingFactor;

    public SplitCandidate(int id, float matchingFactor)
    {
        m_id = id;
        m_matchingFactor = matchingFactor;
    }

    public int CompareTo(SplitCandidate other)
    {
        if (this.m_matchingFactor > other.m_matchingFactor)
            return 1;
        else
            return -1;
    }
}
