/*
 * Spawns the boss squad once, on the first update, at the current capture point or at the scene
 * object "Start". The boss comes from BossGeneric data, or from the saved boss of the player under
 * attack. Its units are raised by FallingHeight, given a SpawnFallAnimation, and passed on as an
 * out object and as SpawnAction.LastCreatedSquad. A coroutine on ClassicGameplay.Instance then
 * waits until every unit's fall animation is gone before unpausing the squad. The node returns
 * Success on every update, and later updates do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Gameplay")]
public class SpawnBoss : BehaviorNode, IOutableBehavior
{
    /// <summary>
    /// Reset does not clear this flag, so a node instance spawns only once. Copies start with it
    /// false.
    /// </summary>
    private bool m_isSpawnInitilized = false;
    private Squad m_squadCreated = null;
    private bool m_spawnFinished = false;
    private float time = 0f;
    private UnitAnimation m_animation = null;
    private readonly Vector3 m_destination;
    private readonly BehaviorNode m_node;
    private readonly Vector3 m_position;
    private readonly int m_quantity;
    private GameObject m_cross;
    private string m_nodeDestinationGuid;

    [XmlIgnore]
    [Browsable(false)]
    static public Squad LastCreatedSquad;

    [Order(2)]
    public string DestinationStr;
    [Order(3)]
    public string Script;

    [Order(1)]
    public string WorldTagName;
    [Order(4)]
    public float FallingTime;
    [Order(5)]
    public float LandingSmokeScale;
    [Order(6)]
    public float FallingHeight;

    [Order(7)]
    public bool DisplayTarget = false;

    public SpawnBoss() { }

    public SpawnBoss(int quantity, string worldtagName, string destination, BehaviorNode node = null)
    {
        m_quantity = quantity;
        // GameObject.Find returns null for an unknown name, so the named object must exist when
        // this constructor runs, including during copying.
        m_position = GameObject.Find(worldtagName).transform.position;
        WorldTagName = worldtagName;
        DestinationStr = destination;
        // An empty destination falls back to the world tag, so the spawn point and the destination
        // coincide.
        if (string.IsNullOrEmpty(DestinationStr))
        {
            DestinationStr = WorldTagName;
        }
        m_destination = GameplayHelper.GetSpawnPoint(DestinationStr).position;
        m_node = node;
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(200, 160f); }
    }

    [XmlIgnore]
    public override Color Color
    {
        get { return Color.red; }
    }

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get { return m_nodeDestinationGuid; }
        set { m_nodeDestinationGuid = value; }
    }

    public override void Initialize()
    {
        
    }

    protected override NodeState UpdateInternal()
    {
        if (m_isSpawnInitilized == false)
        {
            GameObject capturePoint = null;

            // When no capture point is current, an object named "Start" must exist in the scene.
            if (CapturePoint.CurrentPoint == null)
            {
                capturePoint = GameObject.Find("Start");
                
            }
            else
            {
                capturePoint = CapturePoint.CurrentPoint.gameObject;
            }

            // The boss of the day, and a boss without a player to attack, are built from
            // BossGeneric.BossData; otherwise the boss is that player's saved boss.
            if (LevelAttack.PlayerToAttack == null || ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
            {
                m_squadCreated = BossGeneric.Create(capturePoint.gameObject);
            }
            else
            {
                m_squadCreated = BossGeneric.Create(capturePoint.gameObject, LevelAttack.PlayerToAttack.SaveBossData);
            }

            // Only the exact step 3 moves to 4, so spawns at any other tutorial step leave
            // BossTutoStep unchanged.
            if (GameTools.Player != null && GameTools.Player.BossTutoStep == 3)
            {
                GameTools.Player.BossTutoStep = 4;
            }

            // Each unit is lifted by FallingHeight and turned 180 degrees about the vertical axis.
            // SpawnFallAnimation receives the same height, together with FallingTime and
            // LandingSmokeScale.
            foreach (Unit u in m_squadCreated.Units)
            {
                u.Position += new Vector3(0, FallingHeight, 0);
                u.GameObject.transform.Rotate(Vector3.up, 180);
            }

            m_squadCreated.ShowWarningUI = true;
            m_squadCreated.ShowWarningUITexture = "Warning_0004";

            // Publishes the squad through AddOutObject for nodes that consume this node's output.
            SpawnAction.LastCreatedSquad = m_squadCreated;
            AddOutObject(m_squadCreated);

            // The boss's own script (its AI), as SpawnAction gives one to the squads it spawns.
            if (!string.IsNullOrEmpty(Script))
            {
                m_squadCreated.AddAI(Script);
            }

            // One animation instance is shared by all units. Clearing first leaves it as the only
            // animation each unit runs.
            m_animation = new SpawnFallAnimation(LandingSmokeScale, FallingHeight, FallingTime);
            foreach (Unit u in m_squadCreated.Units)
            {
                u.Animations.Clear();
                u.Animations.Add(m_animation);
            }


            m_isSpawnInitilized = true;

            // FallAnimation runs on ClassicGameplay.Instance, so it keeps running regardless of
            // what the tree does next.
            ClassicGameplay.Instance.StartCoroutine(FallAnimation(m_squadCreated));

            if (DisplayTarget)
            {
                GameObject tank = GameObjectExtension.Instantiate("TargetTank", capturePoint.transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.identity);
                tank.AddComponent<DestroyDelay>();
                // The tank destroys itself after the durations of its first and third animations
                // combined, so its SpriteAnimable must have at least three animations.
                tank.GetComponent<DestroyDelay>().TimeToLive_s = tank.GetComponentInChildren<SpriteAnimable>().Animations[0].AnimDuration + tank.GetComponentInChildren<SpriteAnimable>().Animations[2].AnimDuration;
                tank.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "TankShoot";
                tank.GetComponentInChildren<SpriteAnimable>().enabled = true;
                tank.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
            }
        }
        return NodeState.Success;
    }

    /// <summary>
    /// Once per frame, it counts the units with no "SpawnFallAnimation" left and stops waiting when
    /// that count reaches Units.Count. An empty squad therefore unpauses at once.
    /// </summary>
    IEnumerator FallAnimation(Squad squadCreated)
    {
        int nb = 0;
        while (nb < squadCreated.Units.Count)
        {
            nb = 0;
            foreach (Unit u in squadCreated.Units)
            {
                if (u.GetAnimation("SpawnFallAnimation") == null)
                {
                    nb += 1;
                }
            }

            yield return null;
        }

        squadCreated.Paused = false;
        UnityEngine.Object.Destroy(m_cross);
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        // The optional child node is copied too, so the two nodes never share it.
        BehaviorNode node = null;
        if (m_node != null)
        {
            node = m_node.Copy();
        }

        // The constructor looks up scene objects again, so the copy's positions reflect the scene
        // at copy time.
        return new SpawnBoss(m_quantity, WorldTagName, DestinationStr, node)
        {
            Script = Script,
            NodeDestinationGuid = NodeDestinationGuid,
            FallingTime = FallingTime,
            LandingSmokeScale = LandingSmokeScale,
            FallingHeight = FallingHeight,
            DisplayTarget = DisplayTarget

        };
    }
}
