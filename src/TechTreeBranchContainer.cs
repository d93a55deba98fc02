/*
 * Keeps a list of the TechTreeBranch objects below it and, when one reports selection, unselects
 * all the others so only one stays open.
 */
using UnityEngine;
using System.Collections.Generic;

public class TechTreeBranchContainer : MonoBehaviour
{
    List<TechTreeBranch> _branches;
    void Awake()
    {
        _branches = new List<TechTreeBranch>();
        foreach (var branch in GetComponentsInChildren<TechTreeBranch>())
        {
            _branches.Add(branch);
        }
    }

    public void OnBranchSelected(TechTreeBranch selectedBranch)
    {
        foreach (TechTreeBranch branch in _branches)
        {
            if (branch != selectedBranch)
            {
                branch.OnBranchSelect(false);
            }
        }
    }
}
