/*
 * Holds the settings for a circular multi-shot attack and creates a new CircularShot bound to them
 * each time GetHandler is called.
 */
using System;
using UnityEngine;

[Serializable]
public class CircularShotMonoBehavior : MonoBehaviour, IShootBehavior
{
    public string IdentificationName;
    public float SpiralDistance;
    public float TankLoadScale = 1.0f;
    public float BulletSpeedMax = 100f;
    public int DamageRadius = 6;
    public float BulletScale = 1f;
    public float TargetScale = 1f;
    public float BulletCount = 8;
    /// <summary>
    /// Degrees between successive targets; CircularShot divides it by the boss RotationSpeed to get
    /// the time between bullets.
    /// </summary>
    public float AngleBetweenBullet = 10;

    public IShoot GetHandler()
    {
        
        return new CircularShot(this);
    }

    public string Name
    {
        get
        {
            return this.IdentificationName;
        }
    }
}
