/// <summary>
/// Tab of the collection book an item is listed under ("A", "BOSS", "GDC", "F", "SKIN" in the
/// collection sheet). Unknown is the default: no tab chosen yet, or a code the game does not know.
/// </summary>
public enum CollectionCategory
{
    Unknown,
    Attack,
    Boss,
    GDC,
    Fame,
    Skin
}
