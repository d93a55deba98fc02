using UnityEngine;

/// <summary>
/// A colour button of the account creation grid. The chosen palette index is kept in
/// SelectedColorIndex (-1 while none is chosen) and becomes the player's colour.
/// </summary>
public class ColorSelector : MonoBehaviour
{
    public static int SelectedColorIndex = -1;

    /// <summary>
    /// Palette index (ColorTool) this button chooses.
    /// </summary>
    public int ColorIndex;

    private void OnClick()
    {
        SelectedColorIndex = ColorIndex;
        GameTools.PlayerColor = ColorTool.GetColorFromIndex(ColorIndex);
    }
}
