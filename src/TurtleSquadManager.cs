/*
 * Single scene-wide manager that orders registered turtle squads by distance to soldier squad (0,
 * 0) and chains them: the nearest leads and each farther squad follows the one before it at half
 * that squad's speed factor. The order is rebuilt about once per second.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurtleSquadManager : MonoBehaviour
{
	private static TurtleSquadManager s_instance;
	private float m_timeToCheck;
	private List<TurtleSquad> m_squads = new List<TurtleSquad>();
	private List<TurtleSquad> m_sortedSquads = new List<TurtleSquad>();

	public static TurtleSquadManager Instance
	{
		get
		{
			// Created on first access as a new GameObject; OnDestroy clears the reference so the
			// next access makes a fresh one.
			if (s_instance == null)
			{
				GameObject gameObject = new GameObject("TurtleSquadManager");
				s_instance = gameObject.AddComponent<TurtleSquadManager>();
			}
			return s_instance;
		}
	}

	void OnDestroy()
	{
		s_instance = null;
	}

	public void AddSquad(TurtleSquad squad)
	{
		m_squads.Add(squad);
	}

	public void Update()
	{
		m_timeToCheck -= Time.deltaTime;
		if (m_timeToCheck > 0)
		{
			return;
		}

		// While the leading squad has its doors open the re-sort is postponed; the timer is not
		// reset, so it is retried each frame until the doors close.
		if (m_sortedSquads.Count > 0 && m_sortedSquads[0].State == TurtleSquad.TurtleSquadState.DoorOpen)
		{
			return;
		}

		SortTurtleSquad();
		m_timeToCheck = 1;
	}

	void SortTurtleSquad()
	{
		Squad soldierSquad = SoldiersManager.Instance.GetSquad(0, 0);
		m_sortedSquads.Clear();
		foreach (TurtleSquad squad in m_squads)
		{
			// Destroyed squads compare equal to null under Unity's object equality and are
			// skipped, as are squads without a first unit; with no soldier present nothing is
			// added.
			if (squad != null && squad.Squad.FirstUnit != null && soldierSquad != null && soldierSquad.FirstUnit != null)
			{
				float distToPlayer = (squad.Squad.FirstUnit.Position - soldierSquad.FirstUnit.Position).sqrMagnitude;
				squad.DistanceToPlayer = distToPlayer;
				m_sortedSquads.Add(squad);
			}
		}
		m_sortedSquads.Sort(new TurtleSquadComparer());

		if (m_sortedSquads.Count > 0)
		{
			m_sortedSquads[0].SquadToFollow = null;
			m_sortedSquads[0].FollowSpeedFactor = 1f;
		}
		for (int i = 1; i < m_sortedSquads.Count; i++)
		{
			m_sortedSquads[i].SquadToFollow = m_sortedSquads[i-1];
			// Speed factors halve down the chain: 1, 0.5 and 0.25 for the three nearest squads.
			m_sortedSquads[i].FollowSpeedFactor = m_sortedSquads[i - 1].FollowSpeedFactor / 2;
		}
	}

	private class TurtleSquadComparer : IComparer<TurtleSquad>
	{
		public int Compare(TurtleSquad x, TurtleSquad y)
		{
			return x.DistanceToPlayer.CompareTo(y.DistanceToPlayer);
		}
	}

}
