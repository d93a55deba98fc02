/*
 * Defines a special soldier unit whose stats, size and drawing offset come from the current
 * mercenary in MercenariesManager. Death runs as one timeline: InternalKill switches to the death
 * state and resets m_animationTimer, then UpdateInternal plays the animation and destroys the unit
 * once 2.3 seconds have passed. While the unit is alive, UpdateLifeColor flashes the sprite as
 * life falls, and SetDestination pushes units of other squads away from the new destination.
 * Helpers find the closest unit within range and move this unit into a squad of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MercenaryDefense : Soldier
{
    public override float Spacing { get { return 1; } }

    public override float Radius { get { return 1; } }

    private MercenaryDefenseMonoBehavior m_mercenaryDefMonoBehavior = null;

    bool m_hasDestination = false;

    public override bool IsSpecialUnit
    {
        get { return true; }
    }

    protected string DeathSound
    {
        get
        {
            return "Fol_Merc_Death_Gen";
        }
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Coroutine that sets Invulnerable for durability seconds, then clears it and sets IsDead back
    /// to false.
    /// </summary>
    IEnumerator SetInvincibility(float durability)
    {
        Invulnerable = true;
        yield return new WaitForSeconds(durability);
        Invulnerable = false;
        IsDead = false;
    }

    protected override void InternalKill()
    {
        AudioController.Play(DeathSound);
        // Adds twice UBGaugeBonus to the gauge, so a bonus of 5 gives 10.
        ClassicGameplay.Instance.AddGauge(2 * GlobalsVariables.UBGaugeBonus, false);

        m_animationState = AnimationState.Death;
        // Clearing the queue makes the death animation the only one played, and resetting
        // m_animationTimer below starts the 0.5 s and 2.3 s thresholds checked in UpdateInternal.
        Animations.Clear();

        Squad.SpecialUnit = null;
        Animations.Add(new UnitMercenaryDeathAnimation("death", false, false));
        m_animationTimer = 0;
    }

    public override void InitializePosition(Vector3 position)
    {
        // The transform, Position and Destination all get the same point, so the unit starts with
        // nowhere to walk.
        GameObject.transform.position = position;
        Position = position;
        Destination = position;

        UnitSizeX = MercenariesManager.GetCurrentMercenary().UnitSizeX;
        UnitSizeY = MercenariesManager.GetCurrentMercenary().UnitSizeY;
        DrawingOffset = MercenariesManager.GetCurrentMercenary().DrawingOffset;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        // A new TeamInformation is built from teamInfos, adjusted and handed to the base. Range is
        // scaled, so 10 with a factor of 1.2 gives 12. The shoot rate is replaced outright and the
        // speed gets an additive bonus.
        m_teamInformation = new TeamInformation(teamInfos);
        m_teamInformation.ShootRange = teamInfos.ShootRange * MercenariesManager.GetCurrentMercenary().ShootRangePercentToAdd;
        m_teamInformation.ShootRate = MercenariesManager.GetCurrentMercenary().ShootRate;
        m_teamInformation.SoldierSpeed = m_teamInformation.SoldierSpeed + MercenariesManager.GetCurrentMercenary().SoldierSpeedToAdd;

        base.SetTeamInformation(m_teamInformation);
    }

    public override bool SetDestination(ref Vector3 destination)
    {
        // Other squads are pushed only when the base accepts the destination, and the base result
        // is returned unchanged.
        bool success = base.SetDestination(ref destination);

        if (success)
        {
            foreach (Squad currentSquad in SoldiersManager.Instance.GetSquads(0))
            {
                if (currentSquad == Squad)
                    continue;

                // select potential units to be "pushed back"
                List<Unit> furthestUnits = new List<Unit>();
                // Units are collected first and moved afterwards, so the selection uses
                // destinations from before any push. A unit qualifies when its destination is
                // within 1.5 of this unit's new destination.
                foreach (Unit u in currentSquad.Units)
                {
                    float distance = Vector3.Distance(u.Destination, Destination);
                    if (distance < 1.5f)
                    {
                        furthestUnits.Add(u);
                    }
                }


                foreach (Unit u in furthestUnits)
                {
                    Vector3 bestDest = u.Destination;
                    // Starting at float.MinValue lets the first candidate win. A squad with fewer
                    // than two units has no pairs, so bestDest stays the unit's current
                    // destination.
                    float maxDistance = float.MinValue;
                    // find new destination
                    for (int i = 0; i < currentSquad.Units.Count - 1; ++i)
                    {
                        // Each consecutive pair gives a candidate two units beyond unit i,
                        // pointing away from unit i+1, and the candidate farthest from this unit's
                        // destination is kept. Destinations (0,0,0) and (1,0,0) give direction
                        // (-1,0,0) and candidate (-2,0,0).
                        Vector3 edgeDirection = currentSquad.Units[i].Destination - currentSquad.Units[i + 1].Destination;
                        edgeDirection.Normalize();

                        Vector3 candidateToMoveTo = (currentSquad.Units[i].Destination + edgeDirection*2);
                        Debug.DrawRay(candidateToMoveTo, Vector3.up, Color.black, 3);

                        float dist = Vector3.Distance(candidateToMoveTo, Destination);

                        if (dist > maxDistance)
                        {
                            maxDistance = dist;
                            bestDest = candidateToMoveTo;
                        }
                    }

                    u.SetDestination(ref bestDest);
                }
            }
        }

        return success;
    }

    public override bool UpdateInternal(bool stopMove)
    {
        m_animationTimer += Time.deltaTime;
        UpdateLifeColor();

        if (m_animationState == AnimationState.Reviving)
        {
            UpdateAnimations();
        }

        // While dying, the base update is skipped and false is returned. After 0.5 s m_uiDeath is
        // set once, and after 2.3 s the sprite is removed from the shared batch before Destroy.
        if (m_animationState == AnimationState.Death)
        {
            UpdateAnimations();

            if (!m_uiDeath && m_animationTimer > 0.5f)
            {
                m_uiDeath = true;
            }

            if (m_animationTimer > 2.3f)
            {
                SoldiersManager.Instance.SpriteBatchInfos.SpriteBatch.RemoveSprite(Sprite);
                Destroy();
            }

            return false;
        }

        bool returnValue = base.UpdateInternal(stopMove);

        return returnValue;
    }

    int m_initialLife = 0;
    float m_animationTimer = 0;
    bool m_uiDeath = false;


    Color m_lifeColor = new Color();
    float m_lifeColorTimer = 0;
    float m_timeBetweenLifeColor = 0;

    /// <summary>
    /// Flashes according to Life / m_initialLife. Above 0.75 nothing happens. Above 0.4, a 0.25 s
    /// flash follows each 1 s pause. Above 0.1, a 0.15 s flash follows a 0.25 s pause. At 0.1 or
    /// below, the defaults give 0.15 s flashes with no pause.
    /// </summary>
    private void UpdateLifeColor()
    {
        if (IsDead)
            return;

        float lifePercent = (float)Life / (float)m_initialLife;
        float lifeColorTime = 0.15f;
        float timeBeforNextColor = 0.0f;

        if (lifePercent > 0.75f)
        {
            return;
        }
        else if (lifePercent > 0.4f)
        {
            lifeColorTime = 0.25f;
            timeBeforNextColor = 1f;
        }
        else if (lifePercent > 0.1f)
        {
            lifeColorTime = 0.15f;
            timeBeforNextColor = 0.25f;
        }

        m_timeBetweenLifeColor += Time.deltaTime;
        if (m_timeBetweenLifeColor < timeBeforNextColor) return;

        m_lifeColorTimer += Time.deltaTime;

        // Over a flash of length T, the value rises from -0.5 at t = 0 to 0.5 at T/2 and falls
        // back, so T = 0.25 peaks at 0.125 s. Alpha is kept from the sprite.
        float lifeColorFloat = (Mathf.Sin(m_lifeColorTimer * Mathf.PI / lifeColorTime) * 2 - 1) * 0.5f;
        m_lifeColor = new Color(lifeColorFloat, lifeColorFloat, lifeColorFloat, Sprite.color.a);

        Sprite.SetColor(m_lifeColor);

        // Ending a flash resets both timers, so the next pause starts from zero, and leaves the
        // sprite black.
        if (m_lifeColorTimer > lifeColorTime)
        {
            m_lifeColorTimer = 0;
            m_timeBetweenLifeColor = 0;
            Sprite.SetColor(Color.black);
        }
    }


    /// <summary>
    /// Queues the death animation without touching state, life or squad, unlike InternalKill.
    /// </summary>
    public void SimulateDeath()
    {
        Animations.Add(new UnitMercenaryDeathAnimation("death", false, false));
    }



    private void UIDeath()
    {
        AudioController.Play("Gui_Merc_Death_SFX");

        GameObject l_UIMercenary = GameObjectExtension.Instantiate("Mercenaries/UIOutMercenary", Vector3.zero, Quaternion.identity);
        GenericTool.SetParentNGUI(l_UIMercenary, UI.Instance.CameraUI.gameObject);

        // The world point 10 units above the unit goes through the main camera into viewport space
        // and back out through the UI camera, placing the prefab over the unit on screen.
        Vector3 l_UIPosition = Camera.main.WorldToViewportPoint(Position + new Vector3(0, 10, 0));
        l_UIMercenary.transform.position = UI.Instance.CameraUI.ViewportToWorldPoint(l_UIPosition);
        GenericTool.SetZLocal(l_UIMercenary.transform, 0f);
        l_UIMercenary.GetComponent<WorldToUI>().WorldPosition = Position + new Vector3(0, 10, 0);
        l_UIMercenary.GetComponent<WorldToUI>().Offset = new Vector3(2.5f, 0, 0);
    }

    public virtual void ReviveCallBack()
    {
        m_animationState = AnimationState.None;
        Life = m_initialLife;
    }

    /// <summary>
    /// Squared distances are compared with range * range. Returns null when no unit is in range,
    /// and on equal distances keeps the first unit met.
    /// </summary>
    protected Unit FindClosestUnit(Vector3 position, List<Squad> squads, float range)
    {
        float smallestSqr = float.MaxValue;
        Unit selectedUnit = null;

        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                float distance = Vector3.SqrMagnitude(unit.Position - position);
                if (distance > range * range)
                    continue;
                if (distance < smallestSqr)
                {
                    smallestSqr = distance;
                    selectedUnit = unit;
                }
            }
        }

        return selectedUnit;
    }

    /// <summary>
    /// A unit sharing its squad leaves it, clears that squad's special-unit slot, and becomes the
    /// sole, non-selectable unit of a new registered squad for the same player. A unit already
    /// alone stays put.
    /// </summary>
    protected void SetOutOfSquad()
    {
        if (Squad.Count > 1)
        {
            Squad.Remove(this);
            Squad.SpecialUnit = null;

            Squad squad = new Squad((int)Squad.Player);
            squad.TeamInformation = TeamInformations.Instance.GetInformation(0, 1);
            squad.SpecialUnit = this;
            squad.Add(this);
            squad.DisableSelection = true;

            SoldiersManager.Instance.AddSquad(squad);
        }
    }
}
