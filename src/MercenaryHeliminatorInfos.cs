/*
 * Serializable tuning for the anti-flyer mercenary; the whole object is handed to each cloud it
 * fires, while the mercenary itself reads life, shot delay, cloud cap, firing range and the rise
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class MercenaryHeliminatorInfos : MercenaryBehaviorInfos
{
    public bool OncePerWave;
    public float EffectDelay;
    public int Life = 300;
    public float DelayBeginShoot = 2;
    public int DamagePerSmokeShoot = 150;
    public float ShootBetweenDelay = 2;
    public int MaxCloudsCount = 6;
    public float CloudDuration = 3;
    public float CloudEffectDuration = 2.25f;
    public float CloudDistanceRange = 1;
    public float CloudEffectRange = 1.50f;
    public float AngleBetweenClouds = 1.5f;
    public bool InstantCloudRise = true;

    public float SmokeRangeShoot = 20;
}
