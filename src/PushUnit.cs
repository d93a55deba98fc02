/*
 * Holds the data for one pushed unit: its direction, start point, phase and timer.
 */
using UnityEngine;

public class PushUnit
{
    public Vector3 Direction;

    public Vector3 InitialPosition;

    public enum PushState
    {
        Push,
        Back
    };

    public PushState State;

    public bool SuperiorHit;

    public float Timer;
}
