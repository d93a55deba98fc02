/// <summary>
/// Reward of a daily quest, from its "reward_type" ("XP", "SC", "HC").
/// </summary>
public enum DailyRewardType
{
    XP,
    SOFT,
    HARD,
    CARD
}
