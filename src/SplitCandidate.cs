using System;
using UnityEngine;

/// <summary>
/// Orders by matching factor only; equal factors compare as 0,
/// and comparing an item with itself reports 0.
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
        return this.m_matchingFactor.CompareTo(other.m_matchingFactor);
    }
}
