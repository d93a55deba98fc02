/*
 * Holds inspector-tuned bombard settings. Each GetHandler call builds a fresh Bombard that reads
 * these fields live while it shoots.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class BombardMonoBehavior : MonoBehaviour, IShootBehavior
{
    public string IdentificationName;
    public int DamageRadius = 1;
    public float BulletScale = 1f;
    public float TargetScale = 1f;
    public int BulletCount = 10;
    /// <summary>
    /// MinDistance and MaxDistance bound how far from the shooter a missile marker can land.
    /// </summary>
    public int MinDistance = 10;
    public int MaxDistance = 80;
    public float TimeBetweenAimingAndShooting = 2f;
    /// <summary>
    /// Seconds between two missiles of one volley.
    /// </summary>
    public float TimeBitweenRocket = 0.5f;
    public Vector3 ShootingTurretOffset = new Vector3(0, 10f, 0f);
    public int ShootDamage = 300;
    public float TimeBeforeTargeting = 0.5f;

    public IShoot GetHandler()
    {
        return new Bombard(this);
    }

    public string Name
    {
        get { return IdentificationName; }
    }
}
