/// <summary>
/// The game's own settings shared by its buttons.
/// </summary>
public static class PlayerSettings
{
    /// <summary>
    /// Seconds a button waits after its bump animation before it acts.
    /// </summary>
    public static float BumpTime = 0.15f;
}
