/*
 * Node that sets the player's information indices and then has the soldiers manager refresh player
 * information.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SetPlayerInfosAction : BehaviorNode
{
    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return Color.green;
        }
    }

    public int InfosId;
    public int InfosIdDefense;

    public SetPlayerInfosAction()
    {
    }

    public SetPlayerInfosAction(int infosId, int infosIdDefense)
    {
        InfosId = infosId;
        InfosIdDefense = infosIdDefense;
    }

    protected override NodeState UpdateInternal()
    {
        // The defense index is passed first and InfosId second. The refresh comes after so it runs
        // once both indices are set.
        TeamInformations.Instance.SetPlayerIndexInfos(InfosIdDefense, InfosId);
        SoldiersManager.Instance.UpdatePlayerInformations();
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SetPlayerInfosAction(InfosId, InfosIdDefense);
        return action;
    }
}
