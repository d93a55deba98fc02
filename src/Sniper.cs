/*
 * Runs a stationary sniper tower as a Unit. Create spawns a one-unit squad with shooting disabled
 * and places it, which also fetches the SniperMonoBehavior settings. On its first update the tower
 * spawns one SniperLaser per LaserCount and copies those settings into each. Every update, its
 * meshes flash more often as life drops. Killing it stops position updates and runs a coroutine
 * that removes it from its squad, kills its lasers and plays a shrink with smoke.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sniper : Unit
{
	float m_timeBetweenLifeColor;
	float m_lifeColorTimer;
	Color m_lifeColor;
	bool m_initialized;
	SniperMonoBehavior m_sniper;
	float m_initialLife;

	List<SniperLaser> m_lasers;

	public static Squad Create(Vector3 position, int itemUpgrade)
	{
		// Loads the prefab named "Sniper" plus the upgrade number, e.g. "Sniper2".
		// InitializePosition must run before the first update, because the laser setup reads
		// m_sniper.
		Squad squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Sniper" + itemUpgrade), 100, Vector3.zero, null, 0, true, string.Empty, false, false, true, true);
		squad.DisableShoot = true;
		squad.FirstUnit.InitializePosition(position);
		return squad;
	}

	public override float Spacing { get { return 2; } }
	public override float Radius { get { return 2; } }
	public override bool HasDestination { get { return false; } }
	
	public override void Initialize()
    {
		// Starting life is the base of the health ratio in UpdateLifeColor.
		m_initialLife = Life;
        CylinderSize = 5f;
	}
	
	public override bool UpdateInternal(bool stopMove)
	{
		UpdateLifeColor();
		UpdateAnimations();
		
		// Runs once. Every laser starts at the tower and takes its range from DetectRange by its
		// index.
		if(m_initialized == false)
		{
			m_initialized = true;
			m_lasers = new List<SniperLaser>();
			for(int i=0; i<m_sniper.LaserCount; i++)
			{
				GameObject laserdObj = Object.Instantiate(Resources.Load("SniperLaser"), Position, Quaternion.identity) as GameObject;
				laserdObj.transform.localPosition = Vector3.zero;
				SniperLaser laser = laserdObj.GetComponent<SniperLaser>();
				laser.ShootFrequency = m_sniper.ShootFrequency;
				laser.ShootSafeTime = m_sniper.ShootSafeTime;
				laser.DirectDamage = m_sniper.DirectDamage;
				// The bonus is a percentage and the result is truncated to int: a DetectRange of
				// 90 with a bonus of 20 gives 90 * 1.2 = 108.
				laser.LaserRange = (int)(m_sniper.DetectRange[i] * (1f + GlobalsVariables.SniperRangeBonus / 100f));
				laser.TowerPosition = Position;
				laser.ReloadTimer = m_sniper.ReloadTimer;
				laser.LaserToTargetSpeed = m_sniper.AimSpeed;
				laser.Weight = m_sniper.Inertie;
				laser.LazerIndex = i;
				
				MacroItemInformation information = laserdObj.AddComponent<MacroItemInformation>();
        		// Lasers carry the squad's macro tile, so SniperLaser.ShootAt can credit their
        		// kills to this item.
        		information.MacroTileIndex = Squad.MacroItemInformations.MacroTileIndex;
				
				m_lasers.Add(laser);
			}
		}
		
		return false;
	}
	
	void UpdateLifeColor()
	{
		if(IsDead)
			return;
		
		float lifePerc = Life / (float)(m_initialLife);
		float timer = 0.15f;
		float timeChange = 0f;
		// Health bands set the flash length and the pause. Above 75% there is no flash. At 50%,
		// each 0.25 s flash follows a 0.5 s wait. At 10% or below, the defaults give 0.15 s
		// flashes with no wait.
		if(lifePerc > 0.75f)
		{
			return;
		}
		else if(lifePerc > 0.6f)
		{
			timer = 0.25f;
			timeChange = 1f;
		}
		else if(lifePerc > 0.4f)
		{
			timer = 0.25f;
			timeChange = 0.5f;
		}
		else if(lifePerc > 0.1f)
		{
			timer = 0.15f;
			timeChange = 0.25f;
		}
		
		// The wait timer keeps running during a flash; both timers reset together when the flash
		// ends.
		m_timeBetweenLifeColor += Time.deltaTime;
		if(m_timeBetweenLifeColor < timeChange)
			return;
		
		m_lifeColorTimer += Time.deltaTime;
		// The sine step maps to -1.5..0.5, and the C# remainder keeps the sign, so the grey stays
		// between 0.15 and 0.65. At the flash start sin is 0, giving -0.5 % 0.25 = 0, so 0.4.
		float value = (Mathf.Sin(m_lifeColorTimer * Mathf.PI / timer) * 2 - 1) * .5f;
		value = (value % .25f) + .4f;
		
		m_lifeColor = new Color(value, value, value, m_sniper.Visual.color.a);
		
		MeshRenderer[] renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers)
		{
			renderer.material.SetColor("_AddColor", m_lifeColor);
		}
		
		if(m_lifeColorTimer > timer)
		{
			m_lifeColorTimer = 0f;
			m_timeBetweenLifeColor = 0f;
			
			renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer renderer in renderers)
			{
				renderer.material.SetColor("_AddColor", Color.black);
			}
		}
	}
	
	public override void Stop()
    {
    }
	
	public override void InitializePosition(Vector3 position)
    {
		GameObject.transform.position = position;
		Position = position;
		
		m_sniper = GameObject.GetComponent<SniperMonoBehavior>();
    }

    protected override void InternalKill()
    {
		m_sniper.UpdatePosition = false;
		OnKillArmoredUnit();
		ResetColorVehicle();
		// The death sequence runs as a coroutine on the tower's SniperMonoBehavior, after the
		// vehicle tint is cleared.
		m_sniper.StartCoroutine(DeadAnimation());
    }
	
	IEnumerator DeadAnimation()
	{
		AudioController.Play("Fol_Veh_Sniper_Gen_Death");
		
		// The centre of mass is recomputed before removal. The lasers then fade out and destroy
		// themselves.
		Squad.ComputeCenterOfMass();
		Squad.Remove(this);
		foreach(SniperLaser laser in m_lasers)
		{
			laser.Kill();
		}
		
		TweenScale tween = GameObject.GetComponent<TweenScale>();
		tween.enabled = true;
		
		yield return new WaitForSeconds(1.35f);
		// Smoke appears under the children named Smoke2 and then Smoke1 and Smoke3, at 1.35 s and
		// 1.47 s.
		ShowSmoke(GameObject.transform.Find("Smoke2"));
		yield return new WaitForSeconds(0.12f);
		ShowSmoke(GameObject.transform.Find("Smoke1"));
		ShowSmoke(GameObject.transform.Find("Smoke3"));
		yield return new WaitForSeconds(0.12f);
	}
	
	void ShowSmoke(Transform parent)
	{
		GameObject go = GameObjectExtension.Instantiate("Feedbacks/Smoke", Vector3.zero, Quaternion.identity);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		// The zero-length tween snaps scale to zero. The second tween grows it to full size over 2
		// s on a curve that reaches 0.3 at a tenth of the time.
		TweenScale.Begin(go, 0f, Vector3.zero);
		TweenScale tweenSmoke = TweenScale.Begin(go, 2f, Vector3.one);
		tweenSmoke.animationCurve.RemoveKey(0);
		tweenSmoke.animationCurve.RemoveKey(0);
		tweenSmoke.animationCurve.AddKey(0f, 0f);
		tweenSmoke.animationCurve.AddKey(0.1f, 0.3f);
		tweenSmoke.animationCurve.AddKey(1f, 1f);
	}

    protected override void InternalHit()
    {
		// A hit animation is added only when none is active, so repeated hits don't stack.
		if(GetAnimation<UnitAnimationHit>() == null)
			Animations.Add(new UnitAnimationHit("Hit"));
    }
	
	public override void Shoot() { }
}
