/*
 * Runs a mercenary that behaves as a normal soldier until CapturePoint.CurrentPoint exists and is
 * enabled. It then walks to a fixed offset beside that point, stands still there, and fires bursts
 * of area shots instead of the base targeting and shooting. UpdateInternal moves it through the
 * states None, Shooting and Waiting. ShootAction is a coroutine that fires the burst, pauses and
 * then sets the state back to None. m_isDefending is true only once the spot is reached, while
 * IsDefending() reflects the capture point itself. When the point is no longer active and
 * CapturePoint.CurrentPointIndex is at most 1, the unit restores its size and its remembered
 * destination.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MercenaryGatlingInfos : MercenaryBehaviorInfos
{
    public int Life;
    public float SleepAfterShoot;
    public int DamagePerShot;
    public float RangePerShot;
}
public class MercenaryGatling : Mercenary
{
    public MercenaryGatlingInfos Infos;

    enum DefendingAction
    {
        None,
        PrepareShooting,
        Shooting,
        Waiting
    }

    /// <summary>
    /// Burst state: set to Shooting when a target is found, to Waiting after the 12 shots, and back
    /// to None by ShootAction after SleepAfterShoot.
    /// </summary>
    DefendingAction m_action;

    /// <summary>
    /// True only after the defend spot has been reached. It blocks movement and makes
    /// SetDestination record requested destinations.
    /// </summary>
    bool m_isDefending;
    /// <summary>
    /// Seconds spent idle on the spot. After 1.5 s the unit faces a random direction.
    /// </summary>
    float m_timerChangeDirection;

    CapturePoint m_currentCapturePoint;
    /// <summary>
    /// Offset from the capture point's position to the spot where the unit stands.
    /// </summary>
    Vector3 m_offsetCircle = new Vector3(-1.01f, 0, -1.36f);

    /// <summary>
    /// Flickering muzzle sprite in the shared sprite batch. Each path that ends firing removes it
    /// and sets it to null.
    /// </summary>
    Sprite m_spriteMuzzle;
    Vector3 m_muzzleDirection;

    /// <summary>
    /// Destination requested while defending, restored when defending ends.
    /// </summary>
    Vector3 m_lastDestination;

    public override bool IgnoreCenterOfMass
    {
        get
        {
            // Ignores the center of mass whenever a capture point is active, even before the spot
            // is reached.
            return IsDefending();
        }
    }

    public override int GetInitialLife()
	{
		return Infos.Life;
	}

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // While a point is active, targets are chosen in UpdateInternal and hits are dealt in
        // ShootAction.
        if (IsDefending())
        {
            // Nothing to do
            return;
        }

        base.FindTarget(squadsInRange);
    }

    public override void Shoot()
    {
        if (IsDefending())
        {
            // Nothing to do
            // Done in Shootaction
            return;
        }

        base.Shoot();
    }

    public override void ReviveCallBack()
    {
        // Cleared so that after a revive the unit walks to the defend spot again.
        m_isDefending = false;
        base.ReviveCallBack();
    }

    public override bool UpdateInternal(bool stopMove)
    {
		if (IsDead)
			return base.UpdateInternal(stopMove);

        // Movement is allowed until the spot is reached, then blocked.
        CanMove = !m_isDefending;

        if (IsDefending())
        {
            // DefendCircleStart runs on every frame until DestinationReached sets m_isDefending,
            // and it sets the same destination each time.
            if (m_isDefending == false)
            {
                DefendCircleStart();
            }
            else
            {
                ForceTextureUpdate();

                // Once settled, Destination points at the capture point itself, not at the offset
                // spot.
                Destination = m_currentCapturePoint.transform.position;
            }

            // Wait until we are in position
            if (IsInPosition())
            {
                // Try to find a valid target
                if (m_action == DefendingAction.None)
                {
                    // Searches all enemy squads within ShootRange times
                    // RangeModifierSpecialWeapon.
                    Unit unitFound = FindClosestUnit(Position, SoldiersManager.Instance.GetSquadEnemies(), TeamInformation.ShootRange * Infos.RangeModifierSpecialWeapon);
                    
                    if (unitFound == null || unitFound is HeliPigment)
                    {
                        m_timerChangeDirection += Time.deltaTime;

                        if (m_timerChangeDirection > 1.5f)
                        {
                            float angle = Random.Range(-Mathf.PI, Mathf.PI);
                            LookAt(new Vector3(Mathf.Cos(angle),0,Mathf.Sin(angle)), false);
                            m_timerChangeDirection = 0f;
                        }

                        UnitAnimationWave waiting = GetAnimation<UnitAnimationWave>();

                        if (waiting == null)
                        {
                            Animations.Add(new UnitAnimationWave("WAITING", 0.1f, 0.05f, 5f, 0f, 1f));
                        }
                        else if (waiting.Name == "WAITING")
                        {
                            // Pushes TimeEnd just past the current timer, so the wave lasts only
                            // while it is renewed on each idle frame.
                            waiting.TimeEnd = waiting.Timer + 0.1f;
                        }


                        if (m_spriteMuzzle != null)
                        {
                            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
                            m_spriteMuzzle = null;
                        }
                    }
                    else
                    {
                        // Both assignments run in the same step, so PrepareShooting is never seen
                        // by later code.
                        m_action = DefendingAction.PrepareShooting;

                        m_action = DefendingAction.Shooting;

                        Vector3 currentUnitPosition = unitFound.GetHitPosition();
                        Vector3 directionDist = currentUnitPosition - Position;
                        directionDist.y = 0f;

                        LookAt(directionDist, true);

                        if (m_spriteMuzzle == null)
                        {
                            CreateMuzzleFlash(directionDist);
                        }

                        // The burst runs on the MercenaryMonoBehavior component. The state stays
                        // Shooting until that coroutine changes it, so no new search starts in the
                        // meantime.
                        GameObject.GetComponent<MercenaryMonoBehavior>().StartCoroutine(ShootAction(unitFound, directionDist));
                    }
                }

                if (m_action == DefendingAction.Shooting)
                {
                    UnitAnimationWave shaking = GetAnimation<UnitAnimationWave>();
                    if (shaking == null)
                    {
                        Animations.Add(new UnitAnimationWave("SHOOTING", 0.1f, 0.3f, 30f, 0f, 1f));
                    }
                    else if (shaking.Name == "SHOOTING")
                    {
                        shaking.TimeEnd = shaking.Timer + 0.1f;
                    }

                    UnitAnimationFlash flashShoot = GetAnimation<UnitAnimationFlash>();
                    if (flashShoot == null)
                    {
                        Animations.Add(new UnitAnimationFlash("SHOOTINGFLASH", 0f, 0.1f, 0.5f, new Color(0.5f, 0.1f, 0.1f)));
                    }
                    else if (flashShoot.Name == "SHOOTING")
                    {
                        flashShoot.Durability = 0.1f;
                    }
                }

                // Little shaking (looks like muzzle flash)
                if (m_spriteMuzzle != null)
                {
                    // Alternating size and alpha on even and odd frames makes the sprite flicker.
                    if (Time.frameCount % 2 == 0)
                    {
                        m_spriteMuzzle.SetSizeXY(8f, 8f);
                        m_spriteMuzzle.SetColor(new Color(0f, 0f, 0f, 0.8f));

                    }
                    else
                    {
                        m_spriteMuzzle.SetSizeXY(6f, 6f);
                        m_spriteMuzzle.SetColor(new Color(0f, 0f, 0f, 1f));
                    }
                }
                
            }
            // Passes m_isDefending as stopMove, so movement halts only after arrival.
            return base.UpdateInternal(m_isDefending);
        }
        else
        {
            if (m_isDefending == true)
            {
                AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
                AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
            }
            // When CurrentPointIndex is above 1, the unit stays flagged as defending after the
            // point deactivates.
            if (m_isDefending == true && CapturePoint.CurrentPointIndex <= 1)
            {
                UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX;
                UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY;

                // Cleared before SetDestination, so the restored destination is not written back
                // into m_lastDestination.
                m_isDefending = false;

                SetDestination(ref m_lastDestination);
                
                m_currentCapturePoint = null;

                if (m_spriteMuzzle != null)
                {
                    SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
                    m_spriteMuzzle = null;
                }
            }
        }

        return base.UpdateInternal(stopMove);
    }

    void DefendCircleStart()
    {
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        m_currentCapturePoint = CapturePoint.CurrentPoint;

        // The unit is drawn 1.5 times larger while defending; this is undone when defending ends.
        UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX * 1.5f;
        UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY * 1.5f;

        Vector3 destination = m_currentCapturePoint.transform.position + m_offsetCircle;

        // Called while m_isDefending is false, so this spot is not stored in m_lastDestination.
        SetDestination(ref destination);
    }

    protected override void DestinationReached()
    {
        // Only at start
        if (IsDefending())
        {
            m_isDefending = true;
        }
    }

    public override bool SetDestination(ref Vector3 destination)
    {
        if (m_isDefending)
            m_lastDestination = destination;

        return base.SetDestination(ref destination);
    }

    IEnumerator ShootAction(Unit unitFound, Vector3 direction)
    {
        // Atan2(z, x) pairs with the Cos for x and Sin for z used below.
        float startAngle = Mathf.Atan2(direction.z, direction.x);
        float startMag = direction.magnitude;

        int nShots = 12;
        float deltaTime = 0.05f;

        List<float> randomBetweenNShots = new List<float>();

        for (int r = 0; r < nShots; r++)
        {
            // The integer overload returns -6 to 9. Sorting makes the impacts walk from near to
            // far: a target 20 units away gets hits from 14 to 29 units out.
            randomBetweenNShots.Add(UnityEngine.Random.Range(-6, 10));
        }

        randomBetweenNShots.Sort();

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Play("Fight_Merc_Schwarzy_Shooting_Lp");

        // Shooting
        for (int i = 0; i < nShots; i++)
        {
            // Each shot is spread up to 3 degrees on either side of the target direction.
            float randomAngle = startAngle + Random.Range(-3f,3f) * Mathf.Deg2Rad;

            Vector3 position = Position + new Vector3(Mathf.Cos(randomAngle), 0, Mathf.Sin(randomAngle)) * (startMag + randomBetweenNShots[i]);

            ShootAt(position);

            // 12 shots at 0.05 s make a burst of about 0.6 s.
            yield return new WaitForSeconds(deltaTime);
        }

        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        
        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }

        m_action = DefendingAction.Waiting;
        yield return new WaitForSeconds(Infos.SleepAfterShoot);

        m_timerChangeDirection = 0f;
        // Returning to None lets the next UpdateInternal search for a target again.
        m_action = DefendingAction.None;
    }

    public bool IsDefending()
    {
        const bool activeState = true;

        return CapturePoint.CurrentPoint != null && CapturePoint.CurrentPoint.Enabled == activeState;
    }

    bool IsInPosition()
    {
        // The offset spot counts as reached within 0.5 units. m_currentCapturePoint has already
        // been set by DefendCircleStart.
        return Vector3.Distance(m_currentCapturePoint.transform.position + m_offsetCircle, Position) < 0.5f;
    }

    void ShootAt(Vector3 position)
    {
        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");

        // Visual on ground
        GameObject go = PoolManager.Spawn(Resources.Load("Feedbacks/LittleExplosion") as GameObject, position, Quaternion.identity);

        // Damage
        List<Squad> enemies = SoldiersManager.Instance.GetSquadEnemies();
        foreach (Squad squad in enemies)
        {
            // Iterating from the end keeps the loop valid if a hit removes that unit from
            // squad.Units.
            for (int i = squad.Units.Count - 1; i >= 0; i--)
            {
                Unit unit = squad.Units[i];

                if (unit is HeliPigment)
                    continue;
                
                // Every non-HeliPigment enemy within RangePerShot on the ground plane takes
                // DamagePerShot, so one shot can hit several units.
                if (GenericTool.GetDistanceWithoutYSq(unit.Position, position) < Infos.RangePerShot * Infos.RangePerShot)
                {
                    unit.Hit(Infos.DamagePerShot);
                }
            }
        }
    }

    void CreateMuzzleFlash(Vector3 direction)
    {
        const float height = 3.9f;
        const float muzzleLength = 4.5f;

        // Atan2(x, z) measures the angle from the +z axis, unlike ShootAction, and the result
        // snaps to one of eight fixed muzzle offsets.
        direction = AngleToFixDirection(Mathf.Atan2(direction.x, direction.z));

        m_muzzleDirection = direction;

        m_spriteMuzzle = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(3.5f, 3.5f, "Machine_Gun_0002", Position + new Vector3(0f,height,0f) + m_muzzleDirection * muzzleLength);
        m_spriteMuzzle.Anchor = Sprite.EnumAnchor.Center;
        m_spriteMuzzle.SetPosition(Position + new Vector3(0f, height, 0f) + m_muzzleDirection * muzzleLength, true);
        // The draw layer uses the ground position without the height, so sorting follows the
        // muzzle's footprint.
        m_spriteMuzzle.SetDrawLayerFromPosition(Position + m_muzzleDirection * muzzleLength);
        m_spriteMuzzle.hidden = false;
        m_spriteMuzzle.SetColor(Color.black);
        m_spriteMuzzle.SetSizeXY(6f, 6f);

        // Refreshes the batch so the new sprite shows with correct bounds.
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdatePositions();
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
    }

    protected override void InternalKill()
    {
        base.InternalKill();

        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Stop("Fight_Merc_Schwarzy_Shooting_Lp");
    }

    Vector3 AngleToFixDirection(float angle)
    {
        // Rotates by 45 degrees and wraps values below -PI, so the angle lands in -PI to PI before
        // the sectors are tested. For example, facing +z gives 0, which becomes -0.785 and falls
        // in the sector that returns (-0.5, 0, 0.2).
        angle -= Mathf.PI * 0.25f;
        if (angle < -Mathf.PI)
            angle += Mathf.PI * 2;

        // Sector limits sit at 22.5, 67.5, 112.5 and 157.5 degrees on each side. The offsets are
        // not unit length and are scaled by muzzleLength.
        if (angle >= 0)
        {
            if (angle < (Mathf.PI * 0.125f))
            {
                return new Vector3(0.4f, 0f, 0.35f);
            }
            else if (angle < (Mathf.PI * 0.375f))
            {
                return new Vector3(0.2f, 0f, -0.55f);
            }
            else if (angle < (Mathf.PI * 0.625f))
            {
                return new Vector3(0f, 0f, -0.95f);
            }
            else if (angle < (Mathf.PI * 0.875f))
            {
                return new Vector3(-0.45f, 0f, -1.2f);
            }
            else
            {
                return new Vector3(-1f, 0f, -1.05f);
            }
        }
        else
        {
            if (angle > -(Mathf.PI * 0.125f))
            {
                return new Vector3(0.4f, 0f, 0.35f);
            }
            else if (angle > -(Mathf.PI * 0.375f))
            {
                return new Vector3(-0.5f, 0f, 0.2f);
            }
            else if (angle > -(Mathf.PI * 0.625f))
            {
                return new Vector3(-0.85f, 0f, -0.05f);
            }
            else if (angle > -(Mathf.PI * 0.875f))
            {
                return new Vector3(-1.1f, 0f, -0.45f);
            }
            else
            {
                return new Vector3(-1f, 0f, -1.05f);
            }
        }
    }
}
