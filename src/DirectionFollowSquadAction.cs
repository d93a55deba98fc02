/*
 * Keeps the owner squad moving in a fixed direction by reissuing a move order at most once per
 * second. Each order goes to a point 20 units along m_direction from the squad's current center of
 * mass. It returns Running on every call and never finishes by itself.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/SquadAction")]
public class DirectionFollowSquadAction : BehaviorNode
{
    /// <summary>
    /// Not normalized, so its length scales the step: (2,0,0) sends the squad 40 units ahead.
    /// </summary>
    public Vector3 m_direction = new Vector3();

    bool m_initialized = false;
    float m_nextTimer = 0f;

    public DirectionFollowSquadAction(Vector3 direction)
    {
        m_direction = direction;
    }

    public DirectionFollowSquadAction() { }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(260, 60); }
    }

    protected override NodeState UpdateInternal()
    {
        if (m_initialized == false)
        {
            m_initialized = true;
            // A zero timer makes the first update after initialization or Reset issue a move at
            // once.
            m_nextTimer = 0f;
        }
        if (m_nextTimer > Time.time)
            return NodeState.Running;

        // Throttles orders to one per second of game time.
        m_nextTimer = Time.time + 1.0f;
        Squad squad = CurrentOwner as Squad;

        Vector3 target = squad.CenterOfMass;
        // Example: center (5,0,0) and direction (1,0,0) gives a move target of (25,0,0).
        SoldiersManager.Instance.MoveSquadLastFormation(squad, target + m_direction * 20f);

        return NodeState.Running;
    }

    public override void Reset()
    {
        m_initialized = false;
        // The MaxValue is replaced by 0 on the next update, because m_initialized is now false.
        m_nextTimer = float.MaxValue;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new DirectionFollowSquadAction(m_direction);
    }
}
