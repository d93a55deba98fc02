/*
 * Node that points the camera at a named object. If the object isn't found, forced positioning is
 * switched off; otherwise the move duration is set, the camera move is initialised and the
 * object's position becomes the forced target.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Camera")]
public class SetCameraTarget : BehaviorNode
{
    public string objName;
    public float Duration = 0;

    public SetCameraTarget()
    {
    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(280f, 60f);
        }
    }

    protected override NodeState UpdateInternal()
    {
        GameObject go = GameObject.Find(objName);
        if (go == null)
        {
            UI.Instance.ForceCameraPosition = false;
            return NodeState.Success;
        }
        UI.Instance.MoveDuration = Duration;
        UI.Instance.InitialiseCameraMovement();
        Vector3 pos = go.transform.position;
        UI.Instance.CameraForcedPosition = pos;
        // Unity's Vector3 comparison is approximate, so a target at or next to the world origin
        // turns forcing off instead of on.
        UI.Instance.ForceCameraPosition = pos != Vector3.zero;
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var target = new SetCameraTarget();
        target.objName = objName;
        target.Duration = Duration;
        return target;
    }
}
