/// <summary>
/// Sale family of a map item (ItemInfos.Family); each family has its own sale multiplier in
/// GlobalsVariables. NONE keeps full price.
/// </summary>
public enum SalesGroups
{
    NONE,
    UB,
    TRAPS,
    TROOPS
}
