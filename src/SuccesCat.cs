/// <summary>
/// Category of an achievement ("ATK", "DEF", "PRO"), in the order of the per-category counters.
/// </summary>
public enum SuccesCat
{
    Attack = 0,
    Defence = 1,
    Progress = 2
}
