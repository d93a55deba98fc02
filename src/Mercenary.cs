/*
 * Base unit for a mercenary: a special soldier whose stats come from the MercenaryInfos on its
 * MercenaryMonoBehavior. Initialize reads texture and sorting, scales life by difficulty and
 * bonus, and stores the revive count. Each frame UpdateInternal pulses the sprite as life drops
 * and plays out death or explosion before destroying the unit; otherwise it defers to Soldier.
 * InternalKill either spends a revive, with a short invincibility, or records the loss and starts
 * a plain death or a blast that fades and kills enemies on screen through coroutines on
 * CommonLoader.
 */
using UnityEngine;

public abstract class Mercenary : Soldier
{
    public bool MercenaryEjection;
    private float m_animationTimer;
    private bool m_hasDestination;
    protected MercenaryMonoBehavior m_mercenaryMonoBehavior;
    /// <summary>
    /// Remaining revives, taken from GlobalsVariables.MercsReviveCount; a kill with one left spends
    /// it instead of dying.
    /// </summary>
    private int m_reviveCount;

    public abstract int GetInitialLife();

    public override float Spacing
    {
        get
        {
            return 1f;
        }
    }

    public override float Radius
    {
        get
        {
            return 1f;
        }
    }

    public override bool IsSpecialUnit
    {
        get
        {
            return true;
        }
    }

    protected string DeathSound
    {
        get
        {
            return "Fol_Merc_Death_Gen";
        }
    }

    public bool HasReviveCount
    {
        get
        {
            return m_reviveCount > 0;
        }
    }

    public override void Initialize()
    {
        // SetTeamInformation reads Infos through this field, so it must be set first.
        m_mercenaryMonoBehavior = GameObject.GetComponent<MercenaryMonoBehavior>();
        TextureOverride = m_mercenaryMonoBehavior.Infos.TextureName;
        m_sortingOffset = m_mercenaryMonoBehavior.Infos.SortingOffset;

        float difficultyBonus = GlobalsVariables.MercsHPBoost;
        if (ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.MercLifeDoubled))
        {
            difficultyBonus += 1f;
        }

        // Life is base × (bonus + 1): a base of 100 with MercsHPBoost 0.5 plus the doubled-life
        // bonus gives 100 × 2.5 = 250, truncated to int.
        Life = (int)(GetInitialLife() * (difficultyBonus + 1f));
        Debug.Log("Mercs life:" + GetInitialLife() + " : " + difficultyBonus + " : " + Life);
        // Kept as the full-life reference for the pulse ratio and for resets on revive.
        m_initialLife = Life;
        m_reviveCount = GlobalsVariables.MercsReviveCount;
        base.Initialize();
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;

