/*
 * Inspector settings for a sniper tower. CreateUnit makes a Sniper, which copies these values into
 * each SniperLaser it spawns.
 */
using UnityEngine;
using System.Collections.Generic;

class SniperMonoBehavior : UnitMonoBehaviour
{
    public exSprite Visual;
    public float ShootFrequency = 2f;
    public float ShootSafeTime = 0.5f;
    public int DirectDamage = 1000;
    /// <summary>
    /// Read by laser index, so it must have at least LaserCount entries.
    /// </summary>
    public List<int> DetectRange = new List<int>() { 60, 90, 120 };
    public int LaserCount = 1;
    [Header("Object References")]
    public string TextureName = "Bunker_0001_";
    public float ReloadTimer = 0.5f;
    public float AimSpeed = 0.25f;
    public int Inertie = 20;

    protected override Unit CreateUnit()
    {
        return new Sniper();
    }
}
