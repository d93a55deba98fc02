using System.Collections.Generic;

/// <summary>
/// Meta entry of a shop article: its id and the numbers listed under it (for example the days a
/// timed offer lasts).
/// </summary>
public class BoosterMeta
{
    public int ID;
    public List<int> metadata = new List<int>();
}
