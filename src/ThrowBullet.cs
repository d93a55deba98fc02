/*
 * Fires one explosive shot from a named reference point on the owner squad's first unit and
 * succeeds immediately. The aim is the horizontal line from the unit to that point plus
 * MovingDirection. ShootManager receives the shot with the squad's macro tile index and the unit's
 * team data, and a shoot sound plays if enabled. ThrowBulletFromCannons builds and updates
 * instances directly through the full constructor.
 */
using UnityEngine;
using System;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class ThrowBullet : BehaviorNode
{
	public float BulletSpeedMin = 50;
	public int Damage = 5;
	public float DamageRadius = 2;
	public float Distance;
	public Vector3 Offset;
	public string SpawnPositionReferenceName;
	public Vector3 MovingDirection;

	public bool PlaySound = true;
	
	private bool m_initialized;

	public ThrowBullet()
	{
	}

	public ThrowBullet(float bulletSpeedMin, int damage, float damageRadius, float distance, Vector3 offset, string spawnPositionReferenceName, Vector3 movingDirection, bool playSound)
	{
		BulletSpeedMin = bulletSpeedMin;
		Damage = damage;
		DamageRadius = damageRadius;
		Distance = distance;
		Offset = offset;
		SpawnPositionReferenceName = spawnPositionReferenceName;
		MovingDirection = movingDirection;
		PlaySound = playSound;
	}
	
	public override Vector2 EditorSize
	{
		get
		{
			return new Vector2(410, 275);
		}
	}

	protected override NodeState UpdateInternal()
	{
		Squad squad = CurrentOwner as Squad;
		GenericUnit unit = squad.FirstUnit as GenericUnit;

		// Precondition: the first unit is a GenericUnit whose ReferencePositions holds
		// SpawnPositionReferenceName.
		Vector3 spawnPosition = unit.ReferencePositions[SpawnPositionReferenceName].position;

		// The unit-to-point vector is normalized before MovingDirection is added and is not
		// renormalized after flattening: (1,0,0) + (0,0,1) stays (1,0,1).
		Vector3 dir = (spawnPosition - unit.Position).normalized + MovingDirection;
		dir.y = 0;
		// Offset moves only the spawn point, after the aim is fixed.
		spawnPosition += Offset;

		// -1 is passed when the squad has no macro item information.
		int macroTileIndex = -1;
		if (squad.MacroItemInformations != null)
		{
			macroTileIndex = squad.MacroItemInformations.MacroTileIndex;
		}

		if (PlaySound)
		{
			AudioController.Play("Fight_Ply_Shoot_Rnd");
		}

		ShootManager.Instance.AddExplosiveShoot(spawnPosition, unit.Team, DamageRadius, Damage, unit.TeamInformation.ShootAreaDamage, Distance, dir, BulletSpeedMin, macroTileIndex, 1f, string.Empty, true);

		return NodeState.Success;
	}

	public override void Reset()
	{
		m_initialized = false;
	}

	protected override BehaviorNode CopyInternal()
	{
		ThrowBullet node = new ThrowBullet(BulletSpeedMin, Damage, DamageRadius, Distance, Offset, SpawnPositionReferenceName, MovingDirection, PlaySound);
		return node;
	}

}
