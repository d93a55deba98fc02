/*
 * Tests behaviour-tree nodes through the shared variable table of AIManager, which EngineTest
 * resets before each test. Add, Gate and Variable let each tree read and write named variables,
 * and the asserts read them back. The tests cover a script loaded from the resources folder and
 * run by the engine loop, how a Sequence handles a failing child and a blocking child, and a
 * copied tree that runs on its own.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BehaviorTreeTests : EngineTest
{
    /// <summary>
    /// Each time this action runs it adds value to the variable, so running it twice shows as 2.
    /// </summary>
    private static SetVariableAction Add(string name, float value)
    {
        return new SetVariableAction { Name = name, Value = value, Type = SetVariableAction.SetVariableType.Add };
    }

    /// <summary>
    /// Gate is a blocking check for the variable to equal 1: while it doesn't, the node is expected
    /// to return Running rather than Fail.
    /// </summary>
    private static CheckVariableCondition Gate(string name)
    {
        return new CheckVariableCondition { Name = name, Value = 1, IsBlocking = true };
    }

    private static float Variable(string name)
    {
        // A variable never written reads as 0, as the assert on B expects.
        return AIManager.Instance.GetVariable(name);
    }

    [Fact]
    public void ScriptReadFromXmlRunsOnItsObjectThroughAIManager()
    {
        // Points ScriptAssetsManager at the resources copied beside the test binaries; the finally
        // block clears it so later tests don't inherit it.
        Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", Path.Combine(AppContext.BaseDirectory, "resources"));
        try
        {
            ScriptBehavior behavior = new GameObject("Scripted").AddComponent<ScriptBehavior>();
            behavior.Initialize(ScriptAssetsManager.GetScript("Scripts/CountWaves"), 0f);
            behavior.Execute(null);

            EngineLoop.Run(5);
            Assert.Equal(1f, Variable("Wave"));

            // Go is written straight into the table; the next 5 frames are expected to take Wave
            // from 1 to 11.
            AIManager.Instance.Variables["Go"] = 1;
            EngineLoop.Run(5);
            Assert.Equal(11f, Variable("Wave"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", null);
        }
    }

    [Fact]
    public void SequenceStopsAtTheFirstFailAndResumesARunningChild()
    {
        Sequence failing = new Sequence();
        failing.Children.AddRange(new BehaviorNode[] { Add("A", 1), new RandomCondition { Percent = 0 }, Add("B", 1) });
        // Percent 0 fails, so the sequence stops there: A was added and B never was.
        Assert.Equal(NodeState.Fail, failing.Update());
        Assert.Equal(1f, Variable("A"));
        Assert.Equal(0f, Variable("B"));

        Sequence waiting = new Sequence();
        waiting.Children.AddRange(new BehaviorNode[] { Add("C", 1), Gate("Open"), Add("D", 1) });
        // Two Updates with the gate closed both return Running, and C is still 1 at the end, so
        // the sequence resumes at the gate instead of rerunning C.
        Assert.Equal(NodeState.Running, waiting.Update());
        Assert.Equal(NodeState.Running, waiting.Update());
        AIManager.Instance.Variables["Open"] = 1;
        Assert.Equal(NodeState.Success, waiting.Update());
        Assert.Equal(1f, Variable("C"));
        Assert.Equal(1f, Variable("D"));
    }

    [Fact]
    public void CopyRunsApartFromItsOriginal()
    {
        Sequence original = new Sequence { Name = "Attack" };
        original.Children.AddRange(new BehaviorNode[] { Add("Shots", 1), Gate("Ready") });
        Sequence copy = (Sequence)original.Copy();

        Assert.Equal(NodeState.Running, copy.Update());
        Assert.Equal(NodeState.Running, original.Update());
        // Shots is 2 because each tree ran its own Add once; the name is carried over, but the
        // children are new instances.
        Assert.Equal(2f, Variable("Shots"));
        Assert.Equal("Attack", copy.Name);
        Assert.NotSame(original.Children[0], copy.Children[0]);
    }
}
