/*
 * Loads formation layouts from text resources into a cache keyed by name and hands them out as
 * ground-plane offsets. Initialize preloads a fixed list through ReadFormation, and GetFormation
 * reads any name not yet cached before it rotates each stored 2D offset to face a given direction.
 * Names are trimmed of trailing spaces and lowercased before every lookup, so paths that differ
 * only in casing share one entry. QuadFormation builds a square grid without any file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public static class FormationsManager
{
    public static void Initialize()
    {
        Precache();
    }

    private static void Precache()
    {
        ReadFormation("Release/Rel_Ligne_3");
        ReadFormation("Release/Rel_Ligne_5");
        ReadFormation("Release/Rel_cercle_14_vide");
        ReadFormation("Release/Rel_Triangle_3_vide");
        ReadFormation("Release/Rel_Triangle_7_vide");
        ReadFormation("Release/Rel_Ligne_7");
        ReadFormation("Release/Rel_Ligne_11");
        ReadFormation("Release/Rel_Rectangle_5x9_plein");
        ReadFormation("Release/Rel_ligne_5_D2");
        ReadFormation("Release/Rel_ligne_5_D1");
        ReadFormation("Release/Rel_Rectangle_3x5_vide");
        ReadFormation("Release/Rel_Cercle_8_vide");
        ReadFormation("Release/rel_Rectangle_15x13_vide");
        ReadFormation("release/rel_rectangle_5x3_plein");
        ReadFormation("release/rel_cercle_21_vide");
        ReadFormation("release/rel_rectangle_20x20_vide");
        ReadFormation("release/rel_rectangle_4x9_vide");
        ReadFormation("release/rel_rectangle_4x9_plein");
        ReadFormation("release/rel_triangle_13_plein");
        ReadFormation("release/rel_cercle_35_vide");
        ReadFormation("release/rel_triangle_13_vide");
        ReadFormation("release/rel_triangle_11_plein");
        ReadFormation("release/rel_triangle_9_plein");
        ReadFormation("release/rel_triangle_7_plein");
        ReadFormation("release/Rel_Ligne_7_D1");
        ReadFormation("release/Rel_Ligne_7_D2");
        ReadFormation("release/Rel_rectangle_5x5_vide");
        ReadFormation("release/Rel_rectangle_3x3_vide");
        ReadFormation("release/rel_rectangle_4x4_vide");
        ReadFormation("release/rel_rectangle_20x20_plein");
        ReadFormation("release/rel_cercle_28_vide");
        ReadFormation("release/rel_rectangle_5x5_plein");
        ReadFormation("release/rel_rectangle_7x9_vide");
        ReadFormation("release/rel_rectangle_7x9_plein");
        ReadFormation("release/rel_rectangle_3x3_plein");
        ReadFormation("release/rel_rectangle_3x9_plein");
        ReadFormation("release/rel_rectangle_10x10_vide");
        ReadFormation("release/rel_rectangle_4x5_vide");
        ReadFormation("release/rel_rectangle_17x11_s");
        ReadFormation("release/rel_rectangle_17x11_s");
        ReadFormation("release/rel_cercle_14_plein");
        ReadFormation("release/rel_ligne_15");
        ReadFormation("release/rel_ligne_15_v");
        ReadFormation("release/rel_ligne_15_d1");
        ReadFormation("release/rel_ligne_15_d2");
        ReadFormation("release/rel_ligne_21");
        ReadFormation("release/rel_triangle_11_vide");
        ReadFormation("release/rel_v_6");
        ReadFormation("release/rel_triangle_5_vide");
        ReadFormation("release/rel_v_7");
        ReadFormation("release/Rel_rectangle_17x11_S2");
    }

    /// <summary>
    /// Keyed by trimmed, lowercased resource path; entries are only ever added, and only by
    /// ReadFormation.
    /// </summary>
    private static readonly Dictionary<string, Formation> s_formations = new Dictionary<string, Formation>();

    private static void ReadFormation(string formationName)
    {
        formationName = formationName.TrimEnd(' ').ToLower();

        if (s_formations.ContainsKey(formationName))
            return;

        TextAsset textFile = Resources.Load(formationName, typeof(TextAsset)) as TextAsset;

        // A missing resource is logged and not cached, so GetFormation retries the load on each
        // request and returns an empty list.
        if (textFile == null)
        {
            UnityEngine.Logger.LogError("can't find " + formationName);
            return;
        }

        string[] lines = textFile.text.Split('\n');

        Formation f = new Formation();
        int count = int.Parse(lines[0]);

        for (int i = 0; i < count; ++i)
        {
            Vector2 position;
            position.x = float.Parse(lines[1 + i * 2], CultureInfo.InvariantCulture);
            position.y = float.Parse(lines[1 + i * 2 + 1], CultureInfo.InvariantCulture);

            f.Offsets.Add(position);
        }

        s_formations.Add(formationName, f);
    }

    /// <summary>
    /// Returns the named formation turned toward lookAt on the ground plane, or an empty list if it
    /// cannot be loaded.
    /// </summary>
    public static List<Vector3> GetFormation(string formationName, Vector3 lookAt)
    {
        formationName = formationName.TrimEnd(' ').ToLower();

        // A near-zero direction falls back to (-1, 0, -1) so that LookRotation is not handed a
        // zero vector.
        if (Math.Abs(lookAt.sqrMagnitude) < 0.001f)
            lookAt = new Vector3(-1, 0, -1);

        lookAt.y = 0;
        lookAt.Normalize();

        // The extra -225 degree yaw is applied after the facing rotation, in the formation's own
        // frame.
        var rotation = Quaternion.LookRotation(lookAt, Vector3.up) * Quaternion.Euler(0, -180 - 45, 0);

        List<Vector3> offsets = new List<Vector3>();

        Formation formation = null;

        if (!s_formations.ContainsKey(formationName))
            ReadFormation(formationName);

        if (s_formations.TryGetValue(formationName, out formation))
        {
            // File points are (x, y) on the ground, so the file's y becomes world z.
            foreach (var offset in formation.Offsets)
                offsets.Add(rotation * new Vector3(offset.x, 0, offset.y));

            return offsets;
        }

        return offsets;
    }

    /// <summary>
    /// Fills a square of side floor(sqrt(count)) and puts the remainder in one extra row past the
    /// last z. For count 10 and spacing 2: side is 3, x and z run over -2, 0 and 2, and the tenth
    /// point lands at (-2, 0, 4). With an even side, the integer side / 2 leaves the grid off
    /// centre, so side 4 spans -2 to +1 spacings.
    /// </summary>
    public static List<Vector3> QuadFormation(int count, float spacing)
    {
        var list = new List<Vector3>();

        int side = (int)Mathf.Sqrt(count);
        int reminder = count - side * side;
        for (int x = 0; x < side; ++x)
        {
            for (int z = 0; z < side; ++z)
            {
                Vector3 offset = new Vector3(-(side / 2) * spacing + x * spacing, 0, -(side / 2) * spacing + z * spacing);
                list.Add(offset);
            }
        }

        for (int x = 0; x < reminder; ++x)
        {
            Vector3 offset = new Vector3(-(side / 2) * spacing + x * spacing, 0, -(side / 2) * spacing + side * spacing);
            list.Add(offset);
        }

        return list;
    }
}

/// <summary>
/// Holds a formation's ground-plane offsets as read from its file.
/// </summary>
class Formation
{
    public List<Vector2> Offsets;

    public Formation()
    {
        Offsets = new List<Vector2>();
    }
}
