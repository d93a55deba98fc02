/*
 * Tests a named timer on the first unit against TimerTestValue. When that unit has no timer with
 * that name, the node succeeds, so a missing timer never blocks the branch.
 */
using System;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class GetUnitTimer : BehaviorNode
{
    public string TimerName;
    public float TimerTestValue;
    /// <summary>
    /// True means the timer must be strictly above TimerTestValue; false means strictly below it.
    /// </summary>
    public bool Over;

    public GetUnitTimer()
    {
    }

    void Start()
    {
    }
    public override Vector2 EditorSize
    {
        get { return new Vector2(310, 90); }
    }

    protected override NodeState UpdateInternal()
    {
        Squad owner = CurrentOwner as Squad;
        GenericUnit unit = owner.FirstUnit as GenericUnit;
        if (unit.Timers.ContainsKey(TimerName))
        {
            return Check(unit);
        }

        return NodeState.Success;
    }

    NodeState Check(GenericUnit unit)
    {
        float timer = 0.0f;
        // The ContainsKey test above already found the name, so this fallback Success is only a
        // second guard.
        if (unit.Timers.TryGetValue(TimerName, out timer))
        {
            // Equality fails in both modes. Example: TimerTestValue 2 and timer 3.5 succeeds with
            // Over true and fails with Over false.
            if (Over)
            {
                if (timer > TimerTestValue)
                {
                    return NodeState.Success;
                }
            }

            else if (timer < TimerTestValue)
            {
                return NodeState.Success;
            }

            return NodeState.Fail;
        }
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        GetUnitTimer getunittime = new GetUnitTimer();
        getunittime.Over = Over;
        getunittime.TimerTestValue = TimerTestValue;
        getunittime.TimerName = TimerName;

        return getunittime;
    }
}
