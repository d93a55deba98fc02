// Stand-in for NGUI (UI toolkit): UIAtlas, a texture holding named sprites with their rectangles.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    /// <summary>
    /// One sprite of the atlas: outer is its full rectangle, inner the part inside its border.
    /// </summary>
    [System.Serializable]
    public class Sprite
    {
        public string name = "";
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
        public Rect inner = new Rect(0f, 0f, 1f, 1f);
    }

    /// <summary>
    /// The material (atlas texture and shader) the sprites are drawn with.
    /// </summary>
    public Material spriteMaterial;
    public List<Sprite> spriteList = new List<Sprite>();

    /// <summary>
    /// The sprite of that name, or null.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        foreach (Sprite sprite in spriteList)
        {
            if (sprite != null && sprite.name == name)
                return sprite;
        }
        return null;
    }
}
