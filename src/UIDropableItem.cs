/*
 * Moves a dragged item sprite on the UI with the pointer, 60 pixels above it. Each frame it picks
 * the nearest unlocked, empty tile, shows the item's cost on that tile's area, and tints the tile
 * with the player colour or red depending on IsCostValid. When the pointer is released, it spawns
 * a map item with the same ItemInfos, hands it the chosen tile (or null), and destroys itself.
 * StartDragging should be called first to put the sprite on ItemPanel.
 */
using UnityEngine;

public class UIDropableItem : MonoBehaviour 
{
    public ItemInfos ItemInfos;
    public static float[] Angles = new float[] { 30, 90, 150, 210, 270, -30 };
    public readonly Vector2 Offset = new Vector2(0, 60);

    private TileMacro m_tile;

    private Camera m_cameraUI;

    private void Awake()
    {
        m_cameraUI = GameObject.Find("CameraUI").GetComponent<Camera>();
        transform.localScale = ItemInfos.OnMapScale * Vector3.one;
    }

    void Update()
    {
        UpdateCurrentTile();
        if (!InputsManager.Instance.InputScreen0.IsDown)
        {
            EndDragging();
        }
    }

    /// <summary>
    /// Only x and y are compared, with z set to zero on both sides. Because the distance is
    /// squared, the 0.25 limit means a tile within 0.5 world units (0.5 squared = 0.25); beyond
    /// that no tile is chosen.
    /// </summary>
    private void UpdateCurrentTile()
    {
        TileMacro newTile = null;
        Ray ray = Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position + Offset);

        TileMacro minTile = null;
        float minDist = float.MaxValue;
        Vector3 tilePos = ray.origin;
        tilePos = new Vector3(tilePos.x, ray.origin.y, 0.0f);

        foreach (AreaBehavior area in MacroLevelCommon.Instance.Areas)
        {
            foreach (TileMacro tile in area.Tiles)
            {
                if (tile.Locked)
                    continue;
                if (tile.GetTileItem() != null)
                    continue;
                
                Vector3 tPos = tile.transform.position;
                Vector3 tilePos2 = new Vector3(tPos.x, tile.transform.position.y, 0);
                float dist = (tilePos2 - tilePos).sqrMagnitude;
                
                if (dist < minDist)
                {
                    minTile = tile;
                    minDist = dist;
                }
            }
        }

        if (minDist < 0.25f)
        {
            newTile = minTile;
        }

        SetPosition();

        // Tweening
        if (m_tile != newTile)
        {
            if (m_tile != null)
            {
                m_tile.GetArea().UpdateCost(0);
            }
                
            if (newTile != null)
            {
                newTile.GetArea().UpdateCost(ItemInfos.GetCost());
            }
            
            if (newTile != null)
            {
                AreaBehavior area = newTile.GetArea();
                if (area.IsCostValid())
                {
                    TweenColor.Begin(newTile.gameObject, 0.5f, new Color(GameTools.Player.Color.r, GameTools.Player.Color.g, GameTools.Player.Color.b,0.5f));
                }
                else
                {
                    TweenColor.Begin(newTile.gameObject, 0.5f, new Color(1f, 0f, 0f, 0.5f));
                }
            }

            if (m_tile != null)
            {
                TweenColor.Begin(m_tile.gameObject, 0.5f, TileMacro.DefaultColor);
            }
        }

        // Assignment
        m_tile = newTile;
    }

    /// <summary>
    /// Places the sprite where the pointer ray from the UI camera meets the z = 0 plane. If the ray
    /// misses the plane, the position is left as it was.
    /// </summary>
    public void SetPosition()
    {
        Ray ray = m_cameraUI.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position + Offset);
        
        Plane plane = new Plane(new Vector3(0.0f, 0.0f, 1.0f), 0.0f);

        float dist;
        if (plane.Raycast(ray, out dist))
            transform.position = ray.origin + dist * ray.direction;
    }

    public void StartDragging()
    {
        GameObject panel = GameObject.Find("ItemPanel");
        GenericTool.SetParentNGUI(gameObject, panel);
        UISprite sprite = GetComponentInChildren<UISprite>();
        sprite.depth = 100;

        SetPosition();
    }

    /// <summary>
    /// Runs on the first frame the pointer is up. The new map item's sprite is sized to the atlas
    /// sprite's inner rectangle, and SetDrag receives m_tile, which is null when no tile was close
    /// enough.
    /// </summary>
    void EndDragging()
    {
        GameObject item = Instantiate(Resources.Load("Macro3/Macro_Item"), Vector3.zero, Quaternion.identity) as GameObject;
        UISprite sprite = item.GetComponentInChildren<UISprite>();
        sprite.spriteName = ItemInfos.TextureName;
        sprite.width  = (int)sprite.GetAtlasSprite().inner.width;
        sprite.height = (int)sprite.GetAtlasSprite().inner.height;

        item.GetComponent<MacroDropableItem>().ItemInfos = this.ItemInfos;
        item.GetComponent<MacroDropableItem>().SetPosition(Offset);
        item.GetComponent<MacroDropableItem>().SetDrag(m_tile);

        // Destroy only takes effect at the end of the frame, so the lines below still run.
        Destroy(gameObject);

        if (m_tile != null)
        {
            TweenColor.Begin(m_tile.gameObject, 0.5f, TileMacro.DefaultColor);
        }
        LevelCreation.Instance.EndDragging();
        LevelCreation_Menu.Instance.OnEndDragItem();

        MenusManager.Instance.IsUsed = false;
    }
}
