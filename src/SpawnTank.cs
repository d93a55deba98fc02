/*
 * Gameplay node with the serialized settings Index, WorldTagName and WithFallAnimation and a
 * destination guid for its outputs. Its update returns Success on every call, so the node never
 * reports Running or Fail.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.ComponentModel;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnTank : BehaviorNode, IOutableBehavior
{
    private bool m_isSpawnInitilized = false;
    private bool m_spawnFinished = false;
    private string m_nodeDestinationGuid = null;
    private Squad m_squadCreated;

    [Order(1)]
    public int Index;
    [Order(2)]
    public string WorldTagName;
    [Order(3)]
    public bool WithFallAnimation;

    public SpawnTank()
    {
    }

    public SpawnTank(int index, string worldTagName, bool withFallAnimation)
    {
        Index = index;
        WorldTagName = worldTagName;
        WithFallAnimation = withFallAnimation;
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(250, 80); }
    }

    [XmlIgnore]
    public override Color Color
    {
        // Drawn in red in the node editor, the same as SpawnBoss.
        get { return Color.red; }
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }

    protected override NodeState UpdateInternal()
    {
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        // The copy carries the three serialized settings; the destination guid starts null on the
        // new node, unlike SpawnBoss, which copies it.
        return new SpawnTank(Index, WorldTagName, WithFallAnimation);
    }
}