        // Fetched again here so placement works whether or not Initialize has run.
        m_mercenaryMonoBehavior = GameObject.GetComponent<MercenaryMonoBehavior>();
        UnitSizeX = m_mercenaryMonoBehavior.Infos.UnitSizeX;
        UnitSizeY = m_mercenaryMonoBehavior.Infos.UnitSizeY;
        DrawingOffset = m_mercenaryMonoBehavior.Infos.DrawingOffset;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        m_teamInformation = new TeamInformation(teamInfos);
        // Range is scaled, rate replaced and speed added: a range of 10 with
        // ShootRangePercentToAdd 1.2 becomes 12.
        m_teamInformation.ShootRange = teamInfos.ShootRange*m_mercenaryMonoBehavior.Infos.ShootRangePercentToAdd;
        m_teamInformation.ShootRate = m_mercenaryMonoBehavior.Infos.ShootRate;
        m_teamInformation.SoldierSpeed += m_mercenaryMonoBehavior.Infos.SoldierSpeedToAdd;
        base.SetTeamInformation(m_teamInformation);
    }

    public override bool SetDestination(ref Vector3 destination)
    {
        // Other squads' units are pushed aside only when the base accepted the destination.
        bool res = base.SetDestination(ref destination);

        // move units of other squads that stand on the new destination.
        // This won't be that precise, but it is easy to do.
        if (res)
        {
            // get each squad
            foreach(Squad s in SoldiersManager.Instance.GetSquads(0))
            {
                // don't get mercenaries squad
                if (s == Squad)
                {
                    continue;
                }

                // get soldiers out of their path
                System.Collections.Generic.List<Unit> unitsOutOfSquad = new System.Collections.Generic.List<Unit>();
                foreach(Unit u in s.Units)
                {
                    float distance = Vector3.Distance(u.Destination, Destination);
                    // Units whose destination lies within 1.5 of the new destination are collected
                    // first and moved in a second pass.
                    if (distance < 1.5f)
                    {
                        unitsOutOfSquad.Add(u);
                    }
                }

                // move outly soldiers
                foreach(Unit u in unitsOutOfSquad)
                {
                    Vector3 bestPosition = u.Destination;
                    // With a single unit the loop does not run and the unit keeps its
                    // destination.
                    float bestDistance = float.MinValue;

                    // get the position furdest away in the squad.
                    for (int i = 0; i < s.Units.Count - 1; i++)
                    {
                        Vector3 dir = s.Units[i].Destination - s.Units[i + 1].Destination;
                        // If the two destinations coincide, Normalize leaves a zero vector, and
                        // the candidate is unit i's own destination.
                        dir.Normalize();
                        Vector3 pos = s.Units[i].Destination + dir * 2f; // using doubled spacing
                        Debug.DrawRay(pos, Vector3.up, Color.black, 3f);
                        float distance = Vector3.Distance(pos, Destination);
                        if (distance > bestDistance)
                        {
                            bestDistance = distance;
                            bestPosition = pos;
                        }
                    }
                    u.SetDestination(ref bestPosition);
                }
            }
        }

        return res;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        // InternalKill resets this timer, so the 0.6 s and 2 s thresholds below count from death.
        m_animationTimer += Time.deltaTime;

        UpdateLifeColor();

        // Reviving keeps animating but still falls through to the Soldier update below.
        if (m_animationState == AnimationState.Reviving)
        {
            UpdateAnimations();
        }

        if (m_animationState == AnimationState.Death)
        {
            UpdateAnimations();
            if (m_animationTimer > 0.6f)
            {
                DisappearAndDestroy();
            }
            // Dead units skip the Soldier update, and once 0.6 s have passed the sprite is removed
            // and the unit destroyed.
            return false;
        }

        if (m_animationState == AnimationState.Explosion)
        {
            UpdateAnimations();
            if (m_animationTimer > 2f)
            {
                DisappearAndDestroy();
            }
            return false;
        }

        bool isFinished = base.UpdateInternal(stopMove);
        return isFinished;
    }

    public void DisappearAndDestroy()
    {
        SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(Sprite);
        Destroy();
    }

    private Color m_lifeColor;
    private float m_lifeColorTimer;
    private float m_timeBetweenLifeColor;
    private int m_initialLife;

    void UpdateLifeColor()
    {
        if (IsDead)
        {
            return;
        }

        // Ratio example: 30 of 100 gives 0.3. Above 0.75 there is no pulse; above 0.4 a 0.25 s
        // pulse every 1 s; above 0.1 a 0.15 s pulse every 0.25 s; at 0.1 or below the defaults
        // give a 0.15 s pulse with no wait.
        float relativeLife = (float) Life/(float) m_initialLife;
        float normalFrequency = 0.15f;
        float timeBetweenPulse = 0f;
        if (relativeLife > 0.75f)
        {
            return;
        }
        else if (relativeLife > 0.4f)
        {
            normalFrequency = 0.25f;
            timeBetweenPulse = 1f;
        }
        else if (relativeLife > 0.4f)
        {
            normalFrequency = 0.25f;
            timeBetweenPulse = 0.5f;
        }
        else if (relativeLife > 0.1f)
        {
            normalFrequency = 0.15f;
            timeBetweenPulse = 0.25f;
        }

        // Time accumulates until timeBetweenPulse has passed, and only then does the pulse run.
        m_timeBetweenLifeColor += Time.deltaTime;
        if (m_timeBetweenLifeColor < timeBetweenPulse)
        {
            return;
        }

        m_lifeColorTimer += Time.deltaTime;
        // Brightness is (sin(t·π/f)·2 − 1)·0.5: −0.5 at t = 0, rising to 0.5 at t = f/2 and
        // falling back, while the sprite's alpha is kept.
        float colorValue = (Mathf.Sin(m_lifeColorTimer * Mathf.PI / normalFrequency) * 2 - 1)*0.5f;
        m_lifeColor = new Color(colorValue, colorValue, colorValue, Sprite.color.a);
        Sprite.SetColor(m_lifeColor);
        // After one period both timers reset and the sprite returns to black, which starts the
        // next wait.
        if (m_lifeColorTimer > normalFrequency)
        {
            m_lifeColorTimer = 0;
            m_timeBetweenLifeColor = 0f;
            Sprite.SetColor(Color.black);
        }
    }


    public override void Shoot()
    {
        if (IsDead)
        {
            return;
        }

        if (Target != null && Target.Focusable)
        {
            // The direction is flattened to the ground plane; the flat distance and direction go
            // to ShootManager with a random 40–80 angle from height 1.5.
            Vector3 directionNormalized = Target.GetHitPosition() - Position;
            directionNormalized.y = 0;
            float distance = directionNormalized.magnitude;
            directionNormalized.Normalize();
            LookAt(directionNormalized, false);
            Vector3 newPosition = Position;
            newPosition.y = 1.5f;
            float projectileAngle = Random.Range(40f, 80f);
            // Stays -1 when the squad has no macro item information.
            int mapToShoot = -1;
            if (Squad.MacroItemInformations != null)
            {
                mapToShoot = Squad.MacroItemInformations.MacroTileIndex;
            }

            ShootManager.Instance.AddShoot(newPosition, Team, Target, TeamInformation.ShootDamage, TeamInformation.ShootAreaDamage, distance, directionNormalized, projectileAngle, mapToShoot, 2f, m_mercenaryMonoBehavior.Infos.ShootName);
            TimeNextTargetCheck = 0f;
        }

        // The cooldown restarts even when there was no focusable target.
        ShootTimer = TeamInformation.ShootRate;
    }

    public void SimulateDeath()
    {
        // Ejected mercenaries get no death animation here.
        if (!MercenaryEjection)
        {
            Animations.Add(new UnitMercenaryDeathAnimation("death", false, false));
        }
    }

    public virtual void ReviveCallBack()
    {
        m_animationState = AnimationState.None;
        Life = m_initialLife;
    }

    protected override void InternalKill()
    {
        AudioController.Play(DeathSound);
        // A revive spends one count, plays the reviving death animation, turns the unit
        // invulnerable for 2.7 s and returns before any loss bookkeeping; SetInvincibility clears
        // IsDead at its end, and ReviveCallBack restores full life.
        if (m_reviveCount > 0)
        {
            --m_reviveCount;
            Animations.Add(new UnitMercenaryDeathAnimation("death", true, MercenaryEjection));
            AudioController.Play("Fol_Merc_Reborn_Gen");
            CommonLoader.Instance.StartCoroutine(SetInvincibility(2.7f));
            m_animationState = AnimationState.Reviving;
            MercenaryEjection = false;
            return;
        }

        // A final death counts the loss, reports analytics, lowers the soldier count, resets the
        // tank drop boost and detaches the mercenary from its squad.
        ++ClassicGameplay.Instance.MercenaryLost;
        Analytics.Instance.MercenaryDeath(MercenariesManager.MercenarySelected, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, (int) GameHistoriesManager.Instance.GetCurentHistory().GetProgression(), "Soldier");
        --ScoringLevel.LocalCurrentSolidier;
        UnityEngine.GameObject.Find("DropConfig").GetComponent<DropConfig>().DropBoostOnTank = 0;
        Squad.SpecialUnit = null;

        GameHistoriesManager.Instance.AddMercenaryDeath();
        m_animationState = AnimationState.Death;
        m_animationTimer = 0f;
        // Ejected mercenaries keep their current animations and enter Death without a new one.
        if (MercenaryEjection)
        {
            return;
        }

        Animations.Clear();
        // With the death-blast bonus the state becomes Explosion, so UpdateInternal waits 2 s
        // instead of 0.6 s before destroying.
        if (ColorWarState.HasSupportBonus(ColorWarState.ColorWarBonusSupport.MercenaryDeathBlast))
        {
            CommonLoader.Instance.StartCoroutine(ColorWarMercenaryDeathFlash());
            Animations.Add(new UnitMercenaryExplosionAnimation("explosion"));
            m_animationState = AnimationState.Explosion;
        }
        else
        {
            Animations.Add(new UnitMercenaryDeathAnimation("death", false, false));
        }
    }

    /// <summary>
    /// Runs on CommonLoader rather than on this unit. 1.7 s after death it spawns the colored flash
    /// at the unit's screen position and starts the fade; 1 s later it kills enemy squads near the
    /// screen, with bosses taking a 1000 hit.
    /// </summary>
    private System.Collections.IEnumerator ColorWarMercenaryDeathFlash()
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(0.7f);
        GameObject obj = GameObjectExtension.Instantiate("Feedbacks/ColorWarBonusMercExplosion", Vector3.zero, Quaternion.identity);
        obj.transform.FindChild("ColoredArea").GetComponent<UITexture>().color = GameTools.PlayerColor;
        GenericTool.SetParentNGUI(obj, UI.Instance.CameraUI.gameObject);
        Vector3 view = Camera.main.WorldToViewportPoint(Position + new Vector3(0, 1, 0));
        obj.transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(view);
        GenericTool.SetZLocal(obj.transform, 0f);

        CommonLoader.Instance.StartCoroutine(AlphaSoldiers());
        yield return new WaitForSeconds(1f);
        foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
        {
            Vector3 pos = Camera.main.WorldToViewportPoint(squad.CenterOfMass);
            // Squads count as near the screen when their viewport x and y both lie strictly
            // between -0.2 and 1.2, so x = 1.1 is kept and x = 1.2 is skipped.
            if (pos.x <= -0.2f || pos.x >= 1.2f || pos.y >= 1.2f || pos.y <= -0.2f)
            {
                continue;
            }

            if (squad.FirstUnit is BossGeneric)
            {
                squad.FirstUnit.Hit(1000);
            }
            else
            {
                squad.DisableShoot = true;
                squad.KillSquad = true;
            }
        }

        ClassicGameplay.Instance.SetMedalsAndPrisonners(false);
    }

    private System.Collections.IEnumerator SetInvincibility(float durability)
    {
        Invulnerable = true;
        yield return new WaitForSeconds(durability);
        Invulnerable = false;
        IsDead = false;
    }

    private System.Collections.IEnumerator AlphaSoldiers()
    {
        // Over 2 s the ratio falls from 1 to 0 and is applied each frame as the alpha of enemy
        // soldier sprites, tinted black, and of their flags.
        float alphaTime = 2f;
        float alphaTimer = alphaTime;
        while (alphaTimer > 0f)
        {
            alphaTimer -= Time.deltaTime;
            float ratio = Mathf.Clamp01(alphaTimer / alphaTime);

            foreach (Squad squad in SoldiersManager.Instance.GetSquadEnemies())
            {
                Vector3 pos = Camera.main.WorldToViewportPoint(squad.CenterOfMass);
                if (pos.x > -0.2f && pos.x < 1.2f && pos.y < 1.2f && pos.y > -0.2f)
                {
                    foreach (Unit unit in squad.Units)
                    {
                        if (unit is Soldier)
                        {
                            Soldier soldier = (Soldier) unit;
                            Sprite render = soldier.Sprite;
                            float colorRatio = 1f - ratio;
                            render.SetColor(new Color(0.0f, 0.0f, 0.0f, ratio));
                            if (unit.Flag != null)
                            {
                                exSprite sprite = unit.Flag.GetComponent<exSprite>();
                                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, ratio);
                            }
                        }
                    }
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Spawns a UI marker 10 above the unit, offset 2.5 on x, which WorldToUI keeps attached to
    /// that world position.
    /// </summary>
    private void UIDeath()
    {
        AudioController.Play("Gui_Merc_Death_SFX");
        GameObject obj = GameObjectExtension.Instantiate("Mercenaries/UIOutMercenary", Vector3.zero, Quaternion.identity);
        GenericTool.SetParentNGUI(obj, UI.Instance.CameraUI.gameObject);
        Vector3 view = Camera.main.WorldToViewportPoint(Position + new Vector3(0, 10, 0));
        obj.transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(view);
        GenericTool.SetZLocal(obj.transform, 0f);
        obj.GetComponent<WorldToUI>().WorldPosition = Position + new Vector3(0, 10, 0);
        obj.GetComponent<WorldToUI>().Offset = new Vector3(2.5f, 0, 0);
    }

    // find closest unit when given a position and a list of squads.
    protected Unit FindClosestUnit(Vector3 position, System.Collections.Generic.List<Squad> squads, float range)
    {
        // Squared distances avoid a square root, so a range of 5 accepts units up to a squared
        // distance of 25; flying and non-focusable units are skipped, and null means none
        // qualified.
        float closestSqrMagnitude = float.MaxValue;
        Unit closestUnit = null;
        foreach (Squad s in squads)
        {
            foreach (Unit u in s.Units)
            {
                if (u is FlyingUnit || !u.Focusable)
                {
                    continue;
                }
                float distanceSqrMagnitude = Vector3.SqrMagnitude(u.Position - position);
                if (distanceSqrMagnitude > range * range)
                {
                    continue;
                }
                if (distanceSqrMagnitude < closestSqrMagnitude)
                {
                    closestSqrMagnitude = distanceSqrMagnitude;
                    closestUnit = u;
                }
            }
        }
        return closestUnit;
    }

    protected void SetOutOfSquad()
    {
        // A squad of one is left as it is; otherwise the mercenary moves into a new team-0 squad
        // with selection disabled, as that squad's special unit, registered with SoldiersManager.
        if (Squad.Count <= 1)
        {
            return;
        }
        Squad.Remove(this);
        Squad.SpecialUnit = null;
        Squad squad = new Squad(0);
        squad.TeamInformation = TeamInformations.Instance.GetInformation(0, 1);
        squad.SpecialUnit = this;
        squad.Add(this);
        squad.DisableSelection = true;
        SoldiersManager.Instance.AddSquad(squad);
    }
}
