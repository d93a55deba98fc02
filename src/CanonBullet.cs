/*
 * Fires a shell that moves in a straight line at Velocity each physics step while its Visual
 * spins. It explodes in one of three cases: a team 0 unit comes within 3 units on the ground
 * plane, an online mercenary shield blocks it, or the LifeTime timer started by Initialize runs
 * out. Exploding plays a sound if the shell is near the screen, stops the countdown sounds,
 * applies area damage to team 0 squads unless a shield blocked it, and spawns an explosion effect
 * at ground level. m_destroyed makes sure the explosion and destroy happen only once.
 */
using UnityEngine;
using System.Collections;

public class CanonBullet : Projectile
{
    public GameObject WarningObject;
    public GameObject Visual;
    public Vector3 Target;
    public Vector3 Velocity;
    /// <summary>
    /// Squared damage radius on the ground plane: 49 means 7 units.
    /// </summary>
    public float AreaDamageSqr = 49f;
    public int Damage = 1;
    public float LifeTime = 1f;

    public bool burstOnContact = true;
    public Vector3 ExplosionOffset = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Added to the explosion's spawn point after its height is flattened to 0.
    /// </summary>
    Vector3 CenteringOffset = new Vector3(-0.34f, -0.21f, -0.90f);

    public bool ShakeCam = true;
    public bool PlaySound = true;
    public string SoundToPlay = "Fight_Veh_Gen_Target_Rnd";

    private float m_angle;
    private bool m_destroyed;
    private Vector3 m_startPosition;
    private Vector3 m_targetPosition;

    private void Awake()
    {
    }

    /// <summary>
    /// Must be called after spawning. Without it, the timed explosion never starts.
    /// </summary>
    public void Initialize()
    {
        m_startPosition = transform.position;
        StartCoroutine(Destruction());
    }

    /// <summary>
    /// Waits for LifeTime as it was when Initialize ran. FixedUpdate decreases LifeTime separately,
    /// and that value only drives the warning.
    /// </summary>
    IEnumerator Destruction()
    {
        yield return new WaitForSeconds(LifeTime);

        if (!m_destroyed)
        {
            Explode();
            Destroy(gameObject);
            m_destroyed = true;
        }
    }
    
    /// <summary>
    /// Applies area damage with no sound, no snapping and no explosion effect.
    /// </summary>
    private void OnDespawned(object sender, System.EventArgs e)
    {
        DoDamage();
    }

	/// <summary>
	/// doDamages is false only when a shield blocked the shell.
	/// </summary>
	private void Explode(bool doDamages = true)
	{
        if (PlaySound && Camera.main != null)
        {
            // Viewport coordinates run from 0 to 1 across the screen. The test allows a 10%
            // margin, so x and y from -0.1 to 1.1 count as visible.
            Vector3 localPos = Camera.main.WorldToViewportPoint(transform.position);
            if (localPos.x >= -0.1f && localPos.x < 1.1f && localPos.y < 1.1f && localPos.y > -0.1f)
            {
                if (BossGeneric.IsBossFighting)
                {
                    AudioController.Play("Fight_Boss_Gen_Target_Rnd");
                }
                else
                {
                    AudioController.Play(SoundToPlay);
                }
            }


        }

        // These stop whether or not PlaySound is set.
        AudioController.Stop("Fight_Veh_Mine_Countdown");
        AudioController.Stop("Fight_Veh_Geyser_Countdown");


        if (doDamages)
        {
            DoDamage();
        }
        // m_targetPosition stays at the zero vector until a warning object's position is read.
        if (Vector3.Distance(transform.position, m_targetPosition) < 1f)
        {
            transform.position = m_targetPosition;
        }
        // The explosion is placed on the ground plane by forcing y to 0.
        var newExplosion = "Feedbacks/TankExplosion".Instantiate(new Vector3(transform.position.x, 0, transform.position.z) + CenteringOffset, Quaternion.identity).GetComponent<TankExplosion>();
        newExplosion.CameraShake = ShakeCam;
    }

