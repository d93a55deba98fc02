/*
 * Serializable tuning data for a mercenary: life, detection ranges, height, speeds and a missile
 * cap; nothing here reads them.
 */
using UnityEngine;
using System;

[Serializable]
public class MercenaryUFOZInfos : MercenaryBehaviorInfos
{
	public int Life = 200;
	public float MineDetectionRange = 100;
	public float DalleDetectionRange = 100;
	public float HeightFromGround = 2;
	public float MaxAreaEffectLength = 20;
	public float ShootingDistance = 2;
	public float SpeedAction = 1;
	public float SpeedBack = 1.25f;
	public int MissileLimitCount = 2;
}
