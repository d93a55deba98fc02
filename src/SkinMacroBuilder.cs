/// <summary>
/// Skin of the soldiers drawn on the macro map: the opponent's skin folder during an attack, and
/// whether the soldiers are drawn facing the other way.
/// </summary>
public static class SkinMacroBuilder
{
    /// <summary>
    /// Skin folder name (for example "SoldierSkin_704"); empty for the default skin.
    /// </summary>
    public static string SoldierSkin = string.Empty;

    public static bool Reversed = false;
}
