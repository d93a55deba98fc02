using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts from a clean engine (no objects, time at 0, a fresh persistentDataPath).
/// </summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        EngineLoop.Reset();
    }
}
