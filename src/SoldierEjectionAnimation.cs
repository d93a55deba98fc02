/*
 * Runs the ejection of one unit: the unit is thrown upward, held in the air, then dropped onto a
 * randomly chosen unit of squad set 0, killing every other unit within 1.5 units of the landing
 * spot and then itself. A mercenary only rises and is then hit and possibly removed. The statics
 * are shared by every ejection: InitializeAttributes tunes them, and Reset must run before a wave
 * because UpdateInternal reads the flying and targeted index lists it sets. UpdateInternal returns
 * true while the animation continues and false once it has ended.
 */
using UnityEngine;

using System.Collections.Generic;


public class SoldierEjectionAnimation : UnitAnimation
{
    public static float WaitingInAirDelayMin = 0f;
    public static float SpeedIncrement = 20f;
    public static float AngleRandomAmplitudeMax = 0.1f;
    public static float WaitingInAirDelayMax = 1f;
    public static float IncrementalSpeed = 0.25f;
    public static float UpDuration = 0.5f;


    public static float HeightExplosion = 3f;

    enum State
    {
        GoingUp,
        WaitingInAir,
        GoingDown
    }

    /// <summary>
    /// Sum of the random delays drawn by every ejection built since the last Reset, so each new
    /// ejection waits longer than the one before and they land one after another; with a range of 0
    /// to 1, three ejections might wait 0.4, 1.1 and 1.7 seconds.
    /// </summary>
    static float s_currentIncrementedDelay = 0f;
    /// <summary>
    /// Cycles 1, 2, 0, 1 and so on, because it is incremented before the modulo; it is not cleared
    /// by Reset.
    /// </summary>
    static int s_currentIncrementedIndex = 0;

    Unit m_unit;
    State m_state = State.GoingUp;
    float m_timer = 0f;
    Vector3 m_direction;
    bool m_onground = false;
    float m_speed = 0f;
    float m_upDuration;
    GameObject m_shadow;
    Vector3 m_targetPosition;
    float m_height = 0f;

    float m_waitingInAir = 0f;


    Vector3 m_initialDrawingOffset;
    bool m_isMercenary = false;


    /// <summary>
    /// Indices of the units being ejected in this wave, as passed to Reset; s_targetedUnits holds
    /// the indices already chosen as landing targets.
    /// </summary>
    static List<int> s_flyingUnits;
    static List<int> s_targetedUnits;
    public SoldierEjectionAnimation(Unit unit, string name, float speed)
        : base(name, 0f)
    {
        m_unit = unit;
        if (unit is Mercenary)
        {
            m_isMercenary = true;
        }
        
        // Saved here so Dispose can restore the offset the unit had before it was thrown.
        m_initialDrawingOffset = unit.DrawingOffset;
        unit.InitialDrawingOffset = unit.DrawingOffset;
        if (unit is Mercenary)
        {
            m_isMercenary = true;
            (unit as Mercenary).MercenaryEjection = true;
            m_direction = Vector3.up;
        }
        else
        {
            // The tilt in x and z depends on which side of the first unit of squad 0 this unit
            // stands; y is always 1, so the vertical climb rate equals m_speed.
            if (SoldiersManager.Instance.GetSquad(0).FirstUnit.Position.x > unit.Position.x)
            {
                m_direction = new Vector3(Random.Range(0, AngleRandomAmplitudeMax), 1, Random.Range(-AngleRandomAmplitudeMax, 0));
            }
            else
            {
                m_direction = new Vector3(Random.Range(-AngleRandomAmplitudeMax, 0), 1, Random.Range(0, AngleRandomAmplitudeMax));
            }
        }

         
        s_currentIncrementedDelay += Random.Range(WaitingInAirDelayMin, WaitingInAirDelayMax);
        s_currentIncrementedIndex++;
        
        
        s_currentIncrementedIndex %= 3;

        m_timer = 0f;
        
        m_upDuration = UpDuration;
        m_waitingInAir = s_currentIncrementedDelay;
        // With a base speed of 10 and an increment of 20, successive ejections rise at 30, 50, 10,
        // 30 units per second.
        m_speed = speed + SpeedIncrement * s_currentIncrementedIndex;
        



    }

    /// <summary>
    /// Only affects ejections built afterwards, because the constructor copies UpDuration and the
    /// delay into instance fields.
    /// </summary>
    public static void InitializeAttributes(float speedIncrement, float upDuration, float waitingInAirDelayMin, float waitingInAirDelayMax, float angleAmplitude,float heightExplosion = 3f)
    {
        SpeedIncrement = speedIncrement;
        AngleRandomAmplitudeMax = angleAmplitude;
        WaitingInAirDelayMin = waitingInAirDelayMin;
        WaitingInAirDelayMax = waitingInAirDelayMax;

        UpDuration = upDuration;
    }

    /// <summary>
    /// Clears the accumulated delay so the first ejection of the new wave starts from a small wait
    /// again.
    /// </summary>
    public static void Reset(List<int> flyingUnits)
    {
        s_targetedUnits = new List<int>();
        s_flyingUnits = flyingUnits;
        s_currentIncrementedDelay = 0f;
    }

