/*
 * Holds serialized skin data: a list of texture path strings and a skin ID that defaults to -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinDataContainer : MonoBehaviour
{
    public List<string> TexturesPath;
    public int SkinID = -1;

    public void SaveSkin(int index, List<Texture2D> Textures)
    {
    }

    public List<Texture2D> Load()
    {
        List<Texture2D> textures = new List<Texture2D>();
        return textures;
    }
}
