/*
 * Node that spawns an enemy squad. It resolves start and destination points, builds formation
 * slots aimed from start toward destination, puts the leader slot first, trims to the quantity and
 * sometimes switches the squad to the BlackSquad team. It then creates the squad, sends it to the
 * destination, records it as the last created squad, attaches copied behavior nodes, shows a
 * warning and passes the squad out. Positions come from named spawn points unless the position
 * constructor set them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnAction : BehaviorNode, IOutableBehavior
{
    private string m_nodeDestinationGuid;
    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get
        {
            return m_nodeDestinationGuid;
        }
        set
        {
            m_nodeDestinationGuid = value;
        }
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(260f, 135f);
        }
    }

    [XmlIgnore]
    public override Color Color
    {
        get
        {
            return Color.red;
        }
    }

    [Order(1)]
    public string WorldTagName;
    [Order(2)]
    public string Formation;
    [Order(3)]
    public int LeaderPosition;
    [Order(4)]
    public string DestinationStr;
    [Order(5)]
    public string Script;
    [Order(5)]
    public string NameLeader;

    /// <summary>
    /// Shared by every instance and left out of XML; ShowGauge reads it.
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public static Squad LastCreatedSquad;

    private Vector3 m_destination;
    private readonly BehaviorNode m_node;
    private Vector3 m_position;
    private readonly int m_quantity;
    /// <summary>
    /// True only from the position constructor or a copy of such a node; it skips the spawn-point
    /// lookups.
    /// </summary>
    private bool m_positionInitialized = false;
  
    public SpawnAction()
    {

    }

    /// <summary>
    /// Destination equals the start point here, so the squad spawns in place and the move step
    /// below is skipped.
    /// </summary>
    public SpawnAction(int quantity, Vector3 position, string formation, int leaderPosition, BehaviorNode node = null)
    {
        m_quantity = quantity;
        m_position = position;
        Formation = formation;
        m_destination = position;
        LeaderPosition = leaderPosition;
        m_node = node;
        m_positionInitialized = true;
    }

    public SpawnAction(int quantity, string worldtagName, string formation, int leaderPosition, string destination, BehaviorNode node = null)
    {
        m_quantity = quantity;
        Formation = formation;
        WorldTagName = worldtagName;
        DestinationStr = destination;
        LeaderPosition = leaderPosition;
        m_node = node;
    }

    public override void Initialize() { }

    protected override NodeState UpdateInternal()
    {
        // This flag is never set here, so the spawn-point lookups repeat on every run. An empty
        // name keeps the current value: for a new node, the zero vector.
        if (!m_positionInitialized)
        {
            if (!string.IsNullOrEmpty(WorldTagName))
            {
                Transform spawnPosition = GameplayHelper.GetSpawnPoint(WorldTagName);
                if(spawnPosition == null) { Logger.LogError("can't find " + WorldTagName, LogLevel.Error, "NONE"); }
                m_position = spawnPosition.transform.position;
            }
            if (!string.IsNullOrEmpty(DestinationStr))
            {
                Transform finalPosition = GameplayHelper.GetSpawnPoint(DestinationStr);
                if (finalPosition == null) { Logger.LogError("can't find " + DestinationStr, LogLevel.Error, "NONE"); }
                m_destination = finalPosition.transform.position;
         
            }
        }

        List<Vector3> listPositions = FormationsManager.GetFormation(Formation, m_destination - m_position);
        // Formations whose names contain "circle", "Cercle" or "cercle" count as flying and are
        // never turned into a black squad.
        bool IsFlying = Formation.Contains("circle") || Formation.Contains("Cercle") || Formation.Contains("cercle");
        // Example: slots [a,b,c,d] with LeaderPosition 2 become [c,a,b,d]. A value of 0 or -1
        // keeps the order, and -1 also means no leader.
        if (LeaderPosition > 0)
        {
            Vector3 pos = listPositions[LeaderPosition];
            listPositions.RemoveAt(LeaderPosition);
            listPositions.Insert(0, pos);
        }

        // Quantity 0 keeps every slot. Example: 8 slots, quantity 5 gives RemoveRange(5, 3),
        // leaving the first 5 with the leader still first.
        if (m_quantity != 0 && m_quantity < listPositions.Count)
        {
            listPositions.RemoveRange(listPositions.Count - (listPositions.Count - m_quantity), listPositions.Count - m_quantity);
        }

        // The global enemy team is saved here and restored after creation, so a black squad
        // changes it only for this one spawn.
        int tmpTeam = TeamInformations.Instance.CurrentEnemyTeam;
        // The integer overload returns 0 to 99. With BlackSquadPercent 5 the test needs a value
        // above 94, so 95 to 99 match: 5 out of 100.
        float RandomPourcent = UnityEngine.Random.Range(0, 100);
        bool hasLeader = LeaderPosition != -1;
        if (GlobalsVariables.BlackSquadPercent > 0 && RandomPourcent > 99 - GlobalsVariables.BlackSquadPercent && !IsFlying)
        {
            // A black squad gets no leader, for this run only.
            hasLeader = false;
            TeamInformations.Instance.CurrentEnemyTeam = TeamInformations.Instance.GetEnemyIndex("BlackSquad");
        }

    

        Squad squad = SoldiersManager.Instance.CreateASquadOf(null, TeamInformations.Instance.CurrentEnemyTeam, m_position, listPositions, 0, hasLeader, NameLeader);

        TeamInformations.Instance.CurrentEnemyTeam = tmpTeam;
        // Squads whose destination is within 1 unit of the start are left where they spawned.
        if (Vector3.Distance(m_destination, m_position) > 1f)
        {
            SoldiersManager.Instance.MoveSquadCurrentFormation(squad, m_destination);
        }
        LastCreatedSquad = squad;
        if (m_node != null)
        {
            // Each squad gets its own copy of the node and of each script action, so state isn't
            // shared between spawned squads.
            squad.AddBehaviorNode(m_node.Copy());
        }
        if (!string.IsNullOrEmpty(Script))
        {
            ScriptAsset scrpt = ScriptAssetsManager.GetScript(Script);
            foreach (var VARIABLE in scrpt.Actions)
            {
                squad.AddBehaviorNode(VARIABLE.Copy());
            }
        }

        // The warning is skipped after game over and in stealth mode. It is parented under
        // WarningsParent and given its squad before Initialize runs.
        if(ClassicGameplay.Instance.State != ClassicGameplay.GameState.GameOver && !GlobalsVariables.Stealth)
        {
            GameObject parentWarning = GameObject.Find("WarningsParent");
            GameObject goWarning = GameObjectExtension.Instantiate("Feedbacks/WarningUI", Vector3.zero, Quaternion.identity);
            Warning warn = goWarning.GetComponent<Warning>();
            warn.Squad = squad;
            GenericTool.SetParentNGUI(goWarning, parentWarning);
            warn.Initialize();
        }

        AddOutObject(squad);
        return NodeState.Success;
    }

    public override void Reset() { }

    protected override BehaviorNode CopyInternal()
    {
        // The child node is deep-copied so the copy and the original never share one instance.
        BehaviorNode node = null;
        if (m_node != null)
        {
            node = m_node.Copy();
        }
        // Position state is copied too, so a copy made from the position constructor spawns at the
        // same point.
        var spawn = new SpawnAction(m_quantity, WorldTagName, Formation, LeaderPosition, DestinationStr, node) { Script = Script, NodeDestinationGuid = NodeDestinationGuid,};
        spawn.NameLeader = NameLeader;
        spawn.m_position = m_position;
        spawn.m_destination = m_destination;
        spawn.m_positionInitialized = m_positionInitialized;
        return spawn;
    }
}
