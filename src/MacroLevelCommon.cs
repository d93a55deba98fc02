using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The macro map of the scene (the player's base in CreationMap, the defender's in an attack): its
/// areas, built from a MapDescription. Each area replaces the scene object "Level" + area id that
/// marks its place (a WildArea while unclaimed); its tiles carry the map items.
/// </summary>
public class MacroLevelCommon : MonoBehaviour
{
    public const string AreaPrefabFolder = "Territories/";
    public const string DefaultAreaPrefab = "Territories/Level_Easy_0";
    public const string ItemPrefab = "Macro3/Macro_Item";

    public static MacroLevelCommon Instance;

    /// <summary>
    /// The areas of the map, in the order of the map description.
    /// </summary>
    public List<AreaBehavior> Areas = new List<AreaBehavior>();

    /// <summary>
    /// Scene place-holders hidden by the areas built on them, by area id.
    /// </summary>
    private readonly Dictionary<int, GameObject> m_hiddenPlaces = new Dictionary<int, GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Texture of a map item, by item id; null for an unknown id.
    /// </summary>
    public static string GetItemTexture(int itemIndex)
    {
        if (MacroItemInfos.Instance == null)
        {
            return null;
        }
        ItemInfos infos = MacroItemInfos.Instance.GetItemFromIndex(itemIndex);
        return infos == null ? null : infos.TextureName;
    }

    /// <summary>
    /// Takes the areas already in the scene and sets the item textures for the current tech tree.
    /// </summary>
    public void Initialize()
    {
        Areas.Clear();
        foreach (Object found in FindObjectsOfType(typeof(AreaBehavior)))
        {
            Areas.Add((AreaBehavior)found);
        }
        Areas.Sort((a, b) => a.AreaId.CompareTo(b.AreaId));
        UpdateItems();
    }

    /// <summary>
    /// Builds the map from its JSON text (see MapDescription), replacing the areas shown.
    /// </summary>
    public void LoadLevel(string levelDescription)
    {
        RemoveAreas();
        MapDescription map = new MapDescription(levelDescription);
        foreach (AreaDescription description in map.AreasDescription)
        {
            AreaBehavior area = CreateArea(description.ID, description.Difficulty, false);
            if (area == null)
            {
                continue;
            }
            for (int i = 0; i < description.Items.Count; i++)
            {
                if (description.Items[i] != 0 && AddItemToTile(area, description.Items[i], i) != null)
                {
                    // A loaded item is in use, as one dropped from the picker is.
                    MacroItemInfos.Instance.GetItemFromIndex(description.Items[i]).CurrentCount += 1;
                }
            }
        }
    }

    /// <summary>
    /// Builds the area of that id at the given difficulty in place of its scene place-holder and
    /// adds it to Areas; save saves the map at once. Returns null when the area cannot be built.
    /// </summary>
    public AreaBehavior CreateArea(int areaId, int difficulty, bool save)
    {
        GameObject place = GameObject.Find("Level" + areaId);
        Vector3 position = place != null ? place.transform.position : Vector3.zero;

        GameObject areaObject = null;
        if (TerritoriesManager.Instance != null)
        {
            TerritoryInfos infos = TerritoriesManager.Instance.GetTerritoryInfos(areaId, difficulty);
            areaObject = GameObjectExtension.Instantiate(AreaPrefabFolder + infos.MapName, position, Quaternion.identity);
        }
        if (areaObject == null)
        {
            areaObject = GameObjectExtension.Instantiate(DefaultAreaPrefab, position, Quaternion.identity);
        }
        AreaBehavior area = areaObject == null ? null : areaObject.GetComponent<AreaBehavior>();
        if (area == null)
        {
            Logger.LogError("Can't build area " + areaId + " difficulty " + difficulty, LogLevel.Error, "Map");
            if (areaObject != null)
            {
                Destroy(areaObject);
            }
            return null;
        }

        area.AreaId = areaId;
        area.SubId = difficulty;
        areaObject.SetParentNGUI(place != null ? place.transform.parent.gameObject : gameObject);
        areaObject.transform.position = position;
        if (place != null && place != areaObject)
        {
            place.SetActive(false);
            m_hiddenPlaces[areaId] = place;
        }
        areaObject.name = "Level" + areaId;

        Areas.Add(area);
        if (save)
        {
            SaveLevel();
        }
        return area;
    }

    /// <summary>
    /// Puts newArea in the place of area in Areas (same position in the map) and removes the old
    /// area.
    /// </summary>
    public void ReplaceArea(AreaBehavior area, AreaBehavior newArea)
    {
        int index = Areas.IndexOf(area);
        if (index < 0)
        {
            Areas.Add(newArea);
        }
        else
        {
            Areas[index] = newArea;
        }
        newArea.AreaId = area.AreaId;
        newArea.gameObject.SetActive(true);
        if (area != newArea)
        {
            Destroy(area.gameObject);
        }
    }

    public AreaBehavior GetArea(int areaId)
    {
        foreach (AreaBehavior area in Areas)
        {
            if (area != null && area.AreaId == areaId)
            {
                return area;
            }
        }
        return null;
    }

    public TileMacro GetTile(int areaId, int index)
    {
        AreaBehavior area = GetArea(areaId);
        return area == null ? null : area.GetTileMacro(index);
    }

