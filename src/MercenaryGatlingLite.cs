/*
 * Defines a mercenary that, while a capture point is enabled, walks to a fixed offset beside that
 * point, grows its footprint by half and becomes a stationary gun. UpdateInternal drives it each
 * frame: DefendCircleStart sets the trip, DestinationReached flips m_isDefending, and from then on
 * the unit scans for the closest enemy within an extended range. A found target starts the
 * ShootAction coroutine, which fires a six-shot burst through ShootAt and then holds m_action away
 * from None for SleepAfterShoot seconds, so no second burst can start in between. When no point is
 * enabled the gun loops stop, and if CurrentPointIndex is at most 1 the unit restores its size,
 * resumes its stored destination and drops its muzzle sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tuning for one upgrade level: life, the damage and horizontal radius of each burst shot, the
/// pause after a burst, and the multiplier applied to the team shoot range when scanning for
/// targets.
/// </summary>
[Serializable]
public class MercenaryGatlingLiteInfos : MercenaryBehaviorInfos
{
	public int Life = 400;
	public int DamagePerShot = 200;
	/// <summary>
	/// Compared squared against horizontal distance, so a value of 10 hits every non-helicopter
	/// enemy within 10 units of each impact point.
	/// </summary>
	public float RangePerShot = 10;
	public float SleepAfterShoot = 3;
	public float RangeModifierSpecialWeapon = 2.0f;
}

public class MercenaryGatlingLite : Mercenary
{
	public MercenaryGatlingLiteInfos Infos;
    /// <summary>
    /// Only None lets a new scan start; the coroutine owns the moves to Waiting and back to None.
    /// </summary>
    private enum DefendingAction { None, PrepareShooting, Shooting, Waiting };
    private DefendingAction m_action;

	/// <summary>
	/// Set only on arrival at the point (DestinationReached), while IsDefending() is true as soon
	/// as a point is enabled; the gap between the two is the walk to the point.
	/// </summary>
	private bool m_isDefending;
	private float m_timerChangeDirection;
	/// <summary>
	/// Offset from the capture point's position that marks the firing spot; IsInPosition counts
	/// anything within 0.5 units of it as arrived.
	/// </summary>
	private Vector3 m_offsetCircle = new Vector3(-1.01f, 0, -1.36f);
	private CapturePoint m_currentCapturePoint;

	private Sprite m_spriteMuzzle;
	private Vector3 m_muzzleDirection;
	
	/// <summary>
	/// Recorded by SetDestination only while defending, and restored when the defence ends.
	/// </summary>
	private Vector3 m_lastDestination;
	
	public override bool IgnoreCenterOfMass
	{
		get
		{
			return IsDefending();
		}
	}
	
	public override int GetInitialLife()
	{
		return Infos.Life;
	}
	
	public override void FindTarget(List<Squad> squadsInRange)
	{
		if (IsDefending() == false)
			base.FindTarget(squadsInRange);
	}
	
	public override void Shoot()
	{
		if (IsDefending() == false)
			base.Shoot();
	}
	
	public override void ReviveCallBack()
	{
		m_isDefending = false;
		
		base.ReviveCallBack();
	}
	
	public override bool UpdateInternal(bool stopMove)
	{
        if (IsDead == true)
        {
            return base.UpdateInternal(stopMove);
        }

	    // A unit settled on the point cannot move; while still walking there it can.
	    CanMove = (!m_isDefending);

		if (IsDefending() == true)
        {
			// Until arrival DefendCircleStart reissues the trip every frame; after arrival the
			// destination is pinned to the point itself.
			if (m_isDefending == false)
			{
				DefendCircleStart();
			}
			else
			{
				ForceTextureUpdate();
				Destination = m_currentCapturePoint.transform.position;
			}

			if (IsInPosition() == true)
			{
                if (m_action == DefendingAction.None)
                {
                    // Scans all enemy squads within ShootRange times RangeModifierSpecialWeapon,
                    // so a range of 10 with modifier 2 gives 20 units; a HeliPigment result counts
                    // as no target.
                    Unit unitFound = FindClosestUnit(Position, SoldiersManager.Instance.GetSquadEnemies(), TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon);
                    if (unitFound == null || unitFound is HeliPigment)
                    {
                        // Idle time accumulates, and every 1.5 s of it the gun turns to a random
                        // heading around the vertical axis.
                        m_timerChangeDirection += Time.deltaTime;

                        if (m_timerChangeDirection > 1.5f)
                        {
                            float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
                            Vector3 newDirection = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
                            LookAt(newDirection, false);
                            m_timerChangeDirection = 0;
                        }

                        // The waiting wave is added once, then kept alive by pushing its end 0.1 s
                        // past its timer each frame; an animation with another name is left alone.
                        UnitAnimationWave animation = GetAnimation<UnitAnimationWave>();
                        if (animation == null)
                            Animations.Add(new UnitAnimationWave("WAITING", 0.1f, 0.05f, 5, 0, 1));
                        else if (animation.Name == "WAITING")
                            animation.TimeEnd = animation.Timer + 0.1f;

                        // No target means no muzzle flash, so a leftover sprite is taken out of
                        // the batch.
                        if (m_spriteMuzzle != null)
                        {
                            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
                            m_spriteMuzzle = null;
                        }
                    }
                    else
                    {
                        m_action = DefendingAction.PrepareShooting;

                        m_action = DefendingAction.Shooting;
                        // Aims along the flat offset to the target's hit point; the same vector
                        // gives the burst its base angle and distance in ShootAction.
                        Vector3 direction = unitFound.GetHitPosition() - Position;
                        direction.y = 0;
                        LookAt(direction, true);
                        if (m_spriteMuzzle == null)
                            CreateMuzzleFlash(direction);
                        // The coroutine runs on the unit's MercenaryMonoBehavior component, so it
                        // advances with that component's updates.
                        GameObject.GetComponent<MercenaryMonoBehavior>().StartCoroutine(ShootAction(unitFound, direction));
                    }
                }

                // During the burst both the shooting wave and a red tint flash are kept alive
                // frame by frame, in the same way as the waiting wave.
                if (m_action == DefendingAction.Shooting)
                {
                    UnitAnimationWave animation = GetAnimation<UnitAnimationWave>();
                    if (animation == null)
                        Animations.Add(new UnitAnimationWave("SHOOTING", 0.1f, 0.3f, 30, 0, 1));
                    else if (animation.Name == "SHOOTING")
                        animation.TimeEnd = animation.Timer + 0.1f;

                    UnitAnimationFlash flash = GetAnimation<UnitAnimationFlash>();
                    if (flash == null)
                        Animations.Add(new UnitAnimationFlash("SHOOTINGFLASH", 0, 0.1f, 0.5f, new Color(0.5f, 0.1f, 0.1f)));
                    else if (flash.Name == "SHOOTING")
                        flash.Durability = 0.1f;
                }

                if (m_spriteMuzzle != null)
                {
                    // Flickers the muzzle sprite on alternating frames: even frames draw it 8x8 at
                    // 0.8 alpha, odd frames 6x6 fully opaque.
                    if (Time.frameCount % 2 == 0)
                    {
                        m_spriteMuzzle.SetSizeXY(8, 8);
                        m_spriteMuzzle.SetColor(new Color(0, 0, 0, 0.8f));
                    }
                    else
                    {
                        m_spriteMuzzle.SetSizeXY(6, 6);
                        m_spriteMuzzle.SetColor(new Color(0, 0, 0, 1));
                    }
                }
			}

			// Passing m_isDefending as stopMove halts movement once settled but lets the walk to
			// the point continue.
			return base.UpdateInternal(m_isDefending);
		}

		// No point is enabled any more, so both gun loops are silenced.
		if (m_isDefending == true)
		{
			AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
			AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");			
		}
        
		if (m_isDefending == true && CapturePoint.CurrentPointIndex <= 1)
		{
            UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX;
            UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY;

            m_isDefending = false;

			// m_isDefending is cleared first, so this call resumes the stored destination without
			// overwriting it.
			SetDestination(ref m_lastDestination);
			
			m_currentCapturePoint = null;
			
            if (m_spriteMuzzle != null)
            {
				SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
                m_spriteMuzzle = null;
            }
		}

		return base.UpdateInternal(stopMove);
	}

	void DefendCircleStart()
	{
		AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");
		
		m_currentCapturePoint = CapturePoint.CurrentPoint;
		
        // The footprint is 1.5 times the configured size while on the point; the leave branch in
        // UpdateInternal sets it back to the configured values.
        UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX * 1.5f;
        UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY * 1.5f;
        
		Vector3 destination = m_currentCapturePoint.transform.position + m_offsetCircle;
		SetDestination(ref destination);
	}

	/// <summary>
	/// Arrival counts as taking the position only if a point is still enabled.
	/// </summary>
	protected override void DestinationReached()
	{
        if (IsDefending() == true)
        {
            m_isDefending = true;
        }
	}

	public override bool SetDestination(ref Vector3 destination)
	{
		if (m_isDefending == true)
			m_lastDestination = destination;
		
		return base.SetDestination(ref destination);
	}

    private IEnumerator ShootAction(Unit unitFound, Vector3 direction)
    {
        // The angle uses Atan2(z, x), matching the Cos/Sin rebuild into (x, z) below, so the burst
        // fans around the target's bearing.
        float baseAngle = Mathf.Atan2(direction.z, direction.x);
        float distance = direction.magnitude;
        int shootsCount = 6;
        float delayBetweenShoot = 0.05f;
        List<float> shootMetersRange = new List<float>();
        for (int i = 0; i < shootsCount; i++)
        {
            // Random.Range with int arguments returns -6 to 9; sorting makes the six impacts walk
            // from short to long, so for a target 12 units away they fall between 6 and 21 units.
            shootMetersRange.Add(UnityEngine.Random.Range(-6, 10));
        }
        shootMetersRange.Sort();

        // Start Sound on first shoot.
		AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
		AudioController.Play("Fight_Merc_Schwarzy_Shooting_Lp");

        for (int i = 0; i < shootsCount; i++)
        {
            // Each shot's bearing wobbles by up to PI/60, about 3 degrees, either side.
            float betweenAngle = baseAngle + UnityEngine.Random.Range(-Mathf.PI / 60, Mathf.PI / 60);

            Vector3 newPosition = Position + new Vector3(Mathf.Cos(betweenAngle), 0, Mathf.Sin(betweenAngle)) * (distance + shootMetersRange[i]);
            ShootAt(newPosition);

            // Six shots 0.05 s apart make a burst of about 0.3 s.
            yield return new WaitForSeconds(delayBetweenShoot);
        }

        // Stop sound after shoot, play static sound after.
		AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
		AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");
		
        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }

        // Waiting blocks new scans for SleepAfterShoot seconds; resetting the idle timer makes the
        // first random turn afterwards wait a full 1.5 s.
        m_action = DefendingAction.Waiting;
        yield return new WaitForSeconds(Infos.SleepAfterShoot);
		m_timerChangeDirection = 0f;
        m_action = DefendingAction.None;
    }

	public bool IsDefending()
	{
		return CapturePoint.CurrentPoint != null && CapturePoint.CurrentPoint.Enabled == true;
	}

	bool IsInPosition()
	{
		// Needs m_currentCapturePoint, which DefendCircleStart sets before the first call.
		return Vector3.Distance(m_currentCapturePoint.transform.position + m_offsetCircle, Position) < 0.5f;
	}

	void ShootAt(Vector3 position)
    {
        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");

        GameObject prefab = Resources.Load("Feedbacks/LittleExplosion") as GameObject;
        PoolManager.Spawn(prefab, position, Quaternion.identity);

        List<Squad> squadsInRange = SoldiersManager.Instance.GetSquadEnemies();
        for (int i = 0; i < squadsInRange.Count; i++)
        {
            Squad squad = squadsInRange[i];
            // Walks each squad from the end, so if Hit removes a unit from its squad the rest are
            // still visited. Impacts overlap, so one unit can take DamagePerShot several times in
            // a burst, up to six.
            for (int j = squad.Units.Count - 1; j >= 0; j--)
            {
                Unit unit = squad.Units[j];
                if (unit is HeliPigment)
                    continue;

                if (GenericTool.GetDistanceWithoutYSq(unit.Position, position) < Infos.RangePerShot * Infos.RangePerShot)
                    unit.Hit(Infos.DamagePerShot);
            }
        }
	}

	void CreateMuzzleFlash(Vector3 direction)
    {
        // The flash sits 3.9 units up and 4.5 units along one of eight fixed offsets chosen from
        // the aim direction.
        float height = 3.9f;
		float distanceToCenter = 4.5f;
		
		// Atan2(x, z) measures the heading from +z toward +x, unlike the Atan2(z, x) used in
		// ShootAction.
		direction = AngleToFixDirection(Mathf.Atan2(direction.x, direction.z));
        m_muzzleDirection = direction;
		m_spriteMuzzle = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(3.5f, 3.5f, "Machine_Gun_0002", Position + new Vector3(0, height, 0) + m_muzzleDirection * distanceToCenter);
        m_spriteMuzzle.Anchor = Sprite.EnumAnchor.Center;
        m_spriteMuzzle.SetPosition(Position + new Vector3(0, height, 0) + m_muzzleDirection * distanceToCenter, true);
        m_spriteMuzzle.SetDrawLayerFromPosition(Position + m_muzzleDirection * distanceToCenter);
        m_spriteMuzzle.hidden = false;
        m_spriteMuzzle.SetColor(Color.black);
        m_spriteMuzzle.SetSizeXY(6, 6);
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdatePositions();
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
    }

	protected override void InternalKill()
	{
		// Kills the unit, then removes the flash and stops both gun loops so none outlive it.
		base.InternalKill();
        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }
        
        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
	}

    /// <summary>
    /// Quantises a heading into eight 45-degree sectors and returns a hand-set offset for each. The
    /// heading is rotated by -PI/4 and wrapped back into [-PI, PI]; sector edges sit at odd
    /// multiples of PI/8. Example: aiming along +x gives Atan2(1, 0) = PI/2, minus PI/4 = 0.785,
    /// which lies between PI/8 (0.39) and 3PI/8 (1.18), so (0.2, 0, -0.55) is returned. Both ends
    /// near plus and minus PI share (-1, 0, -1.05).
    /// </summary>
    Vector3 AngleToFixDirection(float angle)
    {
        angle -= Mathf.PI / 4.0f;
        if (angle < -Mathf.PI)
            angle += 2 * Mathf.PI;

        if (angle >= 0)
        {
            if (angle < Mathf.PI / 8)
            {
                return new Vector3(0.4f, 0, 0.35f);
            }
            if (angle < (3 * Mathf.PI) / 8)
            {
                return new Vector3(0.2f, 0, -0.55f);
            }
            if (angle < (5 * Mathf.PI) / 8)
            {
                return new Vector3(0.0f, 0, -0.95f);
            }
            if (angle < (7 * Mathf.PI) / 8)
            {
                return new Vector3(-0.45f, 0, -1.2f);
            }
            return new Vector3(-1.0f, 0, -1.05f);
        }
        else
        {
            if (angle > -Mathf.PI / 8)
            {
                return new Vector3(0.4f, 0, 0.35f);
            }
            if (angle > -(3 * Mathf.PI) / 8)
            {
                return new Vector3(-0.5f, 0, 0.2f);
            }
            if (angle > -(5 * Mathf.PI) / 8)
            {
                return new Vector3(-0.85f, 0, -0.05f);
            }
            if (angle > -(7 * Mathf.PI) / 8)
            {
                return new Vector3(-1.1f, 0, -0.45f);
            }

            return new Vector3(-1.0f, 0, -1.05f);
        }
    }
}
