/// <summary>
/// What a completed collection item unlocks.
/// </summary>
public enum CollectionType
{
    Skin,
    Skin_Premium,
    Mercenary,
    Title,
    Boss,
    Potion,
    GradeMedal
}
