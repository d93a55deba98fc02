using UnityEngine;

/// <summary>
/// One hexagon of the colour war test grid: its axial position on the grid and its colour (white
/// for a free tile). The colour reaches the tile's sprite when its TilesManager refreshes.
/// </summary>
public class TileParameter : MonoBehaviour
{
    public Vector2 m_Position;
    public Color m_color = Color.white;

    /// <summary>
    /// Shows m_color on the tile's sprite, if it has one.
    /// </summary>
    public void ApplyColor()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.color = m_color;
        }
    }
}
