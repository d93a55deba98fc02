/*
 * Models a travelling area projectile. Each UpdateInternal call moves the shot and its sprite,
 * shrinks the sprite during the final DisparitionDuration seconds, and tests the units of the
 * squads returned by SoldiersManager.Instance.GetSquads(0) against a squared XZ radius around the
 * shot's current position. The first unit found inside that radius goes through DoDamage. DoDamage
 * captures leaders, skips dead or invincible targets, then runs ApplyDamage on the target and
 * ApplyDamageArea on its squad mates, and each of these installs a PushUnit knock-back.
 * CheckPathLifeTime may be called after construction to cut the remaining lifetime so the shot
 * ends before an obstacle. A false return from UpdateInternal tells the caller to drop the shot.
 */
using UnityEngine;

class ShootExplosive
{
    /// <summary>
    /// Launch point. The current position is always m_startPosition + m_deplacement, and the hit
    /// test uses that value rather than the sprite position.
    /// </summary>
    Vector3 m_startPosition;
    Vector3 m_deplacement = Vector3.zero;
    /// <summary>
    /// The radius is stored squared so the hit test can compare it with a squared XZ distance
    /// without a square root; a radius of 3 is stored as 9.
    /// </summary>
    float m_damageRadiusSqr;

    public int Damage = 1;
    public Vector3 Velocity;
    public Vector3 Destination;
    public float Distance;
    /// <summary>
    /// CheckPathLifeTime reads Speed to turn a distance into seconds of flight.
    /// </summary>
    public float Speed;
    public Sprite Sprite;
    /// <summary>
    /// LifeTime keeps the full starting duration while m_lifeTime counts down, and
    /// CheckPathLifeTime works from the difference between the two.
    /// </summary>
    public float LifeTime;
    /// <summary>
    /// A value of -1 means no item emitted the shot; any other value turns on the item loss
    /// bookkeeping in DoDamage and the Apply methods.
    /// </summary>
    public int EmitterItemIndex = -1;
    public bool Disappear = true;
    public float DisparitionDuration = 0.25f;

    public int AreaDamage;
    float m_lifeTime;

    public ShootExplosive(Vector3 position, float damageRadius, float lifeTime)
    {
        m_startPosition = position;
        m_damageRadiusSqr = damageRadius * damageRadius;
        LifeTime = lifeTime;
        m_lifeTime = lifeTime;
    }

    // fonction a appeller a chaque update
    public bool UpdateInternal()
    {
        // Advances the logical displacement by this frame's movement, and the next line moves the
        // sprite by the same amount so the two stay in step.
        m_deplacement += Velocity * Time.deltaTime;

        Sprite.SetPosition(Velocity * Time.deltaTime + Sprite.offset);

        m_lifeTime -= Time.deltaTime;

        // During the last DisparitionDuration seconds the sprite scales linearly down to zero:
        // with the default 0.25, a remaining 0.1 s gives a scale of 0.4.
        if (m_lifeTime < DisparitionDuration && Disappear)
            Sprite.SetSizeXY(m_lifeTime / DisparitionDuration, m_lifeTime / DisparitionDuration);

        // This check comes after the shrink, so the last shrunken frame is drawn before the shot
        // is removed.
        if (m_lifeTime < 0.0f)
            return false;

        // Hits are tested only while more than half of the fade window remains. With the default
        // 0.25 s, the shot stops hurting once 0.125 s or less is left.
        if (m_lifeTime > DisparitionDuration / 2.0f)
        {
            foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
                foreach (Unit unit in squad.Units)
                {
                    // The distance ignores height, so a unit at any y is hit when its XZ position
                    // lies inside the radius.
                    if (GenericTool.GetDistanceWithoutYSq(unit.Position, m_startPosition + m_deplacement) < m_damageRadiusSqr)
                    {
                        // le projectile prend t'il en compte le hurt box des ennemies / joueurs qui n'ont pas forcement le meme hitbox que leur sprite ???
                        // NON, on prend l'hitbox (gameplay)
                        DoDamage(unit);
                        // Only the first unit found is damaged directly. Units near it are reached
                        // only through ApplyDamageArea inside DoDamage.
                        return false; // si touché detruire ce tire
                    }
                }
        }

        return true;
    }

