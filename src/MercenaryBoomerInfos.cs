/*
 * Serializable settings adding life, bomb damage, bomb cooldown and loading timer to the base
 * range multiplier.
 */
using System;
using UnityEngine;

[Serializable]
public class MercenaryBoomerInfos : MercenaryBehaviorInfos
{
    public int Life = 200;
    public int BombDamage = 11;
    public float BombCoolDown = 4f;
    public float LoadingBombTimer = 0.2f;
}
