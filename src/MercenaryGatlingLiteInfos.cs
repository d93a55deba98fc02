/*
 * Serializable settings with the same four fields as MercenaryGatlingInfos.
 */
using UnityEngine;

[System.Serializable]
public class MercenaryGatlingLiteInfos : MercenaryBehaviorInfos
{
    public int Life;
    public float SleepAfterShoot;
    public int DamagePerShot;
    public float RangePerShot;
}
