using UnityEngine;

/// <summary>
/// This monoBehaviour is used to make something follow a unit on the screen
/// </summary>
public class FollowUnitMonoBehaviour : MonoBehaviour
{
    public Unit UnitToFollow { get; set; }
    public Vector3 Offset { get; set; }

    private void Update()
    {
        // Does nothing when no unit is set; the follower keeps its last position.
        if (UnitToFollow != null)
            transform.position = UnitToFollow.Position + Offset;
    }
}
