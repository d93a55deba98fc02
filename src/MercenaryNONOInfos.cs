/*
 * Starting life and tank drop boost for the anti-tank robot.
 */
using System;
using UnityEngine;

[Serializable]
public class MercenaryNONOInfos : MercenaryBehaviorInfos
{
    public int Life = 200;

    public int DropBoostOnTank = 2;
}
