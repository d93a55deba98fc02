/*
 * Extends Shoot with a spinning sprite and two ways of dealing damage. When its lifetime ends it
 * calls the inherited parameterless DoDamage, and while KillUnits is set it also hurts every unit
 * inside a squared XZ radius on each frame it is alive. UpdateInternal returns false when the shot
 * is finished so that ShootManager removes it. A Static shot only counts down its lifetime and is
 * never moved, drawn or used for damage here. The DoDamage(Unit) overload follows the same
 * sequence as in ShootExplosive: leader capture, then the dead and invincibility checks, then
 * direct damage with a push, then splash and pushes on squad mates.
 */
using UnityEngine;

class ShootSpecial : Shoot
{
    public float RotationSpeed;
    public float Rotation;
    /// <summary>
    /// When true, UpdateInternal only decrements LifeTime and skips movement, rotation and all
    /// damage.
    /// </summary>
    public bool Static;
    /// <summary>
    /// Turns on per-frame contact damage during flight, on top of the damage dealt at expiry.
    /// </summary>
    public bool KillUnits;

    /// <summary>
    /// Displacement since launch; it is added to the inherited m_startPosition to give the point
    /// used by the contact test.
    /// </summary>
    Vector3 m_deplacement = Vector3.zero;
    float m_damageRadiusSqr;

    public ShootSpecial(Vector3 position, float damageRadius) : base(position)
    {
        // The radius is stored squared to match the squared XZ distance used in the contact test;
        // a radius of 2 is stored as 4.
        m_damageRadiusSqr = damageRadius * damageRadius;
    }

    // fonction a appeller a chaque update
    public bool UpdateInternal()
    {
        LifeTime -= Time.deltaTime;

        // A static shot also ends at exactly zero, whereas the moving branch below ends only once
        // LifeTime is below zero.
        if (Static)
            return LifeTime > 0.0f;

        m_deplacement += Velocity * Time.deltaTime;

        Vector3 position = Sprite.offset + Velocity * Time.deltaTime;
        Sprite.SetPosition(position);
        Sprite.SetDrawLayer(-(int)(((position.x + position.z) * 1000.0f) + position.x - position.z) + (int)(position.y * 0));

        Rotation += RotationSpeed * Time.deltaTime;
        Sprite.SetRotation(Rotation);
        Sprite.SetColor(Color.black);

        // fin du projectile, faire les dégats si besoin
        if (LifeTime < 0.0f)
        {
            // Damage at expiry goes through the inherited parameterless DoDamage, not through the
            // per-unit overload below.
            DoDamage();
            return false;
        }
        else if (KillUnits)
        {
            // The loop does not stop at a hit, so every unit inside the radius is damaged, and it
            // is damaged again on every frame it stays there.
            foreach (Squad squad in SoldiersManager.Instance.GetSquads(0))
                foreach (Unit unit in squad.Units)
                {
                    // Each unit's position is shifted by 0.67 on every axis before the XZ distance
                    // is measured; the shift's y part has no effect on the result.
                    if (GenericTool.GetDistanceWithoutYSq(unit.Position + Vector3.one * 0.67f, m_startPosition + m_deplacement) < m_damageRadiusSqr)
                    {
                        // le projectile prend t'il en compte le hurt box des ennemies / joueurs qui n'ont pas forcement le meme hitbox que leur sprite ???
                        // NON, on prend l'hitbox (gameplay)
                        DoDamage(unit);
                    }
                }

        }

        return true;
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

        // A team 0 unit in a squad that consumed a power-up, while Invincibility is the current
        // power-up, is skipped entirely.
        if (target.Squad.PowerUpConsumed && PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility && target.Team == 0)
        {
            return;
        }

        Vector3 directionProjectile = Velocity.normalized;

        // For item-emitted shots, DisableLoseSoldier is raised here and lowered only after both
        // damage passes.
        if (EmitterItemIndex != -1)
            GameHistoriesManager.Instance.DisableLoseSoldier = true;

        ApplyDamage(target, directionProjectile);
        ApplyDamageArea(target, directionProjectile);

        if (EmitterItemIndex != -1)
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
    }

    private void ApplyDamage(Unit target, Vector3 directionProjectile)
    {
        // Life is sampled before Hit, so only a hit that takes a team 0 unit from positive life to
        // zero or below records an item loss.
        bool hadLife = target.Life > 0;
        target.Hit(Damage);

        if (hadLife && EmitterItemIndex != -1 && target.Team == 0 && target.Life <= 0)
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);


        // A push already in progress keeps its original start position when it is replaced.
        Vector3 initialPosition = target.Position;
        if (target.PushForce != null)
        {
            initialPosition = target.PushForce.InitialPosition;
        }

        target.PushForce = new PushUnit();
        float pushCoeff = target.TeamInformation.PushBaseForce;

        // Leaders receive one tenth of the base knock-back.
        if (target.IsLeader)
            pushCoeff /= 10.0f;

        target.PushForce.InitialPosition = initialPosition;
        target.PushForce.Direction = directionProjectile * pushCoeff;
        target.PushForce.Timer = target.TeamInformation.PushDuration;
        target.PushForce.SuperiorHit = true;
    }

    private void ApplyDamageArea(Unit target, Vector3 directionProjectile)
    {
        // application des dégâts de zone
        Squad squad = target.Squad;
        if (squad == null)
            return;

        foreach (Unit autour in squad.Units)
        {
            if (autour == target)
                continue;

            Vector3 directionAutour = autour.Position - target.Position;
            directionAutour.y = 0.0f;
            // The splash radius and push strength come from the hit unit's team information.
            float distance = target.TeamInformation.PushAroundDistance;
            if (directionAutour.sqrMagnitude < distance * distance)
            {
                directionAutour.Normalize();
                bool hadLife = autour.Life > 0;
                autour.Hit(AreaDamage);

                if (hadLife && EmitterItemIndex != -1 && autour.Team == 0 && autour.Life <= 0)
                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(1, EmitterItemIndex);

                // Only mates within 60 degrees of the shot's heading are pushed; all mates in
                // range still take AreaDamage.
                if (Vector3.Dot(directionAutour, directionProjectile) > 0.5f)
                {
                    Vector3 initialPosition = autour.Position;
                    if (autour.PushForce != null)
                    {
                        initialPosition = autour.PushForce.InitialPosition;
                    }

                    // directionAutour is already unit length, so the Lerp ratio is 1 / distance: a
                    // base of 8 with distance 2 gives 8 − 4 = 4.
                    float pushCoeff = Mathf.Lerp(0.0f, target.TeamInformation.PushBaseForce, directionAutour.magnitude / distance);
                    pushCoeff = target.TeamInformation.PushBaseForce - pushCoeff;

                    if (autour.IsLeader)
                        pushCoeff /= 10.0f;

                    directionAutour.y = 0.0f;
                    directionAutour.Normalize();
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
        // A hit on a leader sets a one-second prisoner timer and resets the timer of any attached
        // PrisonnerSoldier.
        target.PrisonnerTimer = 1.0f;
        if (target.Prisonner != null)
        {
            target.Prisonner.GetComponent<PrisonnerSoldier>().ResetTimer();
        }
    }
}
