/*
 * Compares the squared distance between the first unit's position and its WantedDestination with
 * SqrDistance.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckDestinationDistance : BehaviorNode
{
    /// <summary>
    /// Squared distance, so the default 100 means 10 world units.
    /// </summary>
    public float SqrDistance = 100f;
    public bool Superior = true;

    public CheckDestinationDistance()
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

        // Both tests are strict, so a distance exactly equal to the limit fails in either mode.
        // Example: SqrDistance 100 and a destination 12 units away gives 144, which succeeds when
        // Superior is true and fails when it is false.
        if (Superior)
        {
            Vector3 positionDifference = unit.WantedDestination - unit.Position;
            if (positionDifference.sqrMagnitude > SqrDistance)
            {
                return NodeState.Success;
            }
        }
        else
        {
            float positionDifference = (unit.WantedDestination - unit.Position).sqrMagnitude;

            if (positionDifference < SqrDistance)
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
        return new CheckDestinationDistance() { SqrDistance = SqrDistance, Superior = Superior };
    }
}
