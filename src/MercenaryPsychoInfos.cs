/*
 * Serializable tuning: starting life, two shield ranges, and width and height curves.
 */
using System;
using UnityEngine;

[Serializable]
public class MercenaryPsychoInfos : MercenaryBehaviorInfos
{
    public AnimationCurve CurveWidth;
    public AnimationCurve CurveHeigth;

    public int Life = 200;
    public float ShieldRange = 10;
    public float VisualShieldRange = 2;
}