    /// <summary>
    /// Does nothing while Invincibility is the active power-up. For shells carrying
    /// MacroItemInformation, kills are reported to GameHistoriesManager as an item action.
    /// </summary>
    private void DoDamage()
	{
        int indexTile = -1;
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
            return;

        if (GetComponent<MacroItemInformation>() != null)
            indexTile = GetComponent<MacroItemInformation>().MacroTileIndex;


        // Normal soldier-loss tracking is turned off while this damage is applied and turned back
        // on afterwards, whether or not a kill is recorded.
        if (indexTile != -1)
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
         
        int killCount = 0;
        foreach (var s in SoldiersManager.Instance.GetSquads (0)) 
		{
			foreach( var u in s.Units)
			{
				// Compares squared distance ignoring height. Every unit of every team 0 squad
				// within range is hit, not just the nearest one.
				if( GenericTool.GetDistanceWithoutYSq(u.Position, transform.position) < AreaDamageSqr)
				{
					u.Hit(Damage);
                    if (u.Team == 0 && u.Life <= 0)
						killCount++;
				}
			}
		}
        if (indexTile != -1 && killCount > 0)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(killCount, GetComponent<MacroItemInformation>());
        }
        if (indexTile != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }
	}

    private void FixedUpdate()
    {
        LifeTime -= Time.deltaTime;
        transform.position += Velocity * Time.deltaTime;
        // This horizontal axis is perpendicular to the travel direction, so the visual rolls
        // forward at 720 degrees per second.
        Vector3 perp = Vector3.Cross(Velocity.normalized, -Vector3.up);
        if (Visual != null)
        {
            Visual.transform.rotation = Quaternion.AngleAxis(m_angle, perp);
            m_angle += Time.deltaTime * 360f * 2f;
        }
        var squads = SoldiersManager.Instance.GetSquads(0);

        // The shield check runs first. If it blocks the shell, the contact check is skipped for
        // this step.
        if (!EncounterPsychoMercs())
        {
            foreach (var item in squads)
            {
                foreach (var unit in item.Units)
                {
                    // 9 is 3 squared, so contact means within 3 units on the ground plane.
                    if (GenericTool.GetDistanceWithoutYSq(unit.Position, transform.position) < 9f && burstOnContact) //Fuck yo we are closer than 3 on the plane
						{
                        // Destroy takes effect only at the end of the frame, so this flag stops
                        // other nearby units from triggering more explosions in the same loop.
                        if (!m_destroyed)
                        {
                            Explode();
                            Destroy(gameObject);
                            if (WarningObject != null)
                            {
                                WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
                                m_targetPosition = WarningObject.transform.position;
                            }
                            m_destroyed = true;
                        }
                    }
                }
            }
        }

        // With LifeTime 3, this fires about 1.5 s after spawning. Setting WarningObject to null
        // makes the animation play only once.
        if (LifeTime < 1.5f && WarningObject != null)
        {
            WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
            m_targetPosition = WarningObject.transform.position;
            WarningObject = null;
        }
    }

    /// <summary>
    /// Returns false at once unless an AntiCanon mercenary is present. Only MercenaryPsycho units
    /// whose shield is online can block the shell.
    /// </summary>
    private bool EncounterPsychoMercs()
    {
        if (!MercenariesManager.HasMercenary(MercenaryType.AntiCanon))
        {
            return false;
        }

        var squads = SoldiersManager.Instance.GetSquads(0);

        foreach (var item in squads)
        {
            foreach (var unit in item.Units)
            {
                var psychoUnit = unit as MercenaryPsycho;
                if (psychoUnit == null)
                {
                    continue;
                }

                if (!psychoUnit.Shield.IsOnLine())
                {
                    continue;
                }

                // Contact range is 3 units widened by the shield range, combined as squares.
                // Blocked shells explode without doing damage. The method then returns true, so
                // the contact check in FixedUpdate is skipped that frame.
                if(GenericTool.GetDistanceWithoutYSq(psychoUnit.Position, transform.position) < 9f + psychoUnit.Infos.ShieldRange * psychoUnit.Infos.ShieldRange)
                {
                    psychoUnit.PlayShield();
                    Explode(false);
                    if (WarningObject != null)
                    {
                        WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
                        m_targetPosition = WarningObject.transform.position;
                    }
                    Destroy(gameObject);
                    m_destroyed = true;
                    return true;
                }
            }
        }

        return false;
    }
}
