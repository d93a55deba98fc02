/*
 * Node that snapshots an object on its first run and restores it on later runs. The snapshot of
 * active state, position and rotation lives in a ResetableBehavior added to the object itself, so
 * every copy of the node, which shares the same object, restores the same snapshot.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Unused")]
public class ResetAction : BehaviorNode
{
    private readonly GameObject m_gameObject;

    public ResetAction(GameObject gameObject)
    {
        m_gameObject = gameObject;
    }

    protected override NodeState UpdateInternal()
    {
        ResetableBehavior resetable = m_gameObject.GetComponent<ResetableBehavior>();
        // First run: no component yet, so capture and succeed without changing anything. Each
        // later run restores that first capture.
        if (resetable == null)
        {
            resetable = m_gameObject.AddComponent<ResetableBehavior>();
            resetable.ActiveValue = m_gameObject.activeSelf;
            resetable.Position = m_gameObject.transform.position;
            resetable.Rotation = m_gameObject.transform.rotation;
            return NodeState.Success;
        }
        m_gameObject.SetActive(resetable.ActiveValue);
        m_gameObject.transform.position = resetable.Position;
        m_gameObject.transform.rotation = resetable.Rotation;
        return NodeState.Success;

    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var action = new ResetAction(m_gameObject);
        return action;
    }
}


/// <summary>
/// Plain data holder attached to the object; it carries the snapshot between runs of ResetAction.
/// </summary>
class ResetableBehavior : MonoBehaviour
{
    public bool ActiveValue;
    public Vector3 Position;
    public Quaternion Rotation;
}
