/*
 * Global entry point that gameplay code uses to report daily quest events by mission ID. Instance
 * creates a persistent GameObject on first use, and each call is forwarded to the player's
 * DailyQuestManager; pushes are dropped when GameTools.IsExactlyVSMe is true and resets when
 * GameTools.IsVSMe is true.
 */
using UnityEngine;

public class DailyQuestSingleton : MonoBehaviour 
{
    /// <summary>
    /// Mission IDs as stored in DailyQuest.ID; matching against them is case-insensitive.
    /// </summary>
    public const string UnlockTechtree = "M1043";
    public const string UnlockTechtreeMapCostNode = "M1044";
    public const string UpgradeTerritoryDifficulty = "M1045";
    public const string UpgradeTerritoryDifficulty3 = "M2024";
    public const string UpgradeTerritoryDifficulty4 = "M3020";
    public const string ScoreBOrBetterMedals = "M1046";
    public const string ScoreBOrBetterSurvivors = "M1047";
    public const string ScoreAOrBetterCombo = "M2026";
    public const string ScoreSOrBetterTime = "M3023";
    public const string ScoreDefenseBOrBetter = "M2015";
    public const string FindRareSilverCard = "M1048";
    public const string FindRarePlatinumCard = "M3022";
    public const string FindRareGoldCard = "M3026";
    public const string LevelUp = "M2016";
    public const string WinTerritoryMore140 = "M2023";
    public const string CollectGold  ="M2025";
    public const string TurretCenterCircle  ="M2012";
    public const string MoreThan165TerritoryCost  ="M3019";
    public const string UnlockNewMedal  ="M3021";
    public const string UnlockNewTitle  ="M3025";
    public const string DestroyTrap = "M3024";
    public const string DestroyTank = "M3027";

    static private DailyQuestSingleton s_instance = null;

    public static DailyQuestSingleton Instance
    {
        get
        {
            // Created lazily and kept across scene loads; OnDestroy clears the field so the next
            // access makes a new one.
            if (s_instance == null)
            {
                var prefab = new GameObject("DailyQuestManager");
                s_instance = prefab.AddComponent<DailyQuestSingleton>();
                DontDestroyOnLoad(prefab);
            }
            return s_instance;
        }
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    public void PushDailyQuest(string mission, int amount = 1)
    {
        if (GameTools.IsExactlyVSMe())
        {
            return;
        }
        // The attacked player's ColorID filters colored quests; with no attack target, -1 lets any
        // quest with this ID advance.
        int colorOffset = (LevelAttack.PlayerToAttack == null) ? -1 : LevelAttack.PlayerToAttack.ColorID;
        GameTools.Player.DailyQuestManager.CheckAdvanceQuest(mission, amount, colorOffset);
    }

    public void ResetQuest(string mission)
    {
        // Uses IsVSMe, a different check from the IsExactlyVSMe used by PushDailyQuest.
        if (GameTools.IsVSMe())
        {
            return;
        }

        GameTools.Player.DailyQuestManager.ResetQuest(mission);
    }

    public void SetSpecificInfo(string mission, int index)
    {
        if(GameTools.Player == null)
        {
            return;
        }
        GameTools.Player.DailyQuestManager.CheckParticularAdvanceQuest(mission, index);
    }
}
