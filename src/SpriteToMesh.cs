/*
 * Editor helper that maps a polygon given in normalized sprite coordinates onto the attached
 * SpriteRenderer and draws it as gizmos. GetPointPosition turns a 0–1 point into a world position
 * centred on the transform, and WorldToScreen inverts that. The point setters store converted
 * positions in Points, and OnDrawGizmos draws the closed outline and the triangles from UVPoints.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpriteToMesh : MonoBehaviour
{
    public List<Vector2> Points;
    public int Pivot = 0;
    public List<int> Triangles = null; 
    public int SelectedTriangle;

    [HideInInspector]
    public string spriteName;

    [HideInInspector]
    public List<Vector2> UVPoints = new List<Vector2>();

    public Material material;



    void Start()
    {
    }

    void Update()
    {
    }

    void OnDrawGizmos()
    {
        for (Int32 i = 0; i < UVPoints.Count; i++)
        {
            Vector2 d1 = UVPoints[i];
            // The modulo wraps the last point back to the first, closing the outline.
            Vector2 d2 = UVPoints[(i + 1) % (UVPoints.Count)];

            Vector3 v1 = GetPointPosition(d1);
            Vector3 v2 = GetPointPosition(d2);

            Gizmos.DrawLine(v1, v2);
        }
        if (Triangles == null)
            return;
        // Triangles is read in groups of three indices into UVPoints. SelectedTriangle is compared
        // with each group's first index, so 0, 3 and 6 select the first three triangles.
        for (int i = 0; i < Triangles.Count; i += 3)
        {
            Vector2 d1 = UVPoints[Triangles[i]];
            Vector2 d2 = UVPoints[Triangles[i + 1]];
            Vector2 d3 = UVPoints[Triangles[i + 2]];

            Vector3 v1 = GetPointPosition(d1);
            Vector3 v2 = GetPointPosition(d2);
            Vector3 v3 = GetPointPosition(d3);
            Gizmos.color = Color.green;
            Gizmos.DrawLine(v1, v2);
            Gizmos.DrawLine(v2, v3);
            Gizmos.DrawLine(v3, v1);

            if (SelectedTriangle == i)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere((v1 + v2 + v3) / 3,0.01f);
            }
            else
            {
                Gizmos.DrawSphere((v1 + v2 + v3) / 3, 0.01f);
            }

        }
    }

    public Vector3 GetPointPosition(Vector2 v)
    {

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        // Only the transform's position is used, not its rotation or scale. Example: a
        // 100-pixel-wide sprite at 100 pixels per unit maps x values 0, 0.5 and 1 to -0.5, 0 and
        // +0.5 units.
        return transform.position + new Vector3(v.x * spriteRenderer.sprite.rect.width / spriteRenderer.sprite.pixelsPerUnit - spriteRenderer.sprite.rect.width / (2 * spriteRenderer.sprite.pixelsPerUnit)

                                                , v.y * spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit - spriteRenderer.sprite.rect.height / (2 * spriteRenderer.sprite.pixelsPerUnit)
                                                , 0);
    }


    public Vector2 WorldToScreen(Vector3 newPoint)
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        newPoint -= transform.position;

        Vector2 v = new Vector2((newPoint.x + spriteRenderer.sprite.rect.width / (2 * spriteRenderer.sprite.pixelsPerUnit)) / (spriteRenderer.sprite.rect.width / spriteRenderer.sprite.pixelsPerUnit)
                                                , (newPoint.y + spriteRenderer.sprite.rect.height / (2 * spriteRenderer.sprite.pixelsPerUnit)) / (spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit));

        return v;
    }

    public void SetPointPosition(int i, Vector3 newPoint)
    {
        // These setters write to Points, while the gizmos read UVPoints.
        Points[i] = WorldToScreen(newPoint);

    }

    public void InsertPoint(int i, Vector3 worldPosition)
    {
        Points.Insert(i, WorldToScreen(worldPosition));
    }


}
