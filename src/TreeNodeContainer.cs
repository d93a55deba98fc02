/*
 * Routes SetActive and SetInActive to EnableColliders with true or false. TechTreeBranch calls
 * EnableColliders when its selection changes.
 */
using UnityEngine;

public class TreeNodeContainer : MonoBehaviour {    
    BoxCollider[] BoxColliderArray;	       

    public void SetActive()
    {
        EnableColliders(true);
    }

    public void SetInActive()
    {
        EnableColliders(false);
    }
    
    public void EnableColliders(bool active)
    {
    }
}
