/*
 * Maps the game's own success counters to Google Play Games achievements. Initialize only
 * subscribes to the static init event of SuccesManager, so it must run before that manager
 * initializes. When the event fires, the handler hooks the instance events and then unsubscribes
 * itself. Set events unlock one-shot or tiered achievements from the new value, update events add
 * one step to incremental achievements, and flushes go to GPGManager.FlushAchievements.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public static class TWGooglePlayGamesSuccess
{
    /// <summary>
    /// The tier table is filled once before first use; keys are player levels and values are the
    /// matching achievement ids.
    /// </summary>
    static TWGooglePlayGamesSuccess() {
        LevelAchievementsIds = new Dictionary<int, string>()
        {
            {5, "ACHIEVEMENT_LEVEL_5_ID_PLACEHOLDER" },
            {10, "ACHIEVEMENT_LEVEL_10_ID_PLACEHOLDER" },
            {15, "ACHIEVEMENT_LEVEL_15_ID_PLACEHOLDER" },
            {20, "ACHIEVEMENT_LEVEL_20_ID_PLACEHOLDER" },
            {25, "ACHIEVEMENT_LEVEL_25_ID_PLACEHOLDER" },
            {30, "ACHIEVEMENT_LEVEL_30_ID_PLACEHOLDER" },
            {35, "ACHIEVEMENT_LEVEL_35_ID_PLACEHOLDER" },
            {40, "ACHIEVEMENT_LEVEL_40_ID_PLACEHOLDER" },
        };
    }

    private const String AttackBattleWonTWSuccess = "AA001";
    private const String DefendBattleWonTWSuccess = "AD004";
    private const String LevelWonTWSuccess = "AP000";
    private const String MercenaryAchievement = "AP004";

    private const String MercenaryAchievementId = "ACHIEVEMENT_MERCENARY_ID_PLACEHOLDER";
    private const String AttackBattleWonAchievementId = "ACHIEVEMENT_ATTACK_WON_ID_PLACEHOLDER";
    private const String DefendBattleWonAchievementId = "ACHIEVEMENT_DEFEND_WON_ID_PLACEHOLDER";

    /// <summary>
    /// Google Play Games impose de pré-définir les paliers des succès de niveau :
    /// chaque palier correspond à un succès pré-déclaré.
    /// </summary>
    private static readonly Dictionary<int, string> LevelAchievementsIds;

    #region Initialize
    public static void Initialize() {
        SuccesManager.OnSuccessManagerInit += OnSuccessManagerInit;
    }

    private static void OnSuccessManagerInit() {
        SuccesManager.Instance.OnVarDataSet += OnVarDataSet;
        SuccesManager.Instance.OnVarDataUpdated += OnVarDataUpdated;
        SuccesManager.Instance.OnVarFlush += GPGManager.FlushAchievements;
        // Unsubscribing here means a repeated init cannot attach the instance handlers a second
        // time.
        SuccesManager.OnSuccessManagerInit -= OnSuccessManagerInit;
    }
    #endregion

    #region Callback
    private static void OnVarDataSet(string id, int value) {
        switch (id) {
            case MercenaryAchievement: {
                    // Only the exact value 2 unlocks; any other value leaves the achievement
                    // untouched.
                    if (value == 2) {
                        GPGManager.UnlockAchievement(MercenaryAchievementId);
                    }
                }
                break;
            case LevelWonTWSuccess: {
                    // On déverrouille chaque succès, un par un, dans l'ordre du niveau
                    var ids = LevelAchievementsIds.Keys.ToList();
                    // Dictionary key order is not guaranteed, so the keys are sorted ascending to
                    // make the early break below correct.
                    ids.Sort();
                    foreach (var level in ids) {
                        // For a value of 17 this unlocks the 5, 10 and 15 tiers and stops at 20;
                        // below 5 nothing unlocks, and lower tiers are unlocked again on every
                        // set.
                        if (value >= level)
                            GPGManager.UnlockAchievement(LevelAchievementsIds[level]);
                        else
                            break;
                    }
                }
                break;
        }

    }

    private static void OnVarDataUpdated(string id, int value) {
        switch (id) {
            case DefendBattleWonTWSuccess: {
                    // Each update adds one step whatever the new value is, so the achievement
                    // count follows the number of update events.
                    GPGManager.IncrementAchievement(DefendBattleWonAchievementId, 1, true);
                }
                break;
            case AttackBattleWonTWSuccess: {
                    GPGManager.IncrementAchievement(AttackBattleWonAchievementId, 1, true);
                }
                break;
        }
    }
    #endregion


}
