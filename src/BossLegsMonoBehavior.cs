/*
 * Abstract base for boss leg parts. Subclasses supply Name and may override no-op hooks for
 * preparing and performing movement, phase 2 and looping. By default UpdateMoving returns false
 * and the maximum distance from center is 80.
 */
using UnityEngine;

public abstract class BossLegsMonoBehavior : MonoBehaviour
{
    public Transform PositionBody;
    public GameObject Visual;
    public float PaintBrushHeightDelta;
    public abstract string Name { get; }
    public float RotationSpeed = 20f;

    public virtual float DistanceMaxFromCenter { get { return 80f; } }

    public virtual void UpdatePrepareMoving(BossGeneric boss, Vector3 destination, Vector3 direction)
    {

    }

    public virtual bool UpdateMoving(BossGeneric boss, ref Vector3[] waypoints, ref int currentWaypoit)
    {
        return false;
    }

    public virtual void SetPhase2()
    {

    }

    public virtual void PlayLoop()
    {
        
    }
}
