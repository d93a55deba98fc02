/*
 * Holds per-level data through a static Instance that is set in Awake and cleared on destroy. It
 * also computes life and damage values that grow by a tenth each level, using integer division.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class used to display the player progression
/// </summary>
public class PlayerProgression : MonoBehaviour {

    public static PlayerProgression Instance;
    public List<LevelInfos> LevelInfos;

    public int DefaultMapCost = 100;

    public int LevelMax {
        get {
            return LevelInfos.Count;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public LevelInfos GetLevelInfos(int levelIndex) {
        foreach (LevelInfos element in LevelInfos) {
            if (element.Level == levelIndex) {
                return element;
            }
        }

        // A level with no matching entry falls back to the last entry in the list.
        return LevelInfos[LevelInfos.Count - 1];
    }

    public static int GetLife(int level) {
        if (level == 1) {
            return 200;
        }
        int previousLife = GetLife(level - 1);
        // Example: level 2 gives 200 + 20 = 220, and level 3 gives 220 + 22 = 242.
        return previousLife + previousLife / 10;
    }

    public static int GetDamage(int level) {
        if (level == 1) {
            return 16;
        }
        int previousDamage = GetDamage(level - 1);
        return previousDamage + previousDamage / 10;
    }

}
