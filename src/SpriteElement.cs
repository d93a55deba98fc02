using UnityEngine;

/// <summary>
/// One named picture of a sprite batch's atlas: its index in the atlas and its UV rectangle.
/// </summary>
public class SpriteElement
{
    public string Name;
    public int Index;
    public Rect UVs;

    public SpriteElement(string name, int index, Rect uvs)
    {
        Name = name;
        Index = index;
        UVs = uvs;
    }
}
