/*
 * Node that sets the current enemy team index from TeamId, shifted by one.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetTeamAction : BehaviorNode
{
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return new Color(0.2f, 0.5f, 0.05f);
        }
    }

    public int TeamId;

    public SetTeamAction()
    {
    }

    public SetTeamAction(int teamId)
    {
        TeamId = teamId;
    }

    protected override NodeState UpdateInternal()
    {
        // The stored index is one above TeamId: TeamId 0 writes 1 and TeamId 2 writes 3.
        TeamInformations.Instance.CurrentEnemyTeam = TeamId + 1;
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SetTeamAction(TeamId);
        return action;
    }
}
