/*
 * Shows the war's running totals from the shared ColorwarInfoPanel.Infos and makes them tick
 * upward at the average rate seen since the war began. Start polls every 0.1 s until Infos is set,
 * writes the totals, derives each per-second rate, then launches NumbersAnimation. Elapsed time is
 * a fixed seven-day war length minus the time left until ColorwarContainer.TimeEnd.
 */
using UnityEngine;
using System.Collections;
using System;

public class ColorwarStatsPanel : MonoBehaviour 
{
	public UILabel LabelCurrentBattlesCount;
	public UILabel LabelDefenseUnitsDestroyed;
	public UILabel LabelMercenariesDestroyed;
	public UILabel LabelFireShots;
	public UILabel LabelSoldiersCrushedByTank;
	public UILabel LabelSoldiersKilled;

	bool m_disabled;

	/// <summary>
	/// Each pair holds a per-second rate and the running value shown on screen.
	/// </summary>
	double m_shotPerseconds;
	double m_currenShot;

	double m_fightsPerSecond;
	double m_currentFight;

	double m_soldierskillPerSeconds;
	double m_currentSoldierKill;

	double m_defUnitsDestroyedPerSeconds;
	double m_currentDefUnitDestroyed;

	double m_soldiersCrushedByTankPerSecond;
	double m_currentSoldiersCrushedByTank;

	double m_nbMercenariedKilled;
	double m_currentNbMercenariesKilled;

	void Awake()
	{
	}
	
	public IEnumerator Start () 
	{
		while (ColorwarInfoPanel.Infos == null)
			yield return new WaitForSeconds (0.1f);

		int fights = ColorwarInfoPanel.Infos.AllFights;
		LabelCurrentBattlesCount.text = fights + "";
		
		int defenseUnitsDestroyed = ColorwarInfoPanel.Infos.DefenseUnitsDestroyed;
		LabelDefenseUnitsDestroyed.text = defenseUnitsDestroyed + "";
		
		LabelMercenariesDestroyed.text = ColorwarInfoPanel.Infos.MercenaryKilled + "";
		
		long fireShots = ColorwarInfoPanel.Infos.FireShot;
		LabelFireShots.text = fireShots + "";

		int soldiersCrushedByTank = ColorwarInfoPanel.Infos.SoldiersCrushedByTank;
		LabelSoldiersCrushedByTank.text = soldiersCrushedByTank + "";
		
		int soldiersKilled = ColorwarInfoPanel.Infos.SoldiersKilled;
		LabelSoldiersKilled.text = soldiersKilled + "";

		ColorwarContainer colorWarContainer = FindObjectOfType<ColorwarContainer>();
		
		// For example, with TimeEnd two days away, elapsed time is five days, or 432000 seconds.
		TimeSpan remainingTime = colorWarContainer.TimeEnd - System.DateTime.Now;
		TimeSpan totalTime = new TimeSpan(7, 0, 0, 0);
		double totalDuration = totalTime.TotalSeconds;
		double endTimeAsSeconds = remainingTime.TotalSeconds;
		double currentDuration = totalDuration - endTimeAsSeconds;
		
		// 60480 shots over 302400 seconds gives 0.2 per second, so the label rises by one every
		// five seconds.
		m_shotPerseconds = fireShots / currentDuration;
		m_currenShot = fireShots;

		m_fightsPerSecond = fights / currentDuration;
		m_currentFight = fights;
		
		m_soldierskillPerSeconds = soldiersKilled / currentDuration;
		m_currentSoldierKill = soldiersKilled;
		
		m_defUnitsDestroyedPerSeconds = defenseUnitsDestroyed / currentDuration;
		m_currentDefUnitDestroyed = defenseUnitsDestroyed;

		m_soldiersCrushedByTankPerSecond = soldiersCrushedByTank / currentDuration;
		m_currentSoldiersCrushedByTank = soldiersCrushedByTank;

		m_nbMercenariedKilled = ColorwarInfoPanel.Infos.MercenaryKilled / currentDuration;
		m_currentNbMercenariesKilled = ColorwarInfoPanel.Infos.MercenaryKilled;

		StartCoroutine(NumbersAnimation());
	}
	
	IEnumerator NumbersAnimation()
	{
		while (true)
		{
			yield return new WaitForSeconds (0.1f);
			
			// Each 0.1 s tick adds one tenth of the per-second rate.
			m_currenShot += m_shotPerseconds * 0.1f;
			m_currentFight += m_fightsPerSecond * 0.1f;
			m_currentSoldierKill += m_soldierskillPerSeconds * 0.1f;
			m_currentDefUnitDestroyed += m_defUnitsDestroyedPerSeconds * 0.1f;
			m_currentSoldiersCrushedByTank += m_soldiersCrushedByTankPerSecond * 0.1f;
			
			// Casting to long truncates the fraction, so labels only change once a whole unit has
			// accumulated.
			LabelFireShots.text = (long)m_currenShot + "";
			LabelCurrentBattlesCount.text = (long)m_currentFight + "";
			LabelSoldiersKilled.text = (long)m_currentSoldierKill + "";
			LabelDefenseUnitsDestroyed.text = (long)m_currentDefUnitDestroyed + "";
			LabelSoldiersCrushedByTank.text = (long)m_currentSoldiersCrushedByTank + "";

			LabelMercenariesDestroyed.text = (long)m_currentNbMercenariesKilled + "";
		}
	}

	void OnDisable()
	{
		// Marks that at least one disable has happened, so OnEnable restarts the animation only on
		// re-enables; on the first enable, Start launches it.
		m_disabled = true;
	}

	void OnEnable()
	{
		if (m_disabled)
			StartCoroutine(NumbersAnimation());
	}
}
