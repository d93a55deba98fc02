/*
 * Sprites report each change back through SetDirty or SetOrderDirty, and the batch only records it
 * in flags. When the batch is dirty, UpdatePositions sorts the sprites by layer if the order
 * changed and counts the visible ones. It fills four vertices, UVs and colours and two triangles
 * per visible sprite, then recomputes the bounds. Initialize must run first to create the mesh;
 * before that a rebuild still fills the arrays but writes no mesh.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws many Sprites as one mesh: one quad per visible sprite, ordered by draw layer. Changes to
/// the sprites only mark the batch dirty; the mesh is rebuilt once, in LateUpdate, or at once by
/// UpdatePositions.
/// </summary>
public class SpriteBatch : MonoBehaviour
{
    private static readonly SpriteDrawLayerComparer s_comparer = new SpriteDrawLayerComparer();

    private readonly List<Sprite> m_sprites = new List<Sprite>();
    private Mesh m_mesh;
    /// <summary>
    /// Empty rather than null, so Colors can be read before the first rebuild.
    /// </summary>
    private Vector3[] m_corners = new Vector3[0];
    private Color[] m_colors = new Color[0];
    private bool m_dirty;
    private bool m_orderDirty;
    private Bounds m_bounds;

    public List<Sprite> Sprites
    {
        get { return m_sprites; }
    }

    /// <summary>
    /// Vertex colours of the last rebuilt mesh, four per drawn sprite.
    /// </summary>
    public Color[] Colors
    {
        get { return m_colors; }
    }

    public Bounds Bounds
    {
        get { return m_bounds; }
    }

    public void Initialize(Texture texture)
    {
        MeshFilter filter = gameObject.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        m_mesh = new Mesh();
        m_mesh.name = name;
        filter.mesh = m_mesh;
        if (texture != null)
        {
            meshRenderer.material.mainTexture = texture;
        }
    }

    public Sprite AddSprite(float width, float height, Vector3 position)
    {
        Sprite sprite = new Sprite(this, width, height, position);
        m_sprites.Add(sprite);
        // A new sprite joins at the end of the list whatever its layer, so the next rebuild must
        // sort again.
        m_orderDirty = true;
        m_dirty = true;
        return sprite;
    }

    public void RemoveSprite(Sprite sprite)
    {
        if (sprite != null && m_sprites.Remove(sprite))
        {
            // Removing a sprite keeps the others in order, so only a rebuild is needed, not a
            // sort.
            m_dirty = true;
        }
    }

    public void SetDirty()
    {
        m_dirty = true;
    }

    public void SetOrderDirty()
    {
        m_orderDirty = true;
        m_dirty = true;
    }

    /// <summary>
    /// Recomputes the box holding every visible sprite.
    /// </summary>
    public void UpdateBounds()
    {
        bool first = true;
        // One four-corner buffer is reused for every sprite.
        Vector3[] corners = new Vector3[4];
        foreach (Sprite sprite in m_sprites)
        {
            if (sprite.hidden)
            {
                continue;
            }
            sprite.GetCorners(corners, 0);
            foreach (Vector3 corner in corners)
            {
                if (first)
                {
                    m_bounds = new Bounds(corner, Vector3.zero);
                    first = false;
                }
                else
                {
                    m_bounds.Encapsulate(corner);
                }
            }
        }
        // With no visible sprite the box collapses to the object's position.
        if (first)
        {
            m_bounds = new Bounds(transform.position, Vector3.zero);
        }
        if (m_mesh != null)
        {
            m_mesh.bounds = m_bounds;
        }
    }

    /// <summary>
    /// Rebuilds the mesh from the sprites now.
    /// </summary>
    public void UpdatePositions()
    {
        if (m_orderDirty)
        {
            // Lower layers first, so higher layers are drawn over them.
            m_sprites.Sort(s_comparer);
            m_orderDirty = false;
        }

        int count = 0;
        foreach (Sprite sprite in m_sprites)
        {
            if (!sprite.hidden)
            {
                count++;
            }
        }

        // Sized for visible sprites only: for example 3 visible out of 5 give 12 vertices and 18
        // triangle indices.
        m_corners = new Vector3[count * 4];
        m_colors = new Color[count * 4];
        Vector2[] uvs = new Vector2[count * 4];
        int[] triangles = new int[count * 6];
        int quad = 0;
        foreach (Sprite sprite in m_sprites)
        {
            if (sprite.hidden)
            {
                continue;
            }
            // Quad number 2 uses vertices 8 to 11 and triangle slots 12 to 17.
            int v = quad * 4;
            sprite.GetCorners(m_corners, v);
            Rect rect = sprite.UVs;
            // UV corners follow the corner order of GetCorners; a rect with xMin above xMax
            // mirrors the picture.
            uvs[v] = new Vector2(rect.xMin, rect.yMin);
            uvs[v + 1] = new Vector2(rect.xMin, rect.yMax);
            uvs[v + 2] = new Vector2(rect.xMax, rect.yMax);
            uvs[v + 3] = new Vector2(rect.xMax, rect.yMin);
            for (int i = 0; i < 4; i++)
            {
                m_colors[v + i] = sprite.color;
            }
            int t = quad * 6;
            // Triangles (v, v+1, v+2) and (v, v+2, v+3) split the quad along its bottom-left to
            // top-right diagonal.
            triangles[t] = v;
            triangles[t + 1] = v + 1;
            triangles[t + 2] = v + 2;
            triangles[t + 3] = v;
            triangles[t + 4] = v + 2;
            triangles[t + 5] = v + 3;
            quad++;
        }

        if (m_mesh != null)
        {
            // Old triangles are cleared first, because Unity rejects a vertex array too short for
            // the triangle indices still set.
            m_mesh.triangles = new int[0];
            m_mesh.vertices = m_corners;
            m_mesh.uv = uvs;
            m_mesh.triangles = triangles;
        }
        m_dirty = false;
        UpdateBounds();
    }

    private void LateUpdate()
    {
        // Any number of sprite changes in one frame cost a single rebuild here.
        if (m_dirty)
        {
            UpdatePositions();
        }
    }
}
