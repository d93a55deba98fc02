/*
 * Serializable descriptions of node icon pieces: shared placement, depth offset and tint, extended
 * either by sprite size and sprite name or by label font and text.
 */
using System;
using UnityEngine;

[Serializable]
public class IconPartBase
{
    public Vector2 Position;
    public Vector2 Scale;
    public float Rotation;
    public int Depth;
    public Color Tint = Color.white;
    [System.NonSerialized]
    [HideInInspector]
    public bool Visible;
}

[Serializable]
public class SpriteIconPart : IconPartBase
{
    public Vector2 Size;
    public string SpriteName = "Picto_00";
}

[Serializable]
public class LabelIconPart : IconPartBase
{
    public UIFont font;
    public string text = string.Empty;
}
