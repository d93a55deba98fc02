// Stand-in for PlayerPrefsX (PlayerPrefs helpers): colours stored through UnityEngine.PlayerPrefs and read back.
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>Stores the colour as one string "r;g;b;a" (invariant, round-trip floats) under the key.</summary>
    public static void SetColor(string key, Color color)
    {
        PlayerPrefs.SetString(key, Format(color.r) + ";" + Format(color.g) + ";" + Format(color.b) + ";" + Format(color.a));
    }

    /// <summary>The colour stored under the key, or opaque black when none (or something else) is stored.</summary>
    public static Color GetColor(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return Color.black;
        }
        string[] parts = PlayerPrefs.GetString(key).Split(';');
        float[] values = new float[4];
        if (parts.Length != values.Length)
        {
            return Color.black;
        }
        for (int i = 0; i < values.Length; i++)
        {
            if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
            {
                return Color.black;
            }
        }
        return new Color(values[0], values[1], values[2], values[3]);
    }

    private static string Format(float value)
    {
        return value.ToString("R", CultureInfo.InvariantCulture);
    }
}
