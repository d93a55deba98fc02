/*
 * Holds a bunker's inspector settings: spawn interval in seconds, the spawn distance band,
 * formation names and the sprite whose alpha the life tint keeps; CreateUnit pairs it with a new
 * Bunker.
 */
using System;
using UnityEngine;

class BunkerMonoBehavior : UnitMonoBehaviour
{
    #region Inspector

    public exSprite Visual;

    public float SpawnFrequency = 10f;
    public int SpawnDistanceMin = 30;
    public int SpawnDistanceMax = 150;

    [Header("Object References")]
    public string TextureName = "Bunker_0001_";
    public string DefenseFormationName = "Release/Rel_Cercle_14_vide";
    public string SpawnFormationName = "Release/Rel_Triangle_3_vide";
    #endregion

    #region Private & Protected Members

    protected override Unit CreateUnit()
    {
        return new Bunker();
    }

    #endregion
}
