using UnityEngine;

/// <summary>
/// Popup shown while the player's base is repainted in a new colour: its coloured widgets take
/// that colour.
/// </summary>
public class RepaintingPopup : MonoBehaviour
{
    /// <summary>
    /// Widgets shown in the new colour (their alpha is kept).
    /// </summary>
    public UIWidget[] ColoredWidgets = new UIWidget[0];

    public Color Color { get; private set; }

    public void SetColor(Color color)
    {
        Color = color;
        foreach (UIWidget widget in ColoredWidgets)
        {
            widget.color = new Color(color.r, color.g, color.b, widget.color.a);
        }
    }
}
