/*
 * Inspector settings for a walking bomb, which its unit reads: sprite, texture prefix, spawn and
 * lifetime timings, and speed.
 */
using UnityEngine;

public class WalkingBombMonobehavior : UnitMonoBehaviour
{
    [Header("Visual")]
    public exSprite VisualSprite;
    public string TextureName;

    public int LifePoints = 20;

    public float SpawnDelay = 5f;
    public float SpawnDelayPerBomb = 0.2f;
    public float TotalLifeTime = 12f;
    public float Speed = 8.0f;

    protected override Unit CreateUnit()
    {
        return new WalkingBombUnit();
    }
}
