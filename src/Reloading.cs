/*
 * Drives a helicopter through a reload at the tower. While BombLaunched is set, it lowers
 * FlyingParent toward 0.5 below the tower's low reload height. When 1.5 s pass or the helicopter
 * comes within 7 units (49 squared) of the Out point, it calls GetBomb and climbs back above
 * MaxFlyingHeight. UpdateInternal returns true when the state is done, or at once if no bomb was
 * launched. Reset must run before each reuse.
 */
using UnityEngine;

class Reloading : HeliPigmetState
{
    public const float ProximityThresholdSqr = 49.0f;
    public const float LimitTimeReloading = 1.5f;

    public Transform FlyingParent;
    public float Speed;

    private float m_timer = 0.0f;
    private State m_state = State.GoingInsideDown;

    private enum State
    {
        GoingInsideDown = 0,
        GoingInFrontOut = 1
    }

    public Reloading(
        HeliPigment helicopter,
        HeliTower ruche,
        HeliPigmentMonoBehavior helicopterBehavior) : base(helicopter, ruche, helicopterBehavior)
    {
    }

    public void Reset()
    {
        m_state = State.GoingInsideDown;
        m_timer = 0;
    }

    public bool UpdateInternal()
    {
        // The timer covers the whole reload, descent included, from the last Reset.
        m_timer += Time.deltaTime;
        if (m_helicopter.BombLaunched)
        {
            if (m_timer > LimitTimeReloading || GenericTool.GetDistanceWithoutYSq(m_ruche.OutPosition, m_helicopter.Position) < ProximityThresholdSqr)
            {
                m_helicopter.GetBomb();
                m_state = State.GoingInFrontOut;
            }
        }
        else
        {
            return true;
        }


        switch (m_state)
        {
            case State.GoingInsideDown:
                // Lerp factor is deltaTime × Speed; a Speed of 5 at 60 fps covers about 8% of the
                // remaining distance per frame.
                FlyingParent.transform.localPosition = Vector3.Lerp(FlyingParent.transform.localPosition, new Vector3(0.0f, m_ruche.LowPositionReloading - 0.5f, 0.0f), Time.deltaTime * Speed);
                break;
            case State.GoingInFrontOut:
                // Aiming 0.5 above MaxFlyingHeight lets the easing lerp actually cross that
                // height, which ends the state; a lerp aimed exactly at it would only approach it.
                FlyingParent.transform.localPosition = Vector3.Lerp(FlyingParent.transform.localPosition, new Vector3(0.0f, m_helicopterBehavior.MaxFlyingHeight + 0.5f, 0.0f), Time.deltaTime * Speed);
                if (FlyingParent.transform.localPosition.y > m_helicopterBehavior.MaxFlyingHeight)
                {
                    return true;
                }
                break;
        }

        return false;
    }
}
