using UnityEngine;

/// <summary>
/// The players' colour palette: a player's ColorID is an index into it (0 to 5).
/// </summary>
public static class ColorTool
{
    /// <summary>
    /// Colour of what belongs to no player.
    /// </summary>
    public static readonly Color NeutralColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// A colour within this of a palette colour on each channel is that palette colour (it may
    /// have been rounded on its way through PlayerPrefs).
    /// </summary>
    private const float IndexTolerance = 0.01f;

    private static readonly Color[] s_palette = new Color[]
    {
        new Color(0.86f, 0.16f, 0.16f, 1f),
        new Color(0.16f, 0.43f, 0.86f, 1f),
        new Color(0.24f, 0.71f, 0.24f, 1f),
        new Color(0.94f, 0.78f, 0.12f, 1f),
        new Color(0.6f, 0.27f, 0.78f, 1f),
        new Color(0.96f, 0.5f, 0.12f, 1f),
    };

    /// <summary>
    /// The palette colour of index, or NeutralColor for an index outside the palette (-1 when no
    /// colour is chosen).
    /// </summary>
    public static Color GetColorFromIndex(int index)
    {
        if (index < 0 || index >= s_palette.Length)
        {
            return NeutralColor;
        }
        return s_palette[index];
    }

    /// <summary>
    /// Index of the palette colour equal to color (alpha ignored), or -1 when it is not one.
    /// </summary>
    public static int GetColorIndex(Color color)
    {
        for (int i = 0; i < s_palette.Length; ++i)
        {
            Color c = s_palette[i];
            if (Mathf.Abs(c.r - color.r) <= IndexTolerance
                && Mathf.Abs(c.g - color.g) <= IndexTolerance
                && Mathf.Abs(c.b - color.b) <= IndexTolerance)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Colour of the player's own base when he attacks it in training: the palette colour after
    /// his own, so the two sides differ.
    /// </summary>
    public static Color GetColorForTraining(int colorID)
    {
        return GetColorFromIndex((colorID + 1) % s_palette.Length);
    }

    /// <summary>
    /// Back on the map after a level: the player takes his own colour again and the enemy the
    /// training colour.
    /// </summary>
    public static void SetColorForCreationMap()
    {
        if (GameTools.Player == null)
        {
            return;
        }
        GameTools.PlayerColor = GetColorFromIndex(GameTools.Player.ColorID);
        GameTools.EnemyColor = GetColorForTraining(GameTools.Player.ColorID);
    }
}