    public void CheckPathLifeTime(Vector3 origin)
    {
        // The ray heading runs from the launch point to the destination, but the ray starts at the
        // origin the caller passes.
        Vector3 directionTotal = Destination - m_startPosition;
        Ray ray = new Ray(origin, directionTotal);
        Debug.DrawRay(ray.origin, directionTotal, Color.green, 3.0f);
        RaycastHit hitInfo;
        // Only colliders on the layer named "Not Walkable" block the path, and the cast reaches no
        // further than the full travel length.
        if (Physics.Raycast(ray, out hitInfo, directionTotal.magnitude, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            var distanceToImpact = (hitInfo.point - m_startPosition).magnitude;
            // Converts the distance to the impact point, less one unit, into seconds of flight: an
            // impact 11 units away at speed 5 gives 2 s.
            var withouthAirDistance = (distanceToImpact - 1) / Speed;

            // Removes the flight time past the obstacle from the remaining lifetime: with LifeTime
            // 3 and 2 s to impact, 1 s is subtracted. A second call subtracts again.
            m_lifeTime -= LifeTime - withouthAirDistance;
            Debug.DrawRay(hitInfo.point, Vector3.up, Color.red, 3.0f);
        }
    }

    public void DoDamage(Unit target)
    {
        if (target == null)
        {
            return;
        }

        // Leader capture runs before the death check, so a dead leader still gets its prisoner
        // timer set.
        if (target.IsLeader)
            CaptureLeader(target);

        if (target.IsDead)
        {
            return;
        }

        // A team 0 unit whose squad has consumed a power-up, while the current power-up is
        // Invincibility, takes neither damage nor push.
        if (target.Squad.PowerUpConsumed && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility && target.Team == 0)
        {
            return;
        }

        // The velocity is normalized once, so the direct push and the area push share one heading.
        // A zero velocity gives a zero vector and therefore no push.
        Vector3 directionProjectile = Velocity.normalized;

        // For item-emitted shots, DisableLoseSoldier is raised here and lowered only after both
        // damage passes, so it spans every Hit call made below.
        if (EmitterItemIndex != -1)
            GameHistoriesManager.Instance.DisableLoseSoldier = true;

        ApplyDamage(target, directionProjectile);
        ApplyDamageArea(target, directionProjectile);

        if (EmitterItemIndex != -1)
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
    }

    private void ApplyDamage(Unit target, Vector3 directionProjectile)
    {
        // Life is sampled before Hit, so a loss is recorded only when this hit takes a team 0 unit
        // from positive life down to zero or below.
        bool hadLife = target.Life > 0;
        target.Hit(Damage);

        if (hadLife && EmitterItemIndex != -1 && target.Team == 0 && target.Life <= 0)
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);

        // If the unit is already being pushed, the start position of that push is kept, so stacked
        // pushes share one reference point.
        Vector3 initialPosition = target.Position;
        if (target.PushForce != null)
        {
            initialPosition = target.PushForce.InitialPosition;
        }

        target.PushForce = new PushUnit();
        float pushCoeff = target.TeamInformation.PushBaseForce;

        // Leaders receive one tenth of the knock-back: a base force of 10 becomes 1.
        if (target.IsLeader)
            pushCoeff /= 10.0f;

        target.PushForce.InitialPosition = initialPosition;
        target.PushForce.Direction = directionProjectile * pushCoeff;
        target.PushForce.Timer = target.TeamInformation.PushDuration;
        target.PushForce.SuperiorHit = true;
    }

    private void ApplyDamageArea(Unit target, Vector3 directionProjectile)
    {
        // Area damage reaches only units in the target's own squad; a target without a squad
        // causes no splash.
        Squad squad = target.Squad;
        if (squad == null)
            return;

        foreach (Unit autour in squad.Units)
        {
            if (autour == target)
                continue;

            Vector3 directionAutour = autour.Position - target.Position;
            directionAutour.y = 0.0f;
            // The splash radius and push strength come from the hit unit's team information, not
            // from this shot.
            float distance = target.TeamInformation.PushAroundDistance;
            // This is a squared XZ comparison: with PushAroundDistance 4, a mate 3 units away (9 <
            // 16) is hit and a mate 5 units away (25) is not.
            if (directionAutour.sqrMagnitude < distance * distance)
            {
                directionAutour.Normalize();
                bool hadLife = autour.Life > 0;
                // Every mate in range takes AreaDamage, whether or not it is pushed below.
                autour.Hit(AreaDamage);

                if (hadLife && EmitterItemIndex != -1 && autour.Team == 0 && autour.Life <= 0)
                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);

                // Only mates within 60 degrees of the projectile heading (cosine above 0.5), that
                // is, mates beyond the target along the shot, are pushed.
                if (Vector3.Dot(directionAutour, directionProjectile) > 0.5f)
                {
                    Vector3 initialPosition = autour.Position;
                    if (autour.PushForce != null)
                    {
                        initialPosition = autour.PushForce.InitialPosition;
                    }

                    // directionAutour was normalized above, so the Lerp ratio is 1 / distance: a
                    // base force of 10 with distance 4 gives 10 − 2.5 = 7.5.
                    float pushCoeff = Mathf.Lerp(0.0f, target.TeamInformation.PushBaseForce, directionAutour.magnitude / distance);
                    pushCoeff = target.TeamInformation.PushBaseForce - pushCoeff;

                    if (autour.IsLeader)
                        pushCoeff /= 10.0f;

                    directionAutour.y = 0.0f;
                    directionAutour.Normalize();
                    // Unlike the direct hit, this push leaves SuperiorHit unset.
                    autour.PushForce = new PushUnit
                    {
                        Direction = directionAutour * pushCoeff,
                        Timer = target.TeamInformation.PushDuration,
                        InitialPosition = initialPosition
                    };
                }
            }
        }
    }

    private void CaptureLeader(Unit target)
    {
        // A hit on a leader sets its prisoner timer to one second and, when a prisoner object is
        // attached, resets that object's PrisonnerSoldier timer.
        target.PrisonnerTimer = 1.0f;
        if (target.Prisonner != null)
        {
            target.Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }
}
