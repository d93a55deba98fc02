/*
 * Runs a mercenary whose ordinary shots go through the base Mercenary logic, but who answers
 * GenericUnit enemies marked AntiVannon with a burst of ShootCount explosive shots. FindTarget
 * picks the target, and Shoot gates the burst on its own cooldown and starts the ShootAction
 * coroutine. ShootAction fires each shot through ShootAt, which damages at most one enemy near the
 * impact. During a burst, _targetDirecton locks the facing used by LookAt, _shooting drives the
 * wave and flash animations in UpdateInternal, and m_spriteMuzzle holds a flickering muzzle sprite
 * in the shared sprite batch until the burst or the unit ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MercenayTommy : Mercenary
{
    public MercenaryTommyInfos Infos;


    bool _shooting = false;
    Sprite m_spriteMuzzle;
    Vector3 m_muzzleDirection;

    float _muzzleHeight = 4;
    float _muzzleDistance = 3;

    Vector3 _targetDirecton;
    float _tommyShootTimer;
    Vector3 _shootPosition;

    public override int GetInitialLife()
    {
        return Infos.Life;
    }
    public override bool UpdateInternal(bool stopMove)
    {
        // A dead unit skips the muzzle and shooting effects and only runs the base update.
        if (IsDead)
		{
            return base.UpdateInternal(stopMove);
        }

        if (m_spriteMuzzle != null)
        {
            // Alternate frames flicker the muzzle between a larger, translucent sprite and a
            // smaller, opaque one.
            if (Time.frameCount % 2 == 0)
            {
                m_spriteMuzzle.SetSizeXY(8, 8);
                m_spriteMuzzle.SetColor(new Color(0f, 0f, 0f, 0.8f));
            }
            else
            {
                m_spriteMuzzle.SetSizeXY(6, 6);
                m_spriteMuzzle.SetColor(new Color(0f, 0f, 0f, 1f));
            }

            UpdateMuzzlePosition();
        }

        if (_shooting)
        {
            UnitAnimationWave wave = this.GetAnimation<UnitAnimationWave>();
            if (wave == null)
            {
                // If no wave animation is playing, one is added; an existing SHOOTING wave gets
                // its end pushed 0.1 s past its timer each frame, so it lasts as long as the
                // burst.
                Animations.Add(new UnitAnimationWave("SHOOTING", 0.3f, 0.5f, 10.0f, 0f, 1.0f) as UnitAnimation);
            }
            else
            {
                if (wave.Name == "SHOOTING")
                {
                    wave.TimeEnd = wave.Timer + 0.1f;
                }
            }


            UnitAnimationFlash flash = this.GetAnimation<UnitAnimationFlash>();
            if (flash == null)
            {
                Animations.Add(new UnitAnimationFlash("SHOOTINGFLASH", 0f, 0.2f, 0.5f, new UnityEngine.Color(0.5f, 0.1f, 0.1f)) as UnitAnimation);
            }
            else
            {
                if (flash.Name == "SHOOTING")
                {
                    flash.Durability = 0.1f;
                }
            }
        }

        return base.UpdateInternal(stopMove);
    }

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // s_unitsToShoot is a static list shared through Soldier, so it is cleared and refilled
        // with every enemy unit on each call.
        Soldier.s_unitsToShoot.Clear();

        foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
        {
            Soldier.s_unitsToShoot.AddRange(squad.Units.ToArray());
        }

        Target = null;
        Vector3 direction;
        Vector3 shortestDirection = Vector3.zero;
        float shortestDistance = float.MaxValue;

        for (int i = 0; i < Soldier.s_unitsToShoot.Count; ++i)
        {
            Unit obj = Soldier.s_unitsToShoot[i];
            // Dead units are skipped unless they are leaders, and HeliPigment units are never
            // targeted.
            if (obj == null || (!obj.IsLeader && obj.Life <= 0) || obj is HeliPigment)
                continue;
            direction = obj.Position - Position;

            // Distances are measured flat, ignoring height.
            direction.y = 0;
            float squareDistance = direction.sqrMagnitude;
            float range = TeamInformation.ShootRange;
            // A van inside the extended range (ShootRange times RangeModifierSpecialWeapon) wins
            // at once and ends the search; otherwise the nearest enemy within plain ShootRange is
            // kept. For example, with range 10 and modifier 1.5, a van 14 away is picked even if
            // another enemy stands 3 away.
            if (IsVannon(obj) && squareDistance < (range * Infos.RangeModifierSpecialWeapon) * (range * Infos.RangeModifierSpecialWeapon))
            {
                shortestDistance = squareDistance;
                shortestDirection = direction;
                Target = obj;
                break;
            }
            if (squareDistance < range * range)
            {
                if (squareDistance < shortestDistance)
                {
                    shortestDistance = squareDistance;
                    shortestDirection = direction;
                    Target = obj;
                }
            }
        }

        // The next check comes in 0.1 s, stretched to 0.3 s below when a wall blocks the shot.
        TimeNextTargetCheck = Time.time + 0.1f;

        if (Target != null)
        {
            // shortestDirection and shortestDistance always belong to the chosen target, so this
            // ray tests the line of sight to it.
            Ray ray = new Ray(Position, shortestDirection);
            // The ray length is the square root of the squared distance, so only walls between the
            // unit and its target count.
            if (Physics.Raycast(ray, Mathf.Sqrt(shortestDistance), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                TimeNextTargetCheck = Time.time + 0.3f;
            }
        }
    }


    bool IsVannon(Unit enemy)
    {
        if (enemy is GenericUnit && (enemy as GenericUnit).TargetOfMercenary == MercenaryType.AntiVannon)
        {
            return true;
        } 
        return false;
     }


    public override void Shoot()
    {
        if (Target == null || IsDead) return;

        if (!IsVannon(Target))
        {
            base.Shoot();

           
            ShootTimer = TeamInformation.ShootRate;
        }
        else
        {
            Vector3 direction = Target.Position - Position;

            direction.Normalize();
            LookDirection.Normalize();

            // The burst cooldown counts down only while Shoot keeps being called with a van
            // target, and until it runs out Target is kept rather than cleared.
            if (_tommyShootTimer > 0)
            {
                _tommyShootTimer -= Time.deltaTime;
                return;
            }

            // Adding rather than setting keeps any overshoot below zero, so -0.02 with a cooldown
            // of 2 gives 1.98.
            _tommyShootTimer += Infos.ShootCooldown;

            // Position and direction are frozen at the start of the burst: ShootAction aims from
            // _shootPosition, and LookAt faces _targetDirecton.
            _shootPosition = Position;
            _targetDirecton = direction;

            if (m_spriteMuzzle == null)
            {
                CreateMuzzleFlash();
            }
                

            // The coroutine needs a MonoBehaviour host, taken from this unit's GameObject.
            GameObject.GetComponent<MercenaryMonoBehavior>().StartCoroutine(ShootAction(Target as GenericUnit, direction));
            ShootTimer = TeamInformation.ShootRate;
        }

        // Clearing the target and setting the next check time to zero, which is already past, lets
        // FindTarget run again at the next chance.
        Target = null;
        TimeNextTargetCheck = 0;
    }

    protected override void LookAt(Vector3 direction, bool forceUpdate = false)
    {
        // While a burst direction is set, every LookAt call faces it instead of the requested
        // direction.
        if(_targetDirecton != Vector3.zero)
            base.LookAt(_targetDirecton, forceUpdate);
        else
            base.LookAt(direction, forceUpdate);
    }

    IEnumerator ShootAction(GenericUnit targetUnit, Vector3 direction)
	{
		_shooting = true;

        // The aim point leads the target by one Speed-length step along its heading.
        Vector3 shootPosition = targetUnit.Position + targetUnit.Speed * targetUnit.Direction.normalized;
        float angle = Mathf.Atan2(direction.z, direction.x);
        // direction arrives normalized from Shoot, so radius is 1.
        float radius = direction.magnitude;
        float waitTime = 0.05f;


        List<float> shootRadii = new List<float>();
        var distance = (shootPosition - _shootPosition).magnitude;
        // Shot radii step one unit at a time up to the lead point: the distance is clamped to at
        // least ShootCount, then reduced by ShootCount - i. For example, ShootCount 5 with
        // distance 20 gives 15, 16, 17, 18, 19, and distance 3 gives 0 to 4.
        for (int i = 0; i < Infos.ShootCount; ++i)
            shootRadii.Add(Mathf.Clamp(distance, Infos.ShootCount, Mathf.Infinity)
                                         - (Infos.ShootCount - i));
        shootRadii.Sort();

        AudioController.Stop("Fol_Merc_Schwarzy_GatlingStatic_Lp");
        AudioController.Play("Fight_Merc_AntiVans_Lp");

        bool hasShotVan = false;
        bool inFirstShot = true;
        int firstShot = 0;

        // Until a shot hits a van, each shot lands one step farther along the line. After the
        // first van hit at shot k, every later shot reuses radius k with up to 3 degrees of random
        // spread. With radii 15..19 and a hit on the third shot, the rest land about 1 + 17 units
        // out.
        for (int i = 0; i < Infos.ShootCount; ++i)
        {
            float shootAngle = angle;
            if (hasShotVan)
                shootAngle += UnityEngine.Random.Range(-3f, 3f) * Mathf.Deg2Rad;

            var endPosition = _shootPosition + new Vector3(Mathf.Cos(shootAngle), 0, Mathf.Sin(shootAngle)) * (radius + shootRadii[hasShotVan ? firstShot : i - firstShot]);
            hasShotVan |= ShootAt(endPosition);

            if (hasShotVan && inFirstShot)
            {
                inFirstShot = false;
                firstShot = i;
            }

            // Shots are spaced 0.05 s apart, so a burst of 5 takes 0.25 s.
            yield return new WaitForSeconds(waitTime);
        }

        // The burst loop sound is swapped back for the static gatling loop.
        AudioController.Stop("Fight_Merc_AntiVans_Lp");
        AudioController.Play("Fol_Merc_Schwarzy_GatlingStatic_Lp");


        if (m_spriteMuzzle != null)
        {
            SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(m_spriteMuzzle);
            m_spriteMuzzle = null;
        }

        _shooting = false;

        // Facing stays locked for another second after the burst before _targetDirecton is
        // cleared.
        yield return new WaitForSeconds(1f);

        _targetDirecton = Vector3.zero;
    }

    bool ShootAt(Vector3 position)
    {
        // Damages only the first non-HeliPigment enemy found within RangePerShot of the impact
        // (flat distance), scanning each squad from the end of its list. It reports whether that
        // unit is a van.
        AudioController.Play("Fight_Merc_Schwarzy_Ricochets");

        LookAt(_targetDirecton, true);

        // The impact effect comes from the pool, scaled to 0.8.
        GameObject feedback = PoolManager.Spawn(Resources.Load("Feedbacks/LittleExplosion") as GameObject, position, Quaternion.identity);
        feedback.transform.localScale *= 0.8f;

        var squadEnemies = SoldiersManager.Instance.GetSquadEnemies();
        foreach (Squad squad in squadEnemies)
        {
            for (int i = squad.Units.Count - 1; i >= 0; --i)
            {
                Unit unit = squad.Units[i];
                if (unit is HeliPigment)
                    continue;

                if (GenericTool.GetDistanceWithoutYSq(unit.Position, position) < Infos.RangePerShot * Infos.RangePerShot)
                {
                    unit.Hit(Infos.DamagePerShot);

                    return IsVannon(unit);
                }
            }
        }

        return false;
    }

    void CreateMuzzleFlash()
    {
        UpdateMuzzleDirection();
        // The muzzle sits 4 units up and 3 times a fixed per-sector offset away from the unit.
        m_spriteMuzzle = SoldiersManager.Instance.SpriteBatchInfos.AddSprite(3.5f, 3.5f, "Machine_Gun_0002", Position + new Vector3(0, _muzzleHeight, 0) + m_muzzleDirection * _muzzleDistance);
        m_spriteMuzzle.Anchor = global::Sprite.EnumAnchor.Center;
        UpdateMuzzlePosition();
        m_spriteMuzzle.SetDrawLayerFromPosition(Position + m_muzzleDirection * _muzzleDistance);
        m_spriteMuzzle.hidden = false;
        m_spriteMuzzle.SetColor(Color.black);
        m_spriteMuzzle.SetSizeXY(6, 6);
        // Batch positions and bounds are refreshed after the sprite is added.
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdatePositions();
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.UpdateBounds();
    }

    void UpdateMuzzleDirection()
    {
        // Atan2 takes x before z here, so the angle is measured from the +z axis.
        Vector3 direction = AngleToFixDirection(Mathf.Atan2(_targetDirecton.x, _targetDirecton.z));
        m_muzzleDirection = direction;
    }

    void UpdateMuzzlePosition()
    {
        m_spriteMuzzle.SetPosition(Position + new Vector3(0, _muzzleHeight, 0) + m_muzzleDirection * _muzzleDistance, true);
    }

    Vector3 AngleToFixDirection(float angle)
    {
        // Shifting by 45 degrees and wrapping values below -π lets the angle fall into sectors
        // bounded by odd multiples of π/8, each mapped to a fixed offset. For example,
        // _targetDirecton (0,0,1) gives 0, shifted to about -0.785, which lies between -3π/8 and
        // -π/8 and returns (-0.5, 0, 0.2).
        angle = angle - Mathf.PI / 4;
        if (angle < -Mathf.PI)
            angle = angle + (2 * Mathf.PI);

        if (angle >= 0)
        {
            if (angle < Mathf.PI / 8)
                return new Vector3(0.2f, 0f, 0.35f);
            else if (angle < Mathf.PI * 3 / 8)
                return new Vector3(0.2f, 0f, -0.55f);
            else if (angle < Mathf.PI * 5 / 8)
                return new Vector3(0.0f, 0f, -0.95f);
            else if(angle < Mathf.PI * 7 / 8)
                return new Vector3(-0.45f, 0f, -1.2f);
            else
                return new Vector3(-1.2f, 0f, -1.05f);
        }
        else
        {
            if (angle > -Mathf.PI / 8)
                return new Vector3(0.2f, 0f, 0.35f);
            else if (angle > -Mathf.PI * 3 / 8)
                return new Vector3(-0.5f, 0f, 0.2f);
            else if (angle > -Mathf.PI * 5 / 8)
                return new Vector3(-0.85f, 0f, -0.05f);
            else if (angle > -Mathf.PI * 7 / 8)
                return new Vector3(-1.1f, 0f, -0.45f);
            else
                return new Vector3(-1.2f, 0f, -1.05f);
        }

    }

    /// <summary>
    /// On death the muzzle sprite is released and both gun loops are stopped.
    /// </summary>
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
}
