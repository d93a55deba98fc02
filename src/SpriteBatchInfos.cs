using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named sprite batch with its atlas: sprites are added by atlas picture name.
/// </summary>
public class SpriteBatchInfos
{
    public readonly string Name;
    public readonly SpriteBatch SpriteBatch;
    public readonly SpriteAtlas Atlas;

    public SpriteBatchInfos(string name, SpriteBatch spriteBatch, SpriteAtlas atlas)
    {
        Name = name;
        SpriteBatch = spriteBatch;
        Atlas = atlas;
    }

    public List<SpriteElement> Elements
    {
        get { return Atlas.Elements; }
    }

    public int GetIndexByName(string elementName)
    {
        return Atlas.GetIndexByName(elementName);
    }

    public SpriteElement GetElement(string elementName)
    {
        return Atlas.GetElement(elementName);
    }

    /// <summary>
    /// Adds a visible sprite of the given size showing the named picture at position.
    /// </summary>
    public Sprite AddSprite(float width, float height, string elementName, Vector3 position)
    {
        Sprite sprite = SpriteBatch.AddSprite(width, height, position);
        sprite.SetUV(GetElement(elementName), null);
        return sprite;
    }
}
