/*
 * Holds per-category scoring points and their total as plain data.
 */
using UnityEngine;

public class ScoringMicroData
{
    public int ComboPoints;
    public float MedalPoints;
    public int SoldierPoints;
    public int TimePoint;
    public int TotalPoints;
}
