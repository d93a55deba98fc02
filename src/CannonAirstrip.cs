/*
 * Launches a wave of BossPlane objects as a boss cannon attack and reports when that attack is
 * over. On the first UpdateInternal call it spawns the chain of planes. Each later call returns
 * true once every plane has fled, and then resets so that the next call starts a new wave. The
 * lead plane forwards its target and its drop signal to the other planes through SetTargetPoint
 * and IsOverTarget. Planes leave m_planes through NotifyDeath. The upgrade coroutines unfold or
 * fold the antenna over 0.4 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CannonAirstrip : BossCannonMonoBehavior
{
    public GameObject PlanePrefab;
    public int PlaneCount;
    public Transform SpawnPosition;
    public Transform LaunchPosition;
    public float DelayBetweenPlanes = 0.5f;
    public float LootBossDelay = 0.5f;

    public GameObject Antenna;


    public override void PlayUpgradeSound()
    {
        AudioController.Play("Fol_Boss_AirStrip_Upgrade");
    }

    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        if (!isInGame)
            AudioController.Play("Gui_Boss_Menu_Upgrade_AirStrip_OUT");

        float sec = 0.4f;
        TweenScale size = TweenScale.Begin(Antenna, sec, new Vector3(1, 1, 1));
        TweenRotation rot = TweenRotation.Begin(Antenna, sec, Quaternion.Euler(0, 0, 0));

        yield return new WaitForSeconds(sec);
    }

    public override IEnumerator UpgradeCannonReversed()
    {

        AudioController.Play("Gui_Boss_Menu_Upgrade_AirStrip_IN");

        float sec = 0.4f;
        // Folded state: z scale 0 flattens the antenna and it turns -90 degrees in yaw.
        TweenScale size = TweenScale.Begin(Antenna, sec, new Vector3(1, 1, 0));
        TweenRotation rot = TweenRotation.Begin(Antenna, sec, Quaternion.Euler(0, -90, 0));

        yield return new WaitForSeconds(sec);
    }

	/// <summary>
	/// Holds only the planes that have not yet started fleeing.
	/// </summary>
	private List<BossPlane> m_planes;
	private bool m_planeCreated = false;
	
	public void NotifyDeath(BossPlane bossPlane)
	{
		m_planes.Remove(bossPlane);
	}

	public void SetTargetPoint(Vector3 point)
	{
		// Start at index 0 if we want last planes to never fire
		for (int i = 1; i < m_planes.Count; ++i)
		{
			m_planes[i].SetTargetPoint(point);
		}
	}

	public void IsOverTarget()
	{
		// Reverse order so the last planes overtake
		for (int i = m_planes.Count; i > 0; --i)
		{
			// Counting down lets planes that remove themselves through NotifyDeath during the call
			// do so without shifting the indices still to visit.
			m_planes[i-1].IsOverTarget();
		}
	}

    private void CreatePlanes()
    {
		AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
		AudioController.Stop("Fol_Boss_Gen_Body_Turn");

		m_planes = new List<BossPlane>();
		for(int i = 0; i < PlaneCount; ++i)
		{
		    // Every plane spawns at the same point with only the airstrip's yaw and is staggered
		    // later by its index.
		    GameObject go = Instantiate(PlanePrefab, SpawnPosition.position, Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0)) as GameObject;

			BossPlane plane = go.GetComponent<BossPlane>();
			plane.Initialise(this, LaunchPosition.position);
			m_planes.Add(plane);

			plane.PlaneIndex = i;
			plane.DelayBetweenPlanes = DelayBetweenPlanes;
			plane.LootBossDelay = LootBossDelay;
			plane.CannonType = CannonType;
			if (i > 0)
			{
				// Each plane after the first follows the one before it, which forms a chain behind
				// the lead plane.
				plane.FollowTarget = m_planes[i - 1];
			}
		}
    }

    public override bool UpdateInternal()
    {
        if(!m_planeCreated)
        {
            CreatePlanes();
            m_planeCreated = true;
        }

        bool isOver = true;
		foreach(BossPlane plane in m_planes)
            isOver &= plane.isOver();

		// Fleeing planes have left the list, so an emptied list also counts as over.
		if (isOver)
		{
            m_planeCreated = false;
			m_planes.Clear();
		}

		return isOver;
    }

    public override void UpdateIdle()
    {
    }

    public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
    {
    }

    public override Unit ShootTarget
    {
        set
        {
        }
    }

    public override string Name
    {
        get
        {
            return "Boss_initiale_7";
        }
    }
}
