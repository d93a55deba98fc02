/*
 * Node that destroys the active object named ObjName if one is found and succeeds either way, so a
 * missing object never stalls the tree.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class RemoveGameobject : BehaviorNode
{
    public string ObjName;

    public RemoveGameobject()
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
        var go = GameObject.Find(ObjName);
        if (go != null)
        {
            // Unity's Object.Destroy defers removal to the end of the frame.
            Object.Destroy(go);
        }
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var obj = new RemoveGameobject();
        obj.ObjName = ObjName;
        return obj;
    }
}
