/*
 * Provides lookups over serialized TerritoryChoice areas, each holding TerritoryInfos entries
 * identified by Difficulty. Awake publishes the instance in a static field, and OnDestroy clears
 * it. An area lookup with no matching AreaID logs an error and falls back to the first area. A
 * territory lookup with no matching difficulty falls back to that area's first entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class TerritoriesManager : MonoBehaviour
{
    public static TerritoriesManager Instance;

    public List<TerritoryChoice> TerritoryChoices;

    private void OnDestroy()
    {
        Instance = null;
    }

    void Awake()
    {
        Instance = this;
    }

    public void InitTerritoryStrongCost()
    {
        foreach (TerritoryChoice tChoice in TerritoryChoices)
        {
            foreach (TerritoryInfos tInfos in tChoice.Territories)
            {
            
                // Only difficulties 3 and 4 get StrongMoneyCost set, to 5 and 25; all other
                // entries keep their serialized value.
                if (tInfos.Difficulty == 3)
                    tInfos.StrongMoneyCost = 5;
                else if (tInfos.Difficulty == 4)
                    tInfos.StrongMoneyCost = 25;

            }
        }
    }

    public TerritoryChoice GetTerritoryChoice(int areaId)
    {
        foreach (TerritoryChoice territoryChoice in TerritoryChoices)
        {
            if (territoryChoice.AreaID == areaId)
                return territoryChoice;
        }
        Debug.LogError("Can't find area " + areaId);
        // This index throws if TerritoryChoices is empty.
        return TerritoryChoices[0];
    }

    public int GetLowestLevel(int areaId)
    {
        TerritoryChoice territoryChoice = GetTerritoryChoice(areaId);


        if (territoryChoice == null)
        {
            Debug.LogError("can't find areaId " + areaId);
            return 0;
        }


            // Because the minimum starts at int.MaxValue, an area with no territories returns
            // int.MaxValue; for difficulties 2, 1 and 3 the result is 1.
            int lowestLevel = int.MaxValue;


            foreach (TerritoryInfos tInfos in territoryChoice.Territories)
            {
                if (tInfos.Difficulty < lowestLevel)
                    lowestLevel = tInfos.Difficulty;

            }
       
    

        return lowestLevel;
    }


    public List<TerritoryChoice> GetLevel1Territories()
    {
        List<TerritoryChoice> level1Territories = new List<TerritoryChoice>();

        foreach (TerritoryChoice tChoice in TerritoryChoices)
        {
            foreach (TerritoryInfos tInfos in tChoice.Territories)
            {

                if (tInfos.Difficulty == 1)
                {
                    level1Territories.Add(tChoice);
                    // The break stops at the first match, so an area with several difficulty-1
                    // entries is added only once.
                    break;
                }
            }
        }

        return level1Territories;
    }

    public TerritoryInfos GetTerritoryInfos(int areaId, int subId)
    {
        TerritoryChoice territoryChoice = GetTerritoryChoice(areaId);

        if (territoryChoice == null)
        {
            Debug.LogError("can't find areaId " + areaId);
            return GetTerritoryChoice(1).Territories[0];
        }


        foreach (TerritoryInfos territoryInfo in territoryChoice.Territories)
        {
            // subId is compared with Difficulty, not with list position; for example, subId 3
            // returns the first entry whose Difficulty is 3.
            if (territoryInfo.Difficulty == subId)
                return territoryInfo;
        }
        Debug.LogError("can't find subId " + areaId + " " + subId);
        return territoryChoice.Territories[0];
    }

    public List<WildArea> GetAreasAvailable()
    {
        List<WildArea> areas = new List<WildArea>();

        // Checks areas 1 through 9, each paired with the scene object named "Level" plus its
        // number; unavailable areas are skipped, and an available one is added only when its
        // object has a WildArea.
        for (int i = 1; i < 10; i++)
        {
            GameObject area = GameObject.Find("Level" + i);

            if (Instance.GetTerritoryChoice(i).Available)
            {
                WildArea wildArea = area.GetComponent<WildArea>();
                if (wildArea != null)
                    areas.Add(wildArea);
            }
        }

        return areas;
    }
}

[Serializable]
public class TerritoryChoice
{
    public int AreaID;
    public bool Available = true;
    public int LevelMin = 1;
    public List<TerritoryInfos> Territories;
}

[Serializable]
public class TerritoryInfos
{
    public string MapName;
    public int Difficulty;
    public int MoneyCost;
    public int StrongMoneyCost;
}
