/// <summary>
/// Tuning values and switches shared by the game. The tech-tree nodes change them when their
/// effect is applied, and ResetTechTreeValues puts one side's values back to these defaults
/// before a tree is applied again. Percent values are added bonuses (0 = none); multipliers
/// default to 1.
/// </summary>
public static class GlobalsVariables
{
    #region attacker side (offensive tree)

    public static bool DailyQuestEnable = false;
    public static bool EnableDifficultyChange = false;
    public static bool DividEnable = false;
    public static bool Pillaging = false;
    public static bool Stealth = false;
    public static bool ShootRateBoost = false;
    /// <summary>
    /// Level of each power-up, indexed by PowerUpsManager.PowerUpsType; 0 means not available.
    /// </summary>
    public static int[] PowerUpsLevel = new int[(int)PowerUpsManager.PowerUpsType.Count];
    public static int Invincibility = 0;
    public static float PowerUpDurability = 0f;
    public static float PowerUpDropChanceUpgrade = 1f;
    public static int ShootRateDuration = 10;
    public static int SoldierSupportBoost = 0;
    public static int SoldierEmergencyTreshold = 0;
    public static float SupportBoostOnEmergency = 0f;
    public static float DefenseSupportBoost = 0f;
    public static float MedalGaugeBonus = 0f;
    public static float UBGaugeBonus = 0f;
    public static float MercsHPBoost = 0f;
    public static int MercsReviveCount = 0;
    public static float HelicopterBombDuration = 1f;
    public static int MapCostBonus = 0;
    public static int FirstTileUnlockCount = 0;
    public static int BlackSquadPercent = 0;
    public static float ColorWarInvincibilityDuration = 5f;

    #endregion

    #region defender side (defensive tree)

    public static bool ActiveLeure = false;
    public static float TeslaSpeed = 1f;
    public static int TeslaSize = 1;
    public static float TeslaSweepedPercent = 0f;
    public static float DalleTrapSize = 1f;
    /// <summary>
    /// Seconds before a floor trap works again; -1 means it does not come back.
    /// </summary>
    public static float DalleTrapReactivationDelay = -1f;
    public static float MineBurstDelay = 1f;
    public static float MineBurstAreaMultiplicator = 1f;
    public static float BunkerSpawnDistance = 0f;
    public static float BunkerSpawnRate = 0f;
    public static float TurtleSpeedupPercent = 0f;
    public static float PVBonusTrackers = 0f;
    public static float TrackersShootRangeBonus = 0f;
    public static float SniperRangeBonus = 0f;
    public static float BossResitanceBonus = 0f;

    #endregion

    #region shop and game flow

    /// <summary>
    /// Price multipliers of the sale families (1 = full price).
    /// </summary>
    public static float SalesUB = 1f;
    public static float SalesTraps = 1f;
    public static float SalesTroops = 1f;
    public static int RetryArtcleStartIndex = 0;
    public static int DefeatCountConsecutif = 0;
    /// <summary>
    /// Minimum number of flags when a map set is packed into bits (see GameTools.GetListFromConcatID).
    /// </summary>
    public static int ConcatMapCount = 7;

    #endregion

    /// <summary>
    /// Puts back the defaults of the values that the nodes of one side's tree may change.
    /// </summary>
    public static void ResetTechTreeValues(bool defensiveTree)
    {
        if (defensiveTree)
        {
            ActiveLeure = false;
            TeslaSpeed = 1f;
            TeslaSize = 1;
            TeslaSweepedPercent = 0f;
            DalleTrapSize = 1f;
            DalleTrapReactivationDelay = -1f;
            MineBurstDelay = 1f;
            MineBurstAreaMultiplicator = 1f;
            BunkerSpawnDistance = 0f;
            BunkerSpawnRate = 0f;
            TurtleSpeedupPercent = 0f;
            PVBonusTrackers = 0f;
            TrackersShootRangeBonus = 0f;
            SniperRangeBonus = 0f;
            BossResitanceBonus = 0f;
            return;
        }

        DailyQuestEnable = false;
        EnableDifficultyChange = false;
        DividEnable = false;
        Pillaging = false;
        Stealth = false;
        ShootRateBoost = false;
        PowerUpsLevel = new int[(int)PowerUpsManager.PowerUpsType.Count];
        Invincibility = 0;
        PowerUpDurability = 0f;
        PowerUpDropChanceUpgrade = 1f;
        ShootRateDuration = 10;
        SoldierSupportBoost = 0;
        SoldierEmergencyTreshold = 0;
        SupportBoostOnEmergency = 0f;
        DefenseSupportBoost = 0f;
        MedalGaugeBonus = 0f;
        UBGaugeBonus = 0f;
        MercsHPBoost = 0f;
        MercsReviveCount = 0;
        HelicopterBombDuration = 1f;
        MapCostBonus = 0;
        FirstTileUnlockCount = 0;
        BlackSquadPercent = 0;
    }
}
