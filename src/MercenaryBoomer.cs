/*
 * Drives a mercenary that fires ordinary shots through the base class but lobs a delayed bomb at
 * units of type Turtle. FindTarget picks a target on each check, gives any Turtle inside a widened
 * range priority, and drops the target if a wall blocks the line of sight. Shoot then either
 * shoots normally or, once its own bomb cooldown has run out, starts a coroutine that spawns a
 * bomb, waits Infos.LoadingBombTimer and throws it. m_bomb holds the bomb between SpawnBomb and
 * ThrowBomb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MercenaryBoomer : Mercenary
{
    public MercenaryBoomerInfos Infos;

    float m_lastBomb;
    /// <summary>
    /// Bomb cooldown in seconds. It counts down only on Shoot calls that get past the null and dead
    /// check, not on every frame.
    /// </summary>
    private float _boomerShootTimer = 0f;
    /// <summary>
    /// Bomb that has been spawned but not yet thrown; ThrowBomb clears it.
    /// </summary>
    BoomerBomb m_bomb;

    public override void Initialize()
    {
        base.Initialize();
    }

	public override int GetInitialLife()
	{
		return Infos.Life;
	}

    public override void FindTarget(List<Squad> squadsInRange)
    {
        // Searches every unit of every enemy squad, not only squadsInRange, and reuses the shared
        // static list Soldier.s_unitsToShoot.
        Soldier.s_unitsToShoot.Clear();
        
        foreach (Squad containingSquad in SoldiersManager.Instance.GetSquadEnemies())
        {
            Soldier.s_unitsToShoot.AddRange(containingSquad.Units.ToArray());
        }
        
        Target = null;

        Vector3 distance = Vector3.zero;
        float distanceMinSqr = float.MaxValue;

        for(int i = 0; i < Soldier.s_unitsToShoot.Count; i++)
        {
            Unit currentUnit = Soldier.s_unitsToShoot[i];
            // Leaders are kept even at zero life; only non-leaders with no life left are skipped.
            if(currentUnit == null || currentUnit.IsLeader == false && currentUnit.Life <= 0 || currentUnit is HeliPigment)
                continue;
            Vector3 currentDistance = currentUnit.Position - this.Position;
            currentDistance.y = 0f;
            float distanceSqr = currentDistance.sqrMagnitude;
            float shootRange = this.TeamInformation.ShootRange;
            bool isTurtle = IsTurtle(currentUnit);
            // A Turtle inside the widened range wins at once and ends the scan, so the first such
            // Turtle in list order is taken, not the nearest. For example, range 10 with modifier
            // 1.5 accepts it within 15 units.
            if (isTurtle && distanceSqr < shootRange * Infos.RangeModifierSpecialWeapon * (shootRange * Infos.RangeModifierSpecialWeapon))
            {
                Target = currentUnit;
                distance = currentDistance;
                distanceMinSqr = distanceSqr;
                break;
            }
            // Other units must be within the plain ShootRange, and the nearest of them is kept.
            if (distanceSqr < shootRange * shootRange)
            {
                if (distanceSqr < distanceMinSqr)
                {
                    distanceMinSqr = distanceSqr;
                    distance = currentDistance;
                    Target = currentUnit;
                }
            }
        }
        this.TimeNextTargetCheck = Time.time + 0.1F;

        if(Target != null)
        {
            // When a turtle breaks the loop, distance and distanceMinSqr hold the turtle's values,
            // so this wall check is aimed at the chosen target.
            Ray sight = new Ray(Position, distance);
            // A hit on the Not Walkable layer cancels the target and delays the next search by 0.3
            // s instead of 0.1 s.
            bool hasHitWall = Physics.Raycast(sight, Mathf.Sqrt(distanceMinSqr), 1 << LayerMask.NameToLayer("Not Walkable"));
            if (hasHitWall == true)
            {
                Target = null;
                this.TimeNextTargetCheck = Time.time + 0.3F;
            }
        }
    }

	public override void Shoot()
	{
		if (Target == null || IsDead == true)
			return;
		Turtle t = Target as Turtle;
        _boomerShootTimer -= Time.deltaTime;
        if (t == null)
        {
			base.Shoot();
			ShootTimer = TeamInformation.ShootRate;
        }
        else
        {
            // The bomb goes to the squad's first opened line, not to the Turtle picked as Target.
            // If no line is open or the cooldown is still running, the method returns early and
            // Target is kept.
            Turtle weakTarget = t.TurtleSquad.GetFirstLineOpened();
            if (_boomerShootTimer > 0f || weakTarget == null)
            {
                return;
            }
            _boomerShootTimer = Infos.BombCoolDown;
            AudioController.Play("Fight_Merc_AntiTurtle_Load");
            PlayShootAnimation();
            Vector3 direction = Target.Position - Position;
            direction.Normalize();
            if(m_waypoints == null)
                LookAt(direction, false);
            LookDirection.Normalize();
            
            // The coroutine runs on CommonLoader's instance and throws at the weakTarget captured
            // here.
            CommonLoader.Instance.StartCoroutine(SpwanAndThrowBomb(weakTarget));
        }

        // Clearing Target and zeroing the check time lets the next check search again without the
        // delay that FindTarget sets.
        Target = null;
        TimeNextTargetCheck = 0f;
	}

    public override bool UpdateInternal(bool stopMove)
    {

        return base.UpdateInternal(stopMove);
    }

    private void ThrowBomb(Turtle weakTarget)
    {
        if(m_bomb == null)
        {
            SpawnBomb();
        }

        // m_bomb is cleared after the throw, so the next SpawnBomb creates a fresh bomb.
        m_bomb.Throw(weakTarget);
        m_bomb = null;

        ShootTimer = TeamInformation.ShootRate;
        AudioController.Play("Fight_Merc_AntiTurtle_Shoot");
    }

    private void SpawnBomb()
    {
        AudioController.Play("Fight_Merc_AntiTurtle_Load");
        GameObject bombObj = GameObjectExtension.Instantiate("Soldiers/BoomerBomb", Position, Quaternion.identity);
        BoomerBomb bomb = bombObj.GetComponent<BoomerBomb>();
        bomb.transform.position = Position;
        bomb.DamageStrenght = Infos.BombDamage;
        bomb.Owner = this;
        m_bomb = bomb;

    }

    private IEnumerator SpwanAndThrowBomb(Turtle weakTarget)
    {
 		SpawnBomb();
		yield return new WaitForSeconds(Infos.LoadingBombTimer);
		ThrowBomb(weakTarget);
	}

    private bool IsTurtle(Unit enemy)
    {
        if(enemy is Turtle)
        {
            return true;
        }
        return false;
    }

    void PlayShootAnimation()
    {
        UnitBumpXAnimation bump = new UnitBumpXAnimation("BumpShoot", 0.2f);
        bump.Initialise(this);
        Animations.Add(bump);
    }
}
