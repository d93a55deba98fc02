/*
 * Serializable display data for one support bonus: its type, description, sprite name and overlay
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorWarBonusSupportInformations
{
    public ColorWarState.ColorWarBonusSupport BonusType = new ColorWarState.ColorWarBonusSupport();
    public string Description;
    public string SpriteName;
    public bool HasColorSprite;
}
