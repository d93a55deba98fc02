/*
 * Node that writes its offset into the UI singleton's camera offset and succeeds; copies carry the
 * offset.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Camera")]
public class SetCameraOffset : BehaviorNode
{
    public Vector3 offset;

    public SetCameraOffset()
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
        UI.Instance.CameraOffset = offset;
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        SetCameraOffset cam = new SetCameraOffset();
        cam.offset = offset;
        return (cam);
    }
}
