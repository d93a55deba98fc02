/*
 * Groups tesla towers by parent transform and maps each tower's index to the tower. A new group
 * adds itself to the static registry, which ResetPositions must have created. Start makes every
 * tower find its under-group, then lets each under-group pick its first children.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeslaGroup {
    public static Dictionary<Transform, TeslaGroup> TeslaGroups;

    public Transform Parent;

    public Dictionary<int, TeslaFieldBehavior> TeslasByIndex;

    public List<TeslaUnderGroup> UnderGroups;

    public bool Initialized;
    public TeslaGroup(Transform parent, TeslaFieldBehavior child)
    {
        Parent = parent;

        TeslasByIndex = new Dictionary<int, TeslaFieldBehavior>() {
					{ child.Index, child }
				};
        TeslaGroups[parent] = this;

    }

    public static void Start()
    {
        foreach (TeslaGroup group in TeslaGroup.TeslaGroups.Values)
        {
            group.ComputeUnderGroups();
        }
    }


    bool UpOrDownExists(int index)
    {
        return false;
    }

    /// <summary>
    /// Under-groups are processed only after every tower has searched, so each one sees its full
    /// membership.
    /// </summary>
    public void ComputeUnderGroups()
    {             

        UnderGroups = new List<TeslaUnderGroup>();

        foreach (TeslaFieldBehavior trap in TeslasByIndex.Values)
        {
            trap.FindUnderGroup(this);

        }

        foreach (TeslaUnderGroup underGroup in UnderGroups)
        {
            underGroup.ComputeFirstChildren();
        }

    }

}
