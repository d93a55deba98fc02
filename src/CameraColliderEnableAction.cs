/*
 * Behaviour-tree step that enables or disables the collider on the named children of the scene
 * object "Camera Colliders", then succeeds.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
[CategorizeClass("Micro/Camera")]
public class CameraColliderEnableAction : BehaviorNode
{
	public string ColliderName;
	public bool Enable;
	
	public CameraColliderEnableAction()
	{
    }
	
	public CameraColliderEnableAction(string name, bool enable)
	{
		ColliderName = name;
		Enable = enable;
	}

    [System.Xml.Serialization.XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(290, 60); }
    }

	[System.Xml.Serialization.XmlIgnore]
	public override Color Color
	{
		get { return Color.blue; }
	}

    protected override NodeState UpdateInternal()
	{
        // The parent is looked up by name on every update; if it is missing, an error is logged
        // and the step still succeeds.
        var collidersParent = GameObject.Find("Camera Colliders");

        if (collidersParent == null)
        {
            Logger.LogError("collidersParent == null", LogLevel.Error, "NONE");
            return NodeState.Success;
        }

        // Only direct children are checked, and every child named ColliderName is set, not just
        // the first one.
        for (int i = 0; i < collidersParent.transform.childCount; i++)
        {
            Transform child = collidersParent.transform.GetChild(i);
            if (child.name == ColliderName)
            {
                child.collider.enabled = Enable;
            }
        }
		
		return NodeState.Success;
	}
	
	public override void Reset()
	{
	}
	
	protected override BehaviorNode CopyInternal()
	{
		CameraColliderEnableAction newAction = new CameraColliderEnableAction(ColliderName, Enable);
		
		return newAction;
	}
}
