/// <summary>
/// Names shared between classes.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Name of the expulse animation a mercenary plays when it fires at a trap.
    /// </summary>
    public const string TibAnimExpulseName = "TibAnimExpulse";
}
