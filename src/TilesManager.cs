using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of hexagon tiles used by ColorWarTester: the tiles under this object, found by their axial
/// position.
/// </summary>
public class TilesManager : MonoBehaviour
{
    public List<TileParameter> m_tiles = new List<TileParameter>();
    /// <summary>
    /// Tiles picked by hand for inspection.
    /// </summary>
    public List<TileParameter> m_selectedTile = new List<TileParameter>();

    private void Awake()
    {
        // Tiles not given in the inspector are the ones under this object.
        if (m_tiles.Count == 0)
        {
            m_tiles.AddRange(GetComponentsInChildren<TileParameter>(true));
        }
    }

    /// <summary>
    /// The tile at an axial position, or null off the grid.
    /// </summary>
    public TileParameter GetTileOnGrid(Vector2 position)
    {
        foreach (TileParameter tile in m_tiles)
        {
            if (tile.m_Position == position)
            {
                return tile;
            }
        }
        return null;
    }

    /// <summary>
    /// Shows every tile's colour.
    /// </summary>
    public void Refresh()
    {
        foreach (TileParameter tile in m_tiles)
        {
            tile.ApplyColor();
        }
    }
}
