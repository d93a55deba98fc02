/*
 * Serializable per-difficulty multipliers for life, range, damage and shoot rate, all defaulting
 * to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamInfosDifficultyModifier
{
    public string ReferenceName;
    public int DifficultyIndex = 1;
    public float LifeModifier = 1f;
    public float RangeModifier = 1f;
    public float DamageModifier = 1f;
    public float ShootRateModifier = 1f;
}
