/*
 * A boss cannon that, on its first update of each cycle, spawns LaserCount sniper lasers stacked
 * below the cannon hole and configures them from its inspector fields. Each later frame it turns
 * HeightGrowth toward the last laser and keeps the lasers' tower positions in sync. The cycle ends
 * once any laser reports IsInRange or TimeActive seconds pass: the lasers are killed and cleared,
 * and UpdateInternal returns true. Lasers call PlayShootAnimation on each shot. Under UpgradeB
 * their finished shots spawn geysers, with at most 25 kept. The upgrade coroutines slide three
 * parts out or back in sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BossPartCannonType = BossMonoBehavior.BossPartCannonType;

public class CannonSniper : BossCannonMonoBehavior
{
	public int LaserCount = 2;
	public float TimeActive = 10;
	public float TimeBetweenAimingAndShooting = 2.0f;
	public float TimeBitweenRocket = 0.5f;
	public float ShootFrequency = 4.0f;
	public float ShootSafeTime = 0.8f;
	public int DirectDamage = 1000;
	public float ReloadTimer = 1f;
	public float AimSpeed = 0.5f;
	public float Inertie = 30f;
	
	enum CannonSniperState
	{
        Preparing = 0,
		Shooting,
	}
	
	public Transform CannonHole;
	/// <summary>
	/// Indexed by laser index when lasers are created, so it needs at least LaserCount entries.
	/// </summary>
	public int[] DetectRange;
	
	[Header("Animation")]
	public GameObject AnimationRoot;
	public AnimationCurve ShootCurve;
	public GameObject FX;
    
    [Header("Upgrade")]
    public GameObject HeightGrowth;
    public GameObject SubHeight;
    public GameObject Glass;
	
	
	/// <summary>
	/// Preparing means the next UpdateInternal spawns a fresh set of lasers; Shooting means the set
	/// is live.
	/// </summary>
	CannonSniperState  m_state;
	float m_timer;
	bool m_initialized;
	BossGenericMonoBehavior m_bossMonoBehavior;
	Unit m_unit;
	
	Unit m_unitTarget;
	
	/// <summary>
	/// Lasers of the running cycle only; emptied when a cycle ends.
	/// </summary>
	List<SniperLaser> m_lasers = new List<SniperLaser>();
	/// <summary>
	/// Oldest geyser first, so the cap in CreateGeyser removes the earliest one.
	/// </summary>
	Queue<GameObject> m_geysers = new Queue<GameObject>();
	
	public override string Name 
	{
		get{return "Boss_initiale_4";}
	}
	
	public override Unit ShootTarget
	{
		set{ m_unitTarget = value; }
	}
	
	public override void UpdateIdle()
	{
		
	}
	
	public override void Initialize(Unit unit, BossGenericMonoBehavior bossMonoBehavior)
	{
		m_unit = unit;
		m_bossMonoBehavior = bossMonoBehavior;
		m_initialized = true;
        m_state = CannonSniperState.Preparing;
	}
	
	public override bool UpdateInternal()
	{
		if (m_initialized == false)
		{
			Debug.LogError("Bombard not initialized");
			// Returns the same value as a finished cycle without doing anything.
			return true;
		}
		
        // The state switch and timer reset come before spawning, so the set is spawned once per
        // cycle.
        if (m_state == CannonSniperState.Preparing)
		{
            AudioController.Play("Fol_Boss_Gen_Body_Turn_Stop");
            AudioController.Stop("Fol_Boss_Gen_Body_Turn");
			m_state = CannonSniperState.Shooting;
			m_timer = 0;
			
			for (int i = 0; i < LaserCount; i++)
			{
				// Laser i sits 5 + 2.5·i units below the cannon hole, e.g. laser 0 at −5 and laser
				// 1 at −7.5. The same offset is reused for TowerPosition and in LookAtPlayer.
				GameObject laser = Instantiate(Resources.Load("SniperLaser"), CannonHole.transform.position - new Vector3(0, 5f+ 2.5f * i, 0), Quaternion.identity) as GameObject;
				SniperLaser sniperLaser = laser.GetComponent<SniperLaser>();
				sniperLaser.ShootFrequency = ShootFrequency;
				sniperLaser.ShootSafeTime = ShootSafeTime;
				sniperLaser.DirectDamage = DirectDamage;
				sniperLaser.LaserRange = DetectRange[i];
				// Minimum range is the inherited MinRange less 10, e.g. 30 gives 20.
				sniperLaser.LaserMinRange = MinRange-10;
				sniperLaser.InitTowardsPlayer = true;
				sniperLaser.TowerPosition = CannonHole.transform.position - new Vector3(0, 5f + 2.5f * i, 0);
				sniperLaser.ReloadTimer = ReloadTimer;
				sniperLaser.LaserToTargetSpeed = AimSpeed;
				sniperLaser.Weight = Inertie;
				sniperLaser.LazerIndex = i;
				sniperLaser.OnShoot = PlayShootAnimation;
                // UpgradeC gives each laser five shots, UpgradeB routes finished shots to
                // CreateGeyser, and other types keep the laser's defaults.
                if (CannonType == BossPartCannonType.UpgradeC)
                {
                    sniperLaser.ShotCount = 5;
                }
                else if (CannonType == BossPartCannonType.UpgradeB)
                {
                    sniperLaser.OnShotDone += CreateGeyser;
                }
				m_lasers.Add(sniperLaser);
			}
		}
		
		// Runs on the spawning frame as well, so the timer counts from the frame the lasers
		// appear.
		m_timer += Time.deltaTime;
		
		if (m_state == CannonSniperState.Shooting)
		{
			// OR over all lasers: a single laser in range ends the cycle. Every IsInRange is still
			// called.
			bool inRange = false;
			foreach (SniperLaser sniperLaser in m_lasers)
			{
				 inRange |= sniperLaser.IsInRange();
			}
			
			// With TimeActive 10, a cycle with no laser in range ends after about 10 seconds.
			if (inRange || m_timer > TimeActive)
			{
				foreach (SniperLaser sniperLaser in m_lasers)
				{
					sniperLaser.Kill();
				}
                m_state = CannonSniperState.Preparing;
                // Clearing makes the next Preparing pass build a new set instead of appending to
                // the old one.
                m_lasers.Clear();
				return true;
			}
		}
		
		// Reached only while lasers are live, which LookAtPlayer relies on when it reads the last
		// laser.
		LookAtPlayer();
		return false;
	}
	
	/// <summary>
	/// Spawns pooled FX under the cannon hole with its local transform reset. Scale is reset to
	/// one, so a recoil that was cut off restarts from rest before the coroutine runs.
	/// </summary>
	public void PlayShootAnimation()
	{
		GameObject fx = PoolManager.Spawn(FX);
		fx.transform.parent = CannonHole.transform;
		fx.transform.localScale = Vector3.one;
		fx.transform.localPosition = Vector3.zero;
		fx.transform.localRotation = Quaternion.identity;
		
		AnimationRoot.transform.localScale = Vector3.one;
		StartCoroutine(PlayShootRecule());
	}
	
	/// <summary>
	/// Waits 0.1 s, then tweens the root over 0.2 s toward (1.1, 1.1, 1.2), shaped by ShootCurve.
	/// </summary>
	IEnumerator PlayShootRecule()
	{
		yield return new WaitForSeconds(0.1f);
		TweenScale tween = TweenScale.Begin(AnimationRoot, 0.2f, new Vector3(1.1f, 1.1f, 1.2f));
		tween.animationCurve = ShootCurve;
		// Set after Begin so the tween always starts from unit scale.
		tween.from = Vector3.one;
	}
    
    
     public override void PlayUpgradeSound()
	{
		AudioController.Play("Fol_Boss_Gen_Transformation_Sniper");
	}
    
    /// <summary>
    /// The menu sound plays only outside the game. OnShoot is re-bound on current lasers. The three
    /// parts then move one after another, each with a 0.1 s tween and a 0.15 s wait, about 0.45 s
    /// in all.
    /// </summary>
    public override IEnumerator UpgradeCannon(bool isInGame)
    {
        if (!isInGame)
        {
            AudioController.Play("Gui_Boss_Menu_Upgrade_Sniper_OUT");
        }
        foreach (SniperLaser sniperLaser in m_lasers)
        {
            sniperLaser.OnShoot = PlayShootAnimation;
        }
        float time = 0.1f;
        TweenPosition.Begin(HeightGrowth, time, new Vector3(0f, 0f, 2.3f));
        yield return new WaitForSeconds(time + 0.05f);
        
        time = 0.1f;
        TweenPosition.Begin(SubHeight, time, new Vector3(0f, 0f, 3.8f));
        yield return new WaitForSeconds(time + 0.05f);
        
        time = 0.1f;
        TweenPosition.Begin(Glass, time, new Vector3(0f, -1.7f, 0f));
        yield return new WaitForSeconds(time + 0.05f);
    }
    
    /// <summary>
    /// Undoes UpgradeCannon in the opposite order: Glass and SubHeight go back to zero and
    /// HeightGrowth to z 1.5.
    /// </summary>
    public override IEnumerator UpgradeCannonReversed()
    {
        AudioController.Play("Gui_Boss_Menu_Upgrade_Sniper_IN");
         foreach (SniperLaser sniperLaser in m_lasers)
        {
            sniperLaser.OnShoot = PlayShootAnimation;
        }
        float time = 0.1f;
        TweenPosition.Begin(Glass, time, new Vector3(0f, 0f, 0f));
        yield return new WaitForSeconds(time + 0.05f);
        
        time = 0.1f;
        TweenPosition.Begin(SubHeight, time, new Vector3(0f, 0f, 0f));
        yield return new WaitForSeconds(time + 0.05f);
        
        time = 0.1f;
        TweenPosition.Begin(HeightGrowth, time, new Vector3(0f, 0f, 1.5f));
        yield return new WaitForSeconds(time + 0.05f);
    }
	
	/// <summary>
	/// Does nothing when squad 0 or its first unit is missing. The last laser's position is
	/// flattened to the cannon's height and a signed angle about up is taken from world +Z. The
	/// cannon's own yaw is subtracted because the rotation is applied locally on HeightGrowth's Z
	/// axis. Tower positions are then refreshed so the lasers follow the hole as it turns.
	/// </summary>
	void LookAtPlayer()
	{
		if (SoldiersManager.Instance.GetSquad(0) == null || SoldiersManager.Instance.GetSquad(0).FirstUnit == null)
		{
			return;
		}
		Vector3 target = m_lasers[m_lasers.Count - 1].transform.position;
        target.y = transform.position.y;
        Vector3 origin = new Vector3(0, 0, 1);
        float angle = GenericTool.AngleSigned(origin, target - HeightGrowth.transform.position,  Vector3.up);
		TweenRotation.Begin(HeightGrowth, 0.5f, Quaternion.Euler(new Vector3(0, 0, angle - transform.eulerAngles.y)));
		
		for (int i = 0; i < m_lasers.Count; i++)
		{
			SniperLaser sniperLaser = m_lasers[i];
			sniperLaser.TowerPosition = CannonHole.transform.position - new Vector3(0, 5f + 2.5f * i, 0);
		}
	}
    
    
    /// <summary>
    /// At 25 live geysers the oldest is destroyed before adding, so the count stays at 25.
    /// </summary>
    void CreateGeyser(Vector3 position)
    {
         if (m_geysers.Count >= 25)
        {
            GameObject g = m_geysers.Dequeue();
            Destroy(g);
        }
         GameObject prefab = Resources.Load("Field/geyser") as GameObject;
         GameObject geyser = Instantiate(prefab, position, Quaternion.identity) as GameObject;
         // A random 0–5 s start delay staggers geysers spawned close together.
         geyser.GetComponentInChildren<StartScriptBehavior>().StartDelay = Random.Range(0f, 5f);
        m_geysers.Enqueue(geyser);
    }
	
	
	
	/// <summary>
	/// Kills the lasers of the running cycle.
	/// </summary>
	public override void BossDestroyed()
	{
		foreach (SniperLaser sniperLaser in m_lasers)
		{
			sniperLaser.Kill();
		}
	}
}
