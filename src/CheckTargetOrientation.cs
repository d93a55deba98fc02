/*
 * Measures the angle between the first unit's facing and the direction from its squad's center of
 * mass toward the first unit of squad 0, then tests it against AngleLimit. It fails when squad 0
 * or its first unit is missing.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckTargetOrientation : BehaviorNode
{
    public float AngleLimit = 90f;
    public bool Superior = true;

    public CheckTargetOrientation()
    {
    }
    static Color s_color = new Color(0.0f, 0.5f, 0.6f);
    public override Color Color
    {
        get
        {
            return s_color;
        }
    }
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;
        Vector3 direction = unit.GameObject.transform.forward;

        if (SoldiersManager.Instance.GetSquad(0) == null || SoldiersManager.Instance.GetSquad(0).FirstUnit == null)
        {
            return NodeState.Fail;
        }
        Vector3 firstDestination = SoldiersManager.Instance.GetSquad(0).FirstUnit.Position;
        Vector3 saveDestination = unit.Destination;
        // SetDestination is borrowed to process the target position. The saved Destination is then
        // written back, so only the angle result survives this check.
        unit.SetDestination(ref firstDestination);

        // Reads back unit.Destination, so the angle uses the destination as SetDestination stored
        // it rather than the raw position.
        Vector3 wayPointDirection = unit.Destination - squad.CenterOfMass;
        float angle = GenericTool.AngleSigned(wayPointDirection, direction, Vector3.up);

        unit.Destination = saveDestination;

        // The absolute value ignores which side the target is on. With AngleLimit 90, a target
        // straight behind (about 180 degrees) succeeds when Superior is true. Exactly 90 fails in
        // both modes.
        if (Superior)
        {
            if (Mathf.Abs(angle) > AngleLimit)
            {
                return NodeState.Success;
            }
        }
        else
        {
            if (Mathf.Abs(angle) < AngleLimit)
            {
                return NodeState.Success;
            }
        }

        return NodeState.Fail;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new CheckTargetOrientation() { AngleLimit = AngleLimit, Superior = Superior };
    }
}
