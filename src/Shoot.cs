/*
 * Applies one projectile hit to a Unit. DoDamage first gives a leader target the capture timer,
 * then skips dead targets and team-0 targets protected by a consumed Invincibility power-up. It
 * works out the flat direction from m_startPosition to Sprite.offset, damages and pushes the
 * target, then damages and pushes squadmates near it. When EmitterItemIndex is set, each kill is
 * credited to that item while generic loss counting is turned off.
 */
using UnityEngine;

class Shoot
{
    public int Damage = 1;
    public Vector3 Velocity;
    public Sprite Sprite;
    public float LifeTime;
    public int AreaDamage;
    public int EmitterItemIndex = -1;

    public Unit Target;

    protected Vector3 m_startPosition;

    public Shoot(Vector3 position)
    {
        m_startPosition = position;
        // Sets Damage and AreaDamage in the constructor, replacing the field initializers; callers
        // can set them again afterwards.
        Damage = 100000;
        AreaDamage = 10000;
    }

    public void DoDamage()
    {
        if (Target == null)
        {
            return;
        }

        if (Target.IsLeader)
        {
            // Runs before the dead check, so a leader target gets the capture timer even if
            // already dead.
            CaptureLeader();
        }

        if (Target.IsDead)
        {
            return;
        }

        if (Target.Squad.PowerUpConsumed && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility && Target.Team == 0)
        {
            return;
        }

        // The push direction is flattened to the ground plane and made unit length, so push
        // strength comes only from the team values.
        Vector3 directionProjectile = this.Sprite.offset - m_startPosition;
        directionProjectile.y = 0f;
        directionProjectile.Normalize();

        if (EmitterItemIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
        }

        ApplyDamage(directionProjectile);
        ApplyDamageArea(directionProjectile);

        if (EmitterItemIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }
    }

    private void ApplyDamage(Vector3 directionProjectile)
    {
        // Only a unit that goes from alive to dead on this hit is credited as one loss.
        bool wasAlive = Target.Life > 0;
        Target.Hit(Damage);

        if (wasAlive && EmitterItemIndex != -1 && Target.Team == 0 && Target.Life <= 0)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);
        }

        Vector3 pos = Target.Position;
        // If the unit is already being pushed, its original start position is kept so stacked
        // pushes are measured from where the first push began.
        if (Target.PushForce != null)
        {
            pos = Target.PushForce.InitialPosition;
        }

        Target.PushForce = new PushUnit();

        float force = Target.TeamInformation.PushBaseForce;
        if (Target.IsLeader)
        {
            // Leaders are pushed with a tenth of the force.
            force /= 10f;
        }

        Target.PushForce.InitialPosition = pos;
        Target.PushForce.Direction = directionProjectile * force;
        Target.PushForce.Timer = Target.TeamInformation.PushDuration;
        Target.PushForce.SuperiorHit = true;
    }

    private void ApplyDamageArea(Vector3 directionProjectile)
    {
        Squad squad = Target.Squad;

        if (squad == null)
        {
            return;
        }

        foreach (Unit unit in squad.Units)
        {
            if (unit == Target)
            {
                continue;
            }

            Vector3 directionJumper = (unit.Position - Target.Position);
            directionJumper.y = 0;
            // The same squared-distance test as elsewhere, using the target team's
            // PushAroundDistance.
            float dist = Target.TeamInformation.PushAroundDistance;
            if (directionJumper.sqrMagnitude < dist * dist)
            {
                directionJumper.Normalize();

                bool wasAlive = unit.Life > 0;
                unit.Hit(AreaDamage);

                if (wasAlive && EmitterItemIndex != -1 && unit.Team == 0 && unit.Life <= 0)
                {
                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);
                }

                // Both vectors are unit length, so a dot product above 0.5 means the neighbour
                // lies within 60° of the shot direction; only those neighbours are pushed, though
                // every neighbour in range takes AreaDamage.
                if (Vector3.Dot(directionJumper, directionProjectile) > 0.5f)
                {
                    Vector3 pos = unit.Position;
                    if (unit.PushForce != null)
                    {
                        pos = unit.PushForce.InitialPosition;
                    }

                    // directionJumper is already unit length here, so the Lerp factor is 1 / dist.
                    // For example, dist 2 gives val = PushBaseForce / 2.
                    float val = Mathf.Lerp(0f, Target.TeamInformation.PushBaseForce, directionJumper.magnitude / dist);
                    val = Target.TeamInformation.PushBaseForce - val;
                    if (unit.IsLeader)
                    {
                        val /= 10f;
                    }

                    directionJumper.y = 0f;
                    directionJumper.Normalize();

                    unit.PushForce = new PushUnit()
                    {
                        Direction = directionJumper * val,
                        Timer = Target.TeamInformation.PushDuration,
                        InitialPosition = pos
                    };
                }
            }
        }
    }

    private void CaptureLeader()
    {
        // Sets the capture timer to 1 and restarts an existing prisoner's timer.
        Target.PrisonnerTimer = 1f;

        if (Target.Prisonner != null)
        {
            Target.Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }
}
