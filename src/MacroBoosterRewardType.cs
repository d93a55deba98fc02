/// <summary>
/// Reward popped out of a macro booster. The three card types come first because a card's
/// CollectionRarity (Silver 0, Gold 1, Platinium 2) is cast to this type.
/// </summary>
public enum MacroBoosterRewardType
{
    Card = 0,
    Gold_Card = 1,
    Platinium_Card = 2,
    Gold,
    HC,
    SC,
    Key,
    XP
}
