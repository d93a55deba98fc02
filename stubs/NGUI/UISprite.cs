// Stand-in for NGUI (UI toolkit): UISprite, a widget showing a named sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    /// <summary>
    /// Visible part (0..1) of a filled sprite.
    /// </summary>
    public float fillAmount = 1f;

    /// <summary>
    /// The material set on the sprite, else its atlas's material.
    /// </summary>
    public override Material material
    {
        get
        {
            Material own = base.material;
            if (own == null && atlas != null)
                return atlas.spriteMaterial;
            return own;
        }
        set { base.material = value; }
    }

    /// <summary>
    /// The atlas entry of spriteName, or null when there is no atlas or no such sprite.
    /// </summary>
    public UIAtlas.Sprite GetAtlasSprite()
    {
        return atlas != null ? atlas.GetSprite(spriteName) : null;
    }

    /// <summary>
    /// Whether the sprite's atlas holds a sprite of that name.
    /// </summary>
    public bool HasSprite(string name)
    {
        return atlas != null && atlas.GetSprite(name) != null;
    }
}
