/*
 * Casts a ray from the squad's center of mass along the first unit's facing, or against it when
 * forward is false, and reports whether it meets the "Not Walkable" layer. Collid chooses whether
 * hitting or missing counts as Success.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class CheckWalkableForward : BehaviorNode
{
    public float raylength = 15;
    public bool Collid = true;
    public bool forward = true;

    public CheckWalkableForward()
    {
    }
    static Color s_color = new Color(0.0f, 0.5f, 0.6f);
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 90); }
    }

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
        int inverter = forward ? 1 : -1;
        // The inverter flips the facing for a backward test.
        Vector3 direction = unit.GameObject.transform.forward * inverter;
        Vector3 positionn = direction;
        positionn.Normalize();

        RaycastHit hit;
        Ray ray = new Ray(squad.CenterOfMass, positionn);
        // Shows the tested ray as a green line for 10 seconds in the Unity scene view only.
        Debug.DrawRay(ray.origin,raylength*ray.direction , Color.green, 10f);
        // Only colliders on the "Not Walkable" layer within raylength units count, so obstacles on
        // other layers are seen through.
        if (Physics.Raycast(ray, out hit, raylength, 1 << LayerMask.NameToLayer("Not Walkable")))
        {
            if (Collid)
            {
                return NodeState.Success;
            }
            else
            {
                return NodeState.Fail;
            }

        }

        else if (Collid)
        {
            return NodeState.Fail;
        }
        return NodeState.Success;

    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new CheckWalkableForward() { raylength = raylength, Collid = Collid, forward = forward };
    }
}
