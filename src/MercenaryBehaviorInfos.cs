/*
 * Base mercenary behaviour settings: a special-weapon range multiplier, 1 by default.
 */
using UnityEngine;

public class MercenaryBehaviorInfos
{
    public float RangeModifierSpecialWeapon = 1f;
}
