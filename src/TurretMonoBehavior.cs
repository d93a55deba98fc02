/*
 * Scene component holding the turret's parts and tuned stats; Turret reads them through MTurret,
 * copying range, damage and rate into team information, and CreateUnit supplies a fresh Turret.
 */
using UnityEngine;

class TurretMonoBehavior : UnitMonoBehaviour
{
    public GameObject Base;
    public GameObject Cork;
    public GameObject Canon;
    public Transform Cog;
    public Transform Cog2;

    public int LevelTurret;

    public float Range = 30.0f;
    public int ShootAreaDamage = 49;
    public int ShootDamage = 380;
    public float ShootRate = 5.0f;

    public GameObject Turret;

    public float RotationSpeed = 300;
    public float WarningSpeed = 15f;
    public float MaxRotationSpeed = 2f;
    public float MinRotationSpeed = 0.1f;

	protected override Unit CreateUnit()
	{
	    var turret = new Turret();
		return turret;
	}
}
