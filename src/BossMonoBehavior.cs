/*
 * Inspector configuration for a boss tank. It creates the Boss unit and exposes the stats, speeds,
 * model parts and smoke anchors that Boss reads.
 */
using UnityEngine;

public class BossMonoBehavior : UnitMonoBehaviour
{
    public enum BossPartLegsType
    {
        Basic,
    }

    public enum BossPartCannonType
    {
        Basic,
        UpgradeA,
        UpgradeB,
        UpgradeC,
        None,
        BaseCannon,
        BossCannonWeapon,
    }

    public int ShootAreaDamage;
    public int ShootDamage;
    public float ShootRange;
    public float ShootRate;

    public float Speed = 100;
    /// <summary>
    /// Boss uses Speed as its travel speed and SpeedSlow as the minimum while easing into the final
    /// waypoint.
    /// </summary>
    public float SpeedSlow = 50;
    public int TankLevel = 1;
    public GameObject Turret;
    public GameObject Turret_Tube;
    public GameObject TankModel;
    public GameObject Tracks;
    public Transform Smoke1Offset;
    public Transform Smoke2Offset;

	public Transform CanonPosition;
	
    public string TextureDamage1;
    public string TextureDamage2;
    public string TextureDamage3;
    public Texture TextureDamageMask1;
    public Texture TextureDamageMask2;
    public Texture TextureDamageMask3;

	/// <summary>
	/// Degrees per second for the hull and turret RotateTowards calls in Boss.
	/// </summary>
	public float RotationSpeed = 300;
    public float HeightShoot = 1.1f;

    public float TankMoveRotation = 30f;
    public float TankLoadScale = 1f;

    public Vector3 TankLoadOffset;

    public float CylinderSize = 4f;

    protected override Unit CreateUnit()
    {
        return new Boss();
    }
}
