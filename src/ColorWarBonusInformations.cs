/*
 * Serializable display data for one bonus: its type, description, sprite name and whether a tinted
 * overlay sprite exists.
 */
using UnityEngine;
using System;

[Serializable]
public class ColorWarBonusInformations
{
  public ColorWarState.ColorWarBonus BonusType = new ColorWarState.ColorWarBonus();
  public string Description;
  public string SpriteName;
  public bool HasColorSprite;
}
