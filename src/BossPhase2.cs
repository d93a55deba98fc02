/*
 * Switches the boss into its second phase once, pauses the owner squad, and then reports Running
 * until something else clears the squad's Paused flag, after which it reports Success.
 */
using System;
using System.ComponentModel;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/BossAction")]
public class BossPhase2 : BehaviorNode, IOutableBehavior
{
    private string m_nodeDestinationGuid = null;

    /// <summary>
    /// Reset leaves this flag alone, so a node instance calls SetPhase2 only once. Copies start
    /// with it false.
    /// </summary>
    private bool m_initialized = false;

    public BossPhase2()
    {
    }

    public override Vector2 EditorSize
    {
        get { return new Vector2(250, 80); }
    }

    protected override NodeState UpdateInternal()
    {
        Squad owner = CurrentOwner as Squad;
        BossGeneric boss = owner.FirstUnit as BossGeneric;
        if(!m_initialized)
        {
            m_initialized = true;
            boss.SetPhase2();
            // Pausing here is what holds the node in Running; the node never unpauses the squad
            // itself.
            owner.Paused = true;
        }
        if (owner.Paused)
            return NodeState.Running;
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new BossPhase2();
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }
}
