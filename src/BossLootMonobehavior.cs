/*
 * Configures a loot crate. It creates a BossLootUnit, holds the table of items the crate can
 * release, and picks one by weight from those whose soldier requirement team 0 currently meets.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossLootMonobehavior : UnitMonoBehaviour
{
    [System.Serializable]
    public class BossLootItemInformation
    {
        public CommonLoader.SpecialItem Item;
        public int RequiredSolider = 0;
        public int Upgrade = 1;
        public float Weight = 1.0f;
    }

    public List<BossLootItemInformation> ItemInfos;

    public GameObject PrefabExplosion;
    public Vector3 OffsetExplosion;

    [HideInInspector]
    public string WorldTagName;

    public int FirstSpawnTimer = 35;
    public int SpawnTimer = 40;
    public int PowerUpFrequency = 5;
    public int GaugeToAdd = 50;

    protected override Unit CreateUnit()
    {
        return new BossLootUnit();
    }

    public bool TryGetPowerUp()
    {
        return ClassicGameplay.Instance.CanSpawnPowerUp();
    }

    /// <summary>
    /// Weighted pick among eligible items. With weights 1 and 3 the total is 4; a roll of 2.5
    /// leaves 1.5 after the first item and -1.5 after the second, so the second is returned.
    /// </summary>
    public BossLootItemInformation GetRandomItem()
    {
        int soldierCount = SoldiersManager.Instance.GetTeamSoldierCount(0);
        List<BossLootItemInformation> candidates = new List<BossLootItemInformation>();
        
        float totalWeight = 0.0f;
        foreach (var item in ItemInfos)
        {
            if (item.RequiredSolider > soldierCount)
                continue;

            totalWeight += item.Weight;
            candidates.Add(item);
        }

        float r = Random.Range(0.0f, totalWeight);
        foreach (var item in candidates)
        {
            r -= item.Weight;
            if (r <= 0.0f)
                return item;
        }

        Debug.LogError("Marco tu sais pas compter");
        return candidates[0];
    }
}
