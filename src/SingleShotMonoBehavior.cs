/*
 * Holds the inspector settings for a single aimed shot and creates a new SingleShot bound to them
 * on each GetHandler call.
 */
using System;
using UnityEngine;

[Serializable]
public class SingleShotMonoBehavior : MonoBehaviour, IShootBehavior
{
    public float TankLoadScale = 1.0f;
    public float BulletSpeedMax = 65f;
    public int DamageRadius = 1;
    public float BulletScale = 1f;
    public float TargetScale = 1f;

    public IShoot GetHandler()
    {
        return new SingleShot(this);
    }
}
