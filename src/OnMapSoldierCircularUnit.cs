/*
 * Acts as a stationary map placeholder that never moves or shoots. Each update it finds the
 * horizontally nearest unit among the squads from GetSquads(0), and once that unit is within the
 * linked OnMapSoldier's SpawnDistanceMax it spawns a real squad from that soldier's formation and
 * removes itself. Create must call InitializePosition, which caches the OnMapSoldier component
 * that UpdateInternal and SpawnUnits read.
 */
using UnityEngine;
using System.Collections.Generic;

class OnMapSoldierCircularUnit : Unit
{
    static private float m_unitRange = -1;
    /// <summary>
    /// Stays null until InitializePosition runs, and UpdateInternal dereferences it.
    /// </summary>
    OnMapSoldier m_onMapUnit = null;

    public OnMapSoldierCircularUnit()
    {
    }

    /// <summary>
    /// itemUpgrade picks the prefab: 2 loads "OnMapSoldierCircular2".
    /// </summary>
    public static Squad Create(Vector3 position, int itemUpgrade)
    {
        int indexTeamEnemy = TeamInformations.Instance.GetEnemyIndex("Trackers");

        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("OnMapSoldierCircular" + itemUpgrade), indexTeamEnemy, Vector3.zero, null);
        squad.DisableShoot = true;
        squad.FirstUnit.InitializePosition(position);

        return squad;
    }

    public override float Spacing
    {
        get { return 2; }
    }

    public override float Radius
    {
        get { return 2; }
    }

    public override bool HasDestination
    {
        get
        {
            return false;
        }
    }

    public override void Initialize()
    {
        CylinderSize = 5;
    }

    override public bool UpdateInternal(bool stopMove)
    {
        // Squared distances avoid a square root, and with no units found this stays
        // float.MaxValue.
        float minSqrDistaceToUnit = float.MaxValue;

        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                float sqrDistanceToUnit = GenericTool.GetDistanceWithoutYSq(unit.Position, Position);

                if (sqrDistanceToUnit < minSqrDistaceToUnit)
                {
                    minSqrDistaceToUnit = sqrDistanceToUnit;
                }
            }
        }

        // With SpawnDistanceMax 10, spawning starts once the nearest squared distance is 100 or
        // less.
        if (minSqrDistaceToUnit <= m_onMapUnit.SpawnDistanceMax * m_onMapUnit.SpawnDistanceMax)
        {
            SpawnUnits();
        }

        return false;
    }

    void SpawnUnits()
    {
        // Copies the current enemy team's shoot range onto the Trackers team before spawning.
        TeamInformations.Instance.GetEnemyByName("Trackers").ShootRange = TeamInformations.Instance.GetInformation(TeamInformations.Instance.CurrentEnemyTeam, 0).ShootRange;

        SpawnAction action = new SpawnAction(0, this.m_onMapUnit.gameObject.transform.position, this.m_onMapUnit.SpawnFormationName, -1);
        action.Update();
        SpawnAction.LastCreatedSquad.MacroItemInformations = new MacroItemInformationUnit();
        // The spawned squad inherits this squad's macro tile index.
        SpawnAction.LastCreatedSquad.MacroItemInformations.MacroTileIndex = Squad.MacroItemInformations.MacroTileIndex;

        foreach (Soldier unit in SpawnAction.LastCreatedSquad.Units)
        {
            unit.SetTeamInformation(TeamInformation);
            // With Life 100 and PVBonusTrackers 25, Life becomes 125, and the int cast truncates
            // fractions.
            unit.Life = unit.Life + (int)(unit.Life * (GlobalsVariables.PVBonusTrackers / 100.0f));
            unit.OverrideTeamInformation(TeamInformation);
        }

        // With a bonus of 20, ShootRange is multiplied by 1.2.
        TeamInformation.ShootRange = TeamInformation.ShootRange * (1.0f + GlobalsVariables.TrackersShootRangeBonus / 100.0f);

        // Removing and destroying the placeholder stops further updates from spawning again.
        Squad.Remove(this);
        Destroy();
    }

    public override void Stop()
    {

    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;

        m_onMapUnit = GameObject.GetComponent<OnMapSoldier>();
    }

    override protected void InternalKill()
    {

    }

    override protected void InternalHit()
    {

    }

    public override void Shoot()
    {

    }
}
