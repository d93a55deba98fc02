/*
 * Abstract base for boss cannons: subclasses must supply per-frame and idle updates, setup with a
 * unit and its boss, a write-only shoot target and a name. The phase-end, destruction,
 * upgrade-sound and upgrade coroutine hooks default to doing nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BossCannonMonoBehavior : MonoBehaviour
{
	public BossMonoBehavior.BossPartCannonType CannonType;
	public float OffsetAngle;

	[Header("Range")] 
	public float MinRange;
	public float Range;

	/// <summary>
	/// Not serialized, so it always starts at 1 from this initializer rather than from a saved
	/// value.
	/// </summary>
	[NonSerialized] public float AngleSign = 1.0f;

	[HideInInspector]
	public int RotationOffsetAngle;

	public abstract bool UpdateInternal();

	public abstract void UpdateIdle();

	public abstract void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior);

	public abstract Unit ShootTarget
	{
		set;
	}

	public abstract string Name
	{
		get;
	}

    public virtual void EndPhase1()
    {
        
    }

    public virtual void BossDestroyed()
    {
        
    }

    public virtual void PlayUpgradeSound()
    {
    }

	/// <summary>
	/// The default coroutine ends at once, so a caller yielding on it continues immediately.
	/// </summary>
	public virtual IEnumerator UpgradeCannon(bool isInGame=false)
	{
		yield break;
	}

	public virtual IEnumerator UpgradeCannonReversed()
	{
		yield break;
	}
}
