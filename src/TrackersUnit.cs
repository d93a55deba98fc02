/*
 * Stands in for an enemy group as a still marker on the map that never moves or shoots. Each
 * update it finds the nearest unit of team 0's squads by horizontal distance. Once one is within
 * the marker's spawn distance, it spawns a real squad that follows the player, raises that squad's
 * life and shoot range, and removes itself. Create must call InitializePosition, which caches the
 * OnMapSoldier component that the update and spawn steps read.
 */
using UnityEngine;
using System.Collections.Generic;

class TrackersUnit : Unit
{
    public static Squad Create(Vector3 position, int itemUpgrade)
    {
        int index = TeamInformations.Instance.GetEnemyIndex("Trackers");
        // The prefab name is "Trackers" plus the upgrade number; for example, itemUpgrade 2 loads
        // "Trackers2".
        Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Trackers" + itemUpgrade), index, Vector3.zero, null, 0, false, string.Empty, false, false, true, true);
        squad.DisableShoot = true;
        // Must run before any update, since it sets m_onMapUnit.
        squad.FirstUnit.InitializePosition(position);
        return squad;
    }

    OnMapSoldier m_onMapUnit = null;

    public override float Spacing
    {
	    get
	    {
		    return 2;
	    }
    }

    public override float Radius
    {
	    get
	    {
		    return 2;
	    }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    public override void Initialize()
    {
        CylinderSize = 5;
    }

    static float m_unitRange = -1;

    public override bool UpdateInternal(bool stopMove)
    {
	    float minDistSq = float.MaxValue;
	    List<Squad> squads = SoldiersManager.Instance.GetSquads(0);

	    foreach (Squad sq in squads)
	    {
		    foreach (Unit unit in sq.Units)
		    {
			    float dist = GenericTool.GetDistanceWithoutYSq(unit.Position, this.Position);
			    if (dist < minDistSq)
				    minDistSq = dist;
		    }
	    }
	    // Squared distances are compared, so with SpawnDistanceMax 10 the spawn fires once the
	    // nearest squared distance is at most 100.
	    if (minDistSq <= m_onMapUnit.SpawnDistanceMax * m_onMapUnit.SpawnDistanceMax)
	    {
		    SpawnUnits();
	    }

        return false;
    }

    private void SpawnUnits()
    {
        TeamInformations.Instance.GetEnemyByName("Trackers").ShootRange = TeamInformations.Instance.GetInformation(TeamInformations.Instance.CurrentEnemyTeam, 0).ShootRange;
        SpawnAction a = new SpawnAction(0, m_onMapUnit.gameObject.transform.position, m_onMapUnit.SpawnFormationName, -1, null);
        a.Script = "SquadFollowPlayer";
        a.Update();

        if (Squad.MacroItemInformations != null)
        {
            SpawnAction.LastCreatedSquad.MacroItemInformations = new MacroItemInformationUnit();
            SpawnAction.LastCreatedSquad.MacroItemInformations.MacroTileIndex = Squad.MacroItemInformations.MacroTileIndex;
        }

        foreach (Soldier s in SpawnAction.LastCreatedSquad.Units)
        {
            s.SetTeamInformation(TeamInformation);
            // The bonus is a percentage: life 100 with a bonus of 25 becomes 125, and the cast
            // drops any fraction.
            s.Life += (int)(s.Life * (GlobalsVariables.PVBonusTrackers / 100f));
            s.OverrideTeamInformation(TeamInformation);
        }
        // A bonus of 20 multiplies the range by 1.2.
        TeamInformation.ShootRange *= 1 + GlobalsVariables.TrackersShootRangeBonus / 100f;
        Squad.Remove(this);
        Destroy();
    }

    public override void Stop()
    {
        // Do Nothing
    }

    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
        m_onMapUnit = GameObject.GetComponent<OnMapSoldier>();
    }

    protected override void InternalKill()
    {
        
    }

    protected override void InternalHit()
    {
        return;
    }

    public override void Shoot()
    {
        return;
    }
}
