/*
 * Flying unit base whose IsOnScreen tests that the main camera viewport position lies strictly
 * between -0.2 and 1.2 on both axes.
 */
using UnityEngine;

public abstract class FlyingUnit : Unit
{
    protected FlyingUnit()
    { }

    public bool IsOnScreen()
    {
        var viewPortPosition = Camera.main.WorldToViewportPoint(Position);
        if (viewPortPosition.x > -0.2f && viewPortPosition.x < 1.2f && viewPortPosition.y < 1.2f && viewPortPosition.y > -0.2f)
            return true;

        return false;
    }
}
