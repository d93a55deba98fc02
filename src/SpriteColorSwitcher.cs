/*
 * Swaps sprite images by name pairs. Enabling the component replaces each previousSpriteNames
 * entry with the newSpriteNames entry at the same index, on every listed exSprite and UISprite.
 * Reset swaps them back and disables the component. The two lists are read in parallel, so
 * newSpriteNames needs at least as many entries as previousSpriteNames.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteColorSwitcher : MonoBehaviour
{
    public List<exSprite> listExSprite;
    public List<UISprite> listUISprite;

    public List<string> previousSpriteNames;
    public List<string> newSpriteNames;

    void OnEnable()
    {
        for (int i = 0; i < previousSpriteNames.Count; i++)
        {
            ReplaceTexture(previousSpriteNames[i], newSpriteNames[i]);
        }
    }

    void ReplaceTexture(string previousSpriteName, string newSpriteName)
    {
        foreach (exSprite sprite in listExSprite)
        {
            // exSprites are matched by atlas index looked up from the name, and UISprites directly
            // by name.
            if (sprite.index == sprite.atlas.GetIndexByName(previousSpriteName))
            {
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(newSpriteName), false);
            }
        }

        foreach (UISprite sprite in listUISprite)
        {
            if (sprite.spriteName == previousSpriteName)
            {
                sprite.spriteName = newSpriteName;
            }
        }
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is reset.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < previousSpriteNames.Count; i++)
        {
            ReplaceTexture(newSpriteNames[i], previousSpriteNames[i]);
        }

        // Disabling the component means a later enable runs OnEnable and applies the swap again.
        enabled = false;
    }
}
