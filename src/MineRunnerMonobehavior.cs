/*
 * Creates a MineRunnerUnit and holds the SpawnDelay that unit waits before running.
 */
using UnityEngine;

public class MineRunnerMonobehavior : UnitMonoBehaviour
{
    public int LifePoints = 20;
    public float SpawnDelay = 5.0f;

    protected override Unit CreateUnit()
    {
        return new MineRunnerUnit();
    }
}