    /// <summary>
    /// Removes the landing shadow, then for a non-mercenary places the unit on its target and
    /// restores its original drawing offset.
    /// </summary>
    public override bool Dispose()
    {
        Object.Destroy(m_shadow);
        if (m_unit != null && !m_isMercenary)
        {
            m_unit.Position = m_targetPosition;
            m_unit.DrawingOffset = m_initialDrawingOffset;
        }
        return false;
    }


    protected override bool UpdateInternal(Unit unit, float deltaTime)
    {
        m_timer += Time.deltaTime;
        switch (m_state)
        {
            case State.GoingUp:
                // The offset grows linearly with time: at speed 30, after 0.5 seconds the unit is
                // drawn 15 units above its position.
                unit.DrawingOffset = m_direction * m_speed * m_timer;
                unit.Rotation = m_timer * -500;



                if (m_timer > m_upDuration)
                {
                    if (unit is Mercenary)
                    {
                        Mercenary mercenary = unit as Mercenary;
                        Dispose();

                        if (!mercenary.HasReviveCount)
                        {
                            mercenary.DisappearAndDestroy();
                        }

                        // Hitting for one more than the remaining life is enough to kill it
                        // whatever its current life.
                        mercenary.Hit(mercenary.Life + 1);
                        
                        return false;
                    }
                    else
                    {
                        unit.Rotation = -180;
                        m_state = State.WaitingInAir;
                        m_timer = 0f;
                    }
                }
                unit.UpdateRotation = true;
                break;
            case State.WaitingInAir:
                if (m_timer > m_waitingInAir)
                {
                    List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

                    List<Unit> units = new List<Unit>(squads[0].Units);
                    for (int i = 1; i < squads.Count; i++)
                    {
                        units.AddRange(squads[i].Units);
                    }

                    Unit target = units[Random.Range(0, units.Count)];
                    // While non-flying units outnumber flying ones (10 units with 3 flying gives 7
                    // > 3), a target that was already picked is redrawn. The next loop then
                    // redraws while the target is itself flying, provided at least one unit is not
                    // flying.
                    while (units.Count - s_flyingUnits.Count > s_flyingUnits.Count && s_targetedUnits.Contains(target.Index))
                    {
                        target = units[Random.Range(0, units.Count)];
                    }


                    while (units.Count > s_flyingUnits.Count && s_flyingUnits.Contains(target.Index))
                    {
                        target = units[Random.Range(0, units.Count)];
                    }
                    s_targetedUnits.Add(target.Index);

                    m_targetPosition = target.Position;
                    if (!m_isMercenary)
                    {
                        unit.Position = m_targetPosition;
                    }
                    // Only the height is kept, so the unit hangs straight above its new position
                    // and falls vertically.
                    unit.DrawingOffset = new Vector3(0, unit.DrawingOffset.y, 0);


                    m_shadow = GameObjectExtension.Instantiate("ShadowCircle", m_targetPosition, Quaternion.Euler(30, 45, 0));

                    m_shadow.GetComponent<TweenAlpha>().enabled = true;
                    m_shadow.GetComponent<TweenScale>().enabled = true;

                    m_state = State.GoingDown;

                    AudioController.Play("Fight_Veh_SlagTrap_SoldierLanding");


                    m_timer = 0f;
                }
                break;
            case State.GoingDown:
                if (!m_onground)
                {
                    // The unit falls at 150 units per second and is clamped at HeightExplosion;
                    // from a height of 15 down to 3 this takes about 0.08 seconds.
                    if (unit.DrawingOffset.y > HeightExplosion)
                    {
                        unit.DrawingOffset -= Vector3.up * Time.deltaTime * 150f;
                        if (unit.DrawingOffset.y < HeightExplosion)
                        {
                            unit.DrawingOffset = new Vector3(0, HeightExplosion, 0 );
                        }
                    }
                    else
                    {
                        m_onground = true;
                        DoDamage(unit);
                        // Returning false ends the animation once the damage has been applied.
                        return false;
                    }
                }

                break;            
        }
        return true;
    }

    /// <summary>
    /// Every unit of squad set 0 except this one is checked against the landing area and killed if
    /// it is inside. The landing unit is then hit the same way. If it survives, it is unparalyzed,
    /// set upright and disposed.
    /// </summary>
    void DoDamage(Unit selfUnit)
    {
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        int deadCount = 0;
        int totalCount = 0;
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                if (unit.Index == selfUnit.Index)
                {
                    continue;
                }

                totalCount++;
                if (IsUnderUnit(selfUnit, unit.Position))
                {
                    unit.Hit(unit.Life + 1);
                    if (unit.IsDead)
                    {
                        deadCount++;
                    }
                }
            }
        }


        selfUnit.Hit(selfUnit.Life + 1);

        if (selfUnit.IsDead)
        {
            deadCount++;
        }
        else
        {
            selfUnit.IsParalyzed = false;
            m_unit.Rotation = 0;
            m_unit.UpdateRotation = true;
            this.Dispose();
        }
    }


    /// <summary>
    /// Only the horizontal distance counts, and it is compared as a square against 2.25; dx 1 and
    /// dz 1 gives 2, which is inside.
    /// </summary>
    bool IsUnderUnit(Unit unit, Vector3 position)
    {
        Vector3 dif = new Vector3(position.x - unit.Position.x, 0, position.z - unit.Position.z);
        if (dif.sqrMagnitude < 1.5f * 1.5f)
        {
            return true;
        }
        return false;
    }


}
