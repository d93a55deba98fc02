/*
 * Builds an occupancy grid on the XZ plane for a squad, from current positions in the constructor
 * or from destinations in BuildAtDestination. The bounds are the units' extent widened by half the
 * squad spacing, and the cell size is the squad radius. Each unit marks with -1 every cell its
 * spacing square overlaps. IsFree tests a point against the grid, and GetMinMaxStep exposes the
 * bounds and cell size.
 */
using UnityEngine;

/// <summary>
/// classe reservée à l'affichage d'une grille de présence, pour help en mode debug
/// </summary>
public class PresenceGrid
{
    public int[,] Grid;
    Vector3 m_min;
    Vector3 m_max;
    float m_step = 2.0f;

    public PresenceGrid()
    {
    }

    internal PresenceGrid(Squad squad)
    {
        // A radius of 0 would give zero-sized cells, so construction logs and returns without
        // building Grid.
        m_step = squad.Radius;
        if (m_step == 0)
        {
            Debug.LogError("wtf?");
            return;
        }
        m_min = new Vector3(float.MaxValue, 0, float.MaxValue);
        m_max = new Vector3(float.MinValue, 0, float.MinValue);

        foreach (Unit unit in squad.Units)
        {
            Vector3 position = unit.Position;

            if (m_min.x > position.x)
            {
                m_min.x = position.x;
            }
            if (m_max.x < position.x)
            {
                m_max.x = position.x;
            }
            if (m_min.z > position.z)
            {
                m_min.z = position.z;
            }
            if (m_max.z < position.z)
            {
                m_max.z = position.z;
            }
        }
        float spacing = 0.5f * squad.Spacing;
        m_min.x -= spacing;
        m_min.z -= spacing;
        m_max.x += spacing;
        m_max.z += spacing;

        // Sizes round to the nearest cell. With units at x = 0 and x = 4, Spacing 2 and Radius 1,
        // the bounds become -1 and 5, so sizeX = (int)(0.5 + 6) = 6.
        int sizeX = (int)(0.5f + (m_max.x - m_min.x) / m_step);
        int sizeZ = (int)(0.5f + (m_max.z - m_min.z) / m_step);
        Grid = new int[sizeX, sizeZ];

        foreach (Unit unit in squad.Units)
        {
            Vector3 position = unit.Position;

            position.x -= spacing;
            position.z -= spacing;

            // In that example, the unit at 0 marks cells 0 to 2: minX = 0 and maxX = 1 + (int)(2 /
            // 1) = 3, exclusive. The unit at 4 marks cells 4 and 5, with maxX 7 clamped to 6, so
            // cell 3 stays free.
            int minX = System.Math.Max((int)((position.x - m_min.x) / m_step), 0);
            int minZ = System.Math.Max((int)((position.z - m_min.z) / m_step), 0);

            position.x += 2 * spacing;
            position.z += 2 * spacing;
            int maxX = System.Math.Min(1 + (int)((position.x - m_min.x) / m_step), sizeX);
            int maxZ = System.Math.Min(1 + (int)((position.z - m_min.z) / m_step), sizeZ);

            for (int x = minX; x < maxX; x++)
            {
                for (int z = minZ; z < maxZ; z++)
                {
                    Grid[x, z] = -1;
                }
            }
        }
    }

    /// <summary>
    /// builder à utiliser si on veut  tester pour la destination potentiellement ciblée, et non pour la position courante
    /// </summary>
    public void BuildAtDestination(Squad squad)
    {
        // Works like the constructor over unit destinations and draws a red ray at each one. On
        // zero radius it returns without rebuilding Grid.
        m_step = squad.Radius;
        if (m_step == 0.0f)
        {
            Debug.LogError("wtf?");
            return;
        }
        m_min = new Vector3(float.MaxValue, 0, float.MaxValue);
        m_max = new Vector3(float.MinValue, 0, float.MinValue);

        foreach (Unit unit in squad.Units)
        {
            Vector3 position = unit.Destination;

            if (m_min.x > position.x)
            {
                m_min.x = position.x;
            }
            if (m_max.x < position.x)
            {
                m_max.x = position.x;
            }
            if (m_min.z > position.z)
            {
                m_min.z = position.z;
            }
            if (m_max.z < position.z)
            {
                m_max.z = position.z;
            }
        }
        float spacing = 0.5f * squad.Spacing;
        m_min.x -= spacing;
        m_min.z -= spacing;
        m_max.x += spacing;
        m_max.z += spacing;

        int sizeX = (int)(0.5f + (m_max.x - m_min.x) / m_step);
        int sizeZ = (int)(0.5f + (m_max.z - m_min.z) / m_step);
        Grid = new int[sizeX, sizeZ];
        foreach (Unit unit in squad.Units)
        {
            Vector3 position = unit.Destination;
            Debug.DrawRay(position, Vector3.up, Color.red, 2.0f);
            position.x -= spacing;
            position.z -= spacing;

            int minX = System.Math.Max((int)((position.x - m_min.x) / m_step), 0);
            int minZ = System.Math.Max((int)((position.z - m_min.z) / m_step), 0);

            position.x += 2 * spacing;
            position.z += 2 * spacing;
            int maxX = System.Math.Min(1 + (int)((position.x - m_min.x) / m_step), sizeX);
            int maxZ = System.Math.Min(1 + (int)((position.z - m_min.z) / m_step), sizeZ);

            for (int x = minX; x < maxX; x++)
            {
                for (int z = minZ; z < maxZ; z++)
                {
                    Grid[x, z] = -1;
                }
            }
        }
    }

    internal bool IsFree(Vector3 position)
    {
        // Points outside the grid count as free. Inside it, only cells still 0 are free, since
        // marked cells hold -1.
        int x = (int)((position.x - m_min.x) / m_step);
        if (x < 0 || x >= Grid.GetLength(0))
            return true;
        int z = (int)((position.z - m_min.z) / m_step);
        if (z < 0 || z >= Grid.GetLength(1))
            return true;

        return Grid[x, z] == 0;
    }

    internal void GetMinMaxStep(out Vector3 min, out Vector3 max, out float step)
    {
        min = m_min;
        max = m_max;
        step = m_step;
    }
}