    /// <summary>
    /// Puts the map item of that id on a tile of the area, replacing the tile's item, and returns it.
    /// </summary>
    public GameObject AddItemToTile(AreaBehavior area, int itemIndex, int tileIndex)
    {
        TileMacro tile = area == null ? null : area.GetTileMacro(tileIndex);
        ItemInfos infos = MacroItemInfos.Instance == null ? null : MacroItemInfos.Instance.GetItemFromIndex(itemIndex);
        if (tile == null || infos == null)
        {
            return null;
        }

        GameObject previous = tile.GetTileItem();
        if (previous != null)
        {
            Destroy(previous);
        }

        GameObject item = GameObjectExtension.Instantiate(ItemPrefab, tile.transform.position, Quaternion.identity);
        GenericTool.SetParentNGUI(item, tile.gameObject);
        item.transform.localPosition = Vector3.zero;

        TileItem tileItem = item.GetComponent<TileItem>();
        if (tileItem != null)
        {
            tileItem.SetItemInfos(infos);
            tileItem.SetDepth();
        }
        UISprite sprite = item.GetComponentInChildren<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = infos.TextureName;
            sprite.transform.localScale = Vector3.one * infos.OnMapScale;
        }
        return item;
    }

    /// <summary>
    /// Takes every item off the map (the areas stay).
    /// </summary>
    public void ClearItems()
    {
        foreach (AreaBehavior area in Areas)
        {
            foreach (TileMacro tile in area.Tiles)
            {
                foreach (TileItem item in tile.GetItems())
                {
                    Destroy(item.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Empties the player's map: every item goes back to the inventory.
    /// </summary>
    public void ResetLevel()
    {
        foreach (AreaBehavior area in Areas)
        {
            foreach (TileMacro tile in area.Tiles)
            {
                foreach (TileItem item in tile.GetItems())
                {
                    if (item.ItemInfos != null)
                    {
                        item.ItemInfos.CurrentCount -= 1;
                    }
                    Destroy(item.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Sets the textures of the map items for the current tech tree; true when any item has a
    /// texture that depends on the tree.
    /// </summary>
    public bool UpdateItems()
    {
        if (MacroItemInfos.Instance == null || MacroItemInfos.Instance.Items == null)
        {
            return false;
        }
        bool changed = false;
        foreach (ItemInfos infos in MacroItemInfos.Instance.Items)
        {
            if (infos.TexturesByLevels != null && infos.TexturesByLevels.Count > 0 && (GameTools.Player != null || LevelAttack.PlayerToAttack != null))
            {
                changed |= infos.Initialize();
            }
        }
        return changed;
    }

    /// <summary>
    /// Centers the main camera on the areas, moved by offset; the camera keeps its depth.
    /// </summary>
    public void SetCameraPosition(Vector3 offset)
    {
        Camera camera = Camera.main;
        if (camera == null || Areas.Count == 0)
        {
            return;
        }
        Vector3 center = Vector3.zero;
        foreach (AreaBehavior area in Areas)
        {
            center += area.transform.position;
        }
        center /= Areas.Count;
        camera.transform.position = new Vector3(center.x + offset.x, center.y + offset.y, camera.transform.position.z + offset.z);
    }

    /// <summary>
    /// Writes the map (the item id on each tile of each area, 0 for none) into the player's
    /// LevelDescription, and to the server when updateServer is set. Items that the destructions
    /// removed without replacement are left out.
    /// </summary>
    public void SaveLevel(bool updateServer = true, List<DestructionInfo> destructions = null)
    {
        MapDescription map = new MapDescription(null);
        for (int a = 0; a < Areas.Count; a++)
        {
            AreaBehavior area = Areas[a];
            AreaDescription description = new AreaDescription(area.AreaId, area.SubId);
            int tileCount = 0;
            foreach (TileMacro tile in area.Tiles)
            {
                tileCount = Mathf.Max(tileCount, tile.Index + 1);
            }
            for (int i = 0; i < tileCount; i++)
            {
                description.Items.Add(0);
            }
            foreach (TileMacro tile in area.Tiles)
            {
                TileItem item = tile.GetItem();
                if (item == null || item.ItemInfos == null || IsDestroyed(destructions, a, tile.Index))
                {
                    continue;
                }
                description.Items[tile.Index] = item.ItemInfos.Index;
            }
            map.AreasDescription.Add(description);
        }

        string text = map.ExportToString();
        if (GameTools.Player != null)
        {
            GameTools.Player.LevelDescription = text;
        }
        if (updateServer)
        {
            JSONClass node = map.ToNode();
            node.Name = "map_informations";
            string extensions = GameTools.Player != null ? GameTools.Player.UnlockedExtension : string.Empty;
            NetworkWrapper.Instance.UpdatePlayerMap(extensions, node);
        }
    }

    private static bool IsDestroyed(List<DestructionInfo> destructions, int areaIndex, int tileIndex)
    {
        if (destructions == null)
        {
            return false;
        }
        foreach (DestructionInfo destruction in destructions)
        {
            if (destruction.AreaIndex == areaIndex && destruction.TileIndex == tileIndex && destruction.Destroyed && !destruction.Replace)
            {
                return true;
            }
        }
        return false;
    }

    private void RemoveAreas()
    {
        foreach (AreaBehavior area in Areas)
        {
            if (area != null)
            {
                Destroy(area.gameObject);
            }
        }
        Areas.Clear();
        foreach (GameObject place in m_hiddenPlaces.Values)
        {
            if (place != null)
            {
                place.SetActive(true);
            }
        }
        m_hiddenPlaces.Clear();
    }
}
