using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnAllyAction : BehaviorNode
{
    /// <summary>
    /// Static, so every constructor call overwrites it and all instances spawn at the "Start"
    /// position read most recently.
    /// </summary>
    private static Vector3 m_spawnPosition;
    private readonly int m_quantity;

    /// <summary>
    /// Finds the object named "Start", which must be active, each time a node is built, including
    /// through CopyInternal.
    /// </summary>
    public SpawnAllyAction(int quantity)
    {
        m_quantity = quantity;
        m_spawnPosition = GameObject.Find("Start").transform.position;
        
    }

    protected override NodeState UpdateInternal()
    {
        // Creates a team 0 squad of m_quantity in a quad formation with spacing argument 2 at the
        // shared spawn point.
        SoldiersManager.Instance.CreateASquadOf(null, 0, m_spawnPosition, FormationsManager.QuadFormation(m_quantity, 2f));
        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SpawnAllyAction(m_quantity);
        return action;
    }
}
