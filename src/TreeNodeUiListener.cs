/*
 * Implements ICustomDraggable for a tree node. Only OnSingleClick acts: it sends OnNodeSelected
 * upward with this object's TechTreeGraphicNode, which TechTreeBranch.OnNodeSelected receives.
 */
using UnityEngine;

public class TreeNodeUiListener : MonoBehaviour, ICustomDraggable
{   
    public void Awake()
    {
    }
    
    public void InBorder(float borderRatio)
    {
    }
    
    public void OutOfPanelAction()
    {
    }

    public void InPanelAction()
    {
    }

    public void OnVerticalScroll()
    {
    }
    
    public void OnHorizontalScroll()
    {
    }

    public void NeedUpdate()
    {      
    }
    
    public void OnSingleClick()
    {
        gameObject.SendMessageUpwards("OnNodeSelected", GetComponent<TechTreeGraphicNode>());
    }
}
