/*
 * Builds each analytics event as a list of key/value pairs and hands it to
 * NetworkWrapper.SendEvent through the private Send method; each public method only fixes the
 * event name and the keys of its arguments. The instance is created on first use of Instance and
 * holds the only state: one loading-screen timer and one navigation timer, each a nullable type
 * plus its start time. A start call arms a timer, and the matching stop or end call sends it once
 * and disarms it. An end with no start sends nothing, and a second start before the end replaces
 * the first, whose time is never sent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics: each call is one event, sent to the game server (Player/SendEvent) with
/// its name under "event" and its values (booleans as 0/1). Loading screens and menu visits are
/// timed from their start to their end, and their duration in seconds goes with the end event.
/// Nothing is sent before the player is known.
/// </summary>
public class Analytics
{
    /// <summary>
    /// Member names are sent as text through ToString as the "type" value, so renaming a member
    /// changes what the server receives.
    /// </summary>
    public enum LoadingScreenType
    {
        StartToCreation,
        CreationToDebrief,
        CreationToColorMap,
        ColorToAttack,
        Versus,
        ScoreToCreation
    }

    /// <summary>
    /// Its names are also sent as the "type" text of the Navigation event, so renaming one changes
    /// the reported value.
    /// </summary>
    public enum NavigationType
    {
        Shop,
        Techtree,
        Achievement,
        Ranking,
        Debrief
    }

    private static Analytics s_instance;

    /// <summary>
    /// Null means no loading screen is being timed; this is what makes StopLoadingScreen a no-op
    /// when nothing was started.
    /// </summary>
    private LoadingScreenType? m_loadingScreen;
    private float m_loadingStart;
    private NavigationType? m_navigation;
    private float m_navigationStart;

    public static Analytics Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Analytics();
            }
            return s_instance;
        }
    }

    #region loading screens and navigation

    public void StartLoadingScreen(LoadingScreenType type)
    {
        m_loadingScreen = type;
        // realtimeSinceStartup is not scaled by Time.timeScale, so a paused or slowed game still
        // reports wall-clock loading time.
        m_loadingStart = Time.realtimeSinceStartup;
    }

    public void StopLoadingScreen()
    {
        if (m_loadingScreen == null)
        {
            return;
        }
        // The duration is in whole seconds, rounded by Elapsed: started at 12.3 and stopped at
        // 14.0 gives 1.7, sent as 2.
        Send("LoadingScreen", "type", m_loadingScreen.Value.ToString(), "duration", Elapsed(m_loadingStart));
        // Cleared even when Send dropped the event for lack of a player, so the timing is lost
        // rather than retried.
        m_loadingScreen = null;
    }

    public void NavigationStart(NavigationType type)
    {
        m_navigation = type;
        // Starting a new navigation while one is timed overwrites it; only the latest type and
        // start time reach NavigationEnd.
        m_navigationStart = Time.realtimeSinceStartup;
    }

    public void NavigationEnd()
    {
        if (m_navigation == null)
        {
            return;
        }
        Send("Navigation", "type", m_navigation.Value.ToString(), "duration", Elapsed(m_navigationStart));
        m_navigation = null;
    }

    #endregion

    #region first session and tutorial

    /// <summary>
    /// Each of these sends only the "event" entry, with no values.
    /// </summary>
    public void TrailerStart() { Send("TrailerStart"); }
    public void TrailerEnd() { Send("TrailerEnd"); }
    public void ClickStart() { Send("ClickStart"); }
    public void EntersName() { Send("EntersName"); }
    public void TutoStarts() { Send("TutoStarts"); }
    public void ValidateTraining() { Send("ValidateTraining"); }
    public void ClickTrainingButton() { Send("ClickTrainingButton"); }
    public void ClickMines() { Send("ClickMines"); }
    public void GoToResearchCenter() { Send("GoToResearchCenter"); }
    public void GoesOutOfResearchCenter() { Send("GoesOutOfResearchCenter"); }
    public void FirstClickOnAchievementMenu() { Send("FirstClickOnAchievementMenu"); }
    public void GoesOutOfAchievementMenu() { Send("GoesOutOfAchievementMenu"); }
    public void FirstClickOnShop() { Send("FirstClickOnShop"); }
    public void FirstClickOnDefenseShopMenu() { Send("FirstClickOnDefenseShopMenu"); }
    public void GoesOutOfShop() { Send("GoesOutOfShop"); }
    public void PicksUpMedals() { Send("PicksUpMedals"); }
    /// <summary>
    /// Same as PicksUpMedals but under its own event name, with the medal count added.
    /// </summary>
    public void PicksUpMedals1(int count) { Send("PicksUpMedals1", "count", count); }
    public void FacebookConnect() { Send("FacebookConnect"); }
    /// <summary>
    /// The server sees "WatchAdVideo", not the method's spelling, so search by the string when
    /// matching server data.
    /// </summary>
    public void WatchAdVIdeo() { Send("WatchAdVideo"); }

    /// <summary>
    /// The three mine events share SendMine and differ only in event name; all use the keys item,
    /// area and tile.
    /// </summary>
    public void PlaceFirstMine(int itemIndex, int areaId, int tileIndex) { SendMine("PlaceFirstMine", itemIndex, areaId, tileIndex); }
    public void PlaceSecondMine(int itemIndex, int areaId, int tileIndex) { SendMine("PlaceSecondMine", itemIndex, areaId, tileIndex); }
    public void PlaceThirdMine(int itemIndex, int areaId, int tileIndex) { SendMine("PlaceThirdMine", itemIndex, areaId, tileIndex); }

    public void FirstTrainingAttackStart(bool training, int colorId, int mercenary)
    {
        // The bool training reaches the server as 1 or 0 through Send, while colorId goes out
        // under the key "color".
        Send("FirstTrainingAttackStart", "training", training, "color", colorId, "mercenary", mercenary);
    }

    public void FirstTrainingAttackEnd(bool earnRewards, int map, int difficulty, int mercenary, int colorId, bool win, int xp, int medals, int eloOffset,
        string rank, int opponentLevel, int opponentElo, int totalPoints, int medalCount, int duration, int comboCount, int soldiersLeft, int soldiersTotal)
    {
        // Keys are passed in a fixed name/value order; dropping one argument without its key would
        // shift every later pair and mislabel the values.
        Send("FirstTrainingAttackEnd", "earn_rewards", earnRewards, "map", map, "difficulty", difficulty, "mercenary", mercenary, "color", colorId,
            "win", win, "xp", xp, "medals", medals, "elo_offset", eloOffset, "rank", rank, "opponent_level", opponentLevel, "opponent_elo", opponentElo,
            "total_points", totalPoints, "medal_count", medalCount, "duration", duration, "combo_count", comboCount,
            "soldiers_left", soldiersLeft, "soldiers_total", soldiersTotal);
    }

    #endregion

    #region attacks and defenses

    public void AttackStart(bool withPlayer) { Send("AttackStart", "with_player", withPlayer); }

    public void TakeBase(int areaCount, int map, int difficulty)
    {
        Send("TakeBase", "area_count", areaCount, "map", map, "difficulty", difficulty);
    }

    public void AttackLossDetails(bool earnRewards, int map, int difficulty, int progression, string unit, string cause)
    {
        Send("AttackLossDetails", "earn_rewards", earnRewards, "map", map, "difficulty", difficulty, "progression", progression, "unit", unit, "cause", cause);
    }

    public void AttackEnd(bool earnRewards, int map, int difficulty, bool win, int xp, int medals, int eloOffset, string rank,
        int totalPoints, int medalCount, int duration, int comboCount, int soldiersLeft, int soldiersTotal)
    {
        Send("AttackEnd", "earn_rewards", earnRewards, "map", map, "difficulty", difficulty, "win", win, "xp", xp, "medals", medals,
            "elo_offset", eloOffset, "rank", rank, "total_points", totalPoints, "medal_count", medalCount, "duration", duration,
            "combo_count", comboCount, "soldiers_left", soldiersLeft, "soldiers_total", soldiersTotal);
    }

    public void MercenaryDeath(int mercenary, int map, int difficulty, int progression, string killer)
    {
        Send("MercenaryDeath", "mercenary", mercenary, "map", map, "difficulty", difficulty, "progression", progression, "killer", killer);
    }

    public void PowerUpLoot(int powerUp, int map, int difficulty, int progression)
    {
        Send("PowerUpLoot", "power_up", powerUp, "map", map, "difficulty", difficulty, "progression", progression);
    }

    public void PowerUpUsage(int powerUp, int map, int difficulty, int progression)
    {
        Send("PowerUpUsage", "power_up", powerUp, "map", map, "difficulty", difficulty, "progression", progression);
    }

    /// <summary>
    /// withMercenary becomes 1 or 0 in Send; retryCount is sent as given.
    /// </summary>
    public void UseRetry(int retryCount, bool withMercenary)
    {
        Send("UseRetry", "retry_count", retryCount, "with_mercenary", withMercenary);
    }

    public void PvpRankingCategoryChange(int increased, string oldCategory, string newCategory)
    {
        // increased is an int, so it is sent unchanged, unlike the bool flags elsewhere that Send
        // turns into 0/1.
        Send("PvpRankingCategoryChange", "increased", increased, "old_category", oldCategory, "new_category", newCategory);
    }

    /// <summary>
    /// Here rank is an int while AttackEnd sends rank as a string, so the server gets both kinds
    /// under the same key.
    /// </summary>
    public void DefenseEnd(int areaId, int subId, int attackerColor, bool defenderVictory, string defenderScore, int xp, int medals, int eloOffset, int rank)
    {
        Send("DefenseEnd", "area", areaId, "sub", subId, "attacker_color", attackerColor, "defender_victory", defenderVictory,
            "defender_score", defenderScore, "xp", xp, "medals", medals, "elo_offset", eloOffset, "rank", rank);
    }

    public void DefenseItemsLost(string item, int count) { Send("DefenseItemsLost", "item", item, "count", count); }

    #endregion

    #region macro map, shop and collection

    public void BuildDefenseUnit(string item, int areaId, int tileIndex)
    {
        Send("BuildDefenseUnit", "item", item, "area", areaId, "tile", tileIndex);
    }

    public void ItemsInReserve(string item, int count) { Send("ItemsInReserve", "item", item, "count", count); }
    public void TerritoryObtained(int areaId, int difficulty) { Send("TerritoryObtained", "area", areaId, "difficulty", difficulty); }

    public void TerritoryLevelUp(int areaId, int oldDifficulty, int newDifficulty)
    {
        Send("TerritoryLevelUp", "area", areaId, "old_difficulty", oldDifficulty, "new_difficulty", newDifficulty);
    }

    public void CollectCoins(int areaId, int subId, int orderId) { Send("CollectCoins", "area", areaId, "sub", subId, "order", orderId); }
    public void LevelUp(int level) { Send("LevelUp", "level", level); }
    public void ReadTechnologyInformation(string technology) { Send("ReadTechnologyInformation", "technology", technology); }

    public void BuyTechnology(string technology, int softCost, int hardCost)
    {
        Send("BuyTechnology", "technology", technology, "soft_cost", softCost, "hard_cost", hardCost);
    }

    public void BuyMinesTechnology(string technology, int softCost, int hardCost)
    {
        Send("BuyMinesTechnology", "technology", technology, "soft_cost", softCost, "hard_cost", hardCost);
    }

    public void BuyBooster(int articleId, int totalDrop, int doubleDrop)
    {
        Send("BuyBooster", "article", articleId, "total_drop", totalDrop, "double_drop", doubleDrop);
    }

    public void ReceiveCard(string cardId) { Send("ReceiveCard", "card", cardId); }
    public void UnveilCardReceived(string cardId) { Send("UnveilCardReceived", "card", cardId); }
    public void CompleteCardCollection(string item) { Send("CompleteCardCollection", "item", item); }
    public void GetSkin(string skinId, bool premium) { Send("GetSkin", "skin", skinId, "premium", premium); }
    public void RentMercenary(int mercenary) { Send("RentMercenary", "mercenary", mercenary); }
    public void LoteryLaunch(int stopIndex, int launchCount) { Send("LoteryLaunch", "stop_index", stopIndex, "launch_count", launchCount); }

    public void LoteryGetGift(int stopIndex, int launchCount, int gift, bool hard, bool soft, bool xp, bool item)
    {
        // Each of the four bool flags is sent as 1 or 0, so the gift kind is read from which ones
        // are 1.
        Send("LoteryGetGift", "stop_index", stopIndex, "launch_count", launchCount, "gift", gift, "hard", hard, "soft", soft, "xp", xp, "item", item);
    }

    public void AchievementSuccess(string achievement) { Send("AchievementSuccess", "achievement", achievement); }
    public void FirstAchievementUnlock(string achievement) { Send("FirstAchievementUnlock", "achievement", achievement); }

    public void AchievementGetReward(string achievement, int hard, int soft, int xp, int item, int itemAmount)
    {
        // Shares SendReward with FirstAchievementGetReward, so both events carry the same six
        // keys.
        SendReward("AchievementGetReward", achievement, hard, soft, xp, item, itemAmount);
    }

    public void FirstAchievementGetReward(string achievement, int hard, int soft, int xp, int item, int itemAmount)
    {
        SendReward("FirstAchievementGetReward", achievement, hard, soft, xp, item, itemAmount);
    }

    #endregion

    private void SendMine(string name, int itemIndex, int areaId, int tileIndex)
    {
        Send(name, "item", itemIndex, "area", areaId, "tile", tileIndex);
    }

    private void SendReward(string name, string achievement, int hard, int soft, int xp, int item, int itemAmount)
    {
        Send(name, "achievement", achievement, "hard", hard, "soft", soft, "xp", xp, "item", item, "item_amount", itemAmount);
    }

    /// <summary>
    /// Whole seconds since start, rounded with Mathf.RoundToInt; a start later than now, after a
    /// restart of the clock, would give a negative count.
    /// </summary>
    private static int Elapsed(float start)
    {
        return Mathf.RoundToInt(Time.realtimeSinceStartup - start);
    }

    /// <summary>
    /// Sends the event with its values given as name, value, name, value...
    /// </summary>
    private void Send(string eventName, params object[] values)
    {
        // With no player the event is dropped, not queued, so events fired before login never
        // reach the server.
        if (GameTools.Player == null)
        {
            return;
        }
        List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        // "event" is always the first entry; a value named "event" would be added as a second
        // entry with the same key, because a list keeps duplicates.
        parameters.Add(new KeyValuePair<string, object>("event", eventName));
        // Values are read in name/value pairs; with an odd count the last name has no value and is
        // skipped, e.g. 5 values give pairs at 0 and 2 and ignore index 4.
        for (int i = 0; i + 1 < values.Length; i += 2)
        {
            object value = values[i + 1];
            if (value is bool)
            {
                // Bools are boxed again as int 1 or 0; every other value type is passed on as it
                // is.
                value = (bool)value ? 1 : 0;
            }
            // The name is cast to string, so a non-string name throws InvalidCastException; every
            // caller in this file passes string literals.
            parameters.Add(new KeyValuePair<string, object>((string)values[i], value));
        }
        NetworkWrapper.Instance.SendEvent(parameters);
    }
}
